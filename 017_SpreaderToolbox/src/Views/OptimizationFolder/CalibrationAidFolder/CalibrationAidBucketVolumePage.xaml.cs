/*
 * Code-behind for a XAML page built on BaseContentPage; its markup is compiled at build time, and
 * the class adds nothing beyond loading that markup.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Attached;
using Selviria.IoM.UIFramework.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Navigation;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;
using SpreaderToolbox.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidBucketVolumePage : BaseContentPage
    {
        /// <summary>
        /// InitializeComponent is generated from the XAML and builds the page's controls; without
        /// it the page would show no content.
        /// </summary>
        public CalibrationAidBucketVolumePage() => InitializeComponent();
    }
}
