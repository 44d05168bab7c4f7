/*
 * Code-behind for a XAML page with compiled markup; its constructor only builds the declared
 * controls.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CalibrationAidEnterCalibrationFactorPage : BaseContentPage {
    public CalibrationAidEnterCalibrationFactorPage() {
        // Builds the controls from the compiled XAML before the page is shown.
        InitializeComponent();
    }
}
