/*
 * Declares a Xamarin.Forms page tagged as a free feature, whose content comes entirely from its
 * compiled XAML.
 */
using Xamarin.Forms.Xaml;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;


namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [FeatureAttribute(FeatureType.Free)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditNotePage : BaseContentPage
	{
		public EditNotePage ()
		{
			// Builds the controls declared in the XAML; named elements stay unset until this runs.
			InitializeComponent ();
		}
	}
}
