/*
 * Declares a compiled-XAML page tagged with the calibration aid feature, whose constructor only
 * loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Feature(FeatureType.CalibrationAid)]
public partial class CalibrationAidFurtherInformationPage : BaseContentPage
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public CalibrationAidFurtherInformationPage()
	{
		// Loads the XAML-declared controls; without this call the page shows none of its markup.
		InitializeComponent();
	}
}
