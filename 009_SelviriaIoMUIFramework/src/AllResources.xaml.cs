/*
 * Code-behind for a XAML resource dictionary that loads its markup on construction.
 */
using Xamarin.Forms;
using System.CodeDom.Compiler;

namespace Selviria.IoM.UIFramework
{
	public partial class AllResources : ResourceDictionary
	{
		public AllResources()
		{
			InitializeComponent();
		}
	}
}
