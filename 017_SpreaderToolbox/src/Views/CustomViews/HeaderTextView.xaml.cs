/*
 * Header view code-behind that collapses the grid's third column when the grid is laid out
 * narrower than 300 units.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HeaderTextView : ContentView
	{
		public HeaderTextView()
		{
			InitializeComponent();
		}

		private void Grid_SizeChanged(object sender, EventArgs e)
		{
			var grid = (Grid)sender;
			// Widths of zero or below come before layout, so those passes are skipped.
			if (grid.Width > 0 && grid.Width < 300)
			{
				grid.ColumnDefinitions[2].Width = 0;
			}
		}
	}
}
