using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Selviria.IoM.UIFramework
{
	/// <summary>
	/// <para>IoMVisual defines the Visual Type for Cross-Platform Layout.</para>
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Preserve(AllMembers = true)]
	public class IoMVisual : IVisual { }
}
