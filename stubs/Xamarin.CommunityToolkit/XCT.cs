// Stands in for Xamarin.CommunityToolkit.Helpers.XCT (package not served): Init keeps the toolkit's
// assembly loaded so that XAML finds its types; nothing else needs starting here.
using System.Runtime.CompilerServices;

namespace Xamarin.CommunityToolkit.Helpers
{
	public static class XCT
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Init()
		{
		}
	}
}
