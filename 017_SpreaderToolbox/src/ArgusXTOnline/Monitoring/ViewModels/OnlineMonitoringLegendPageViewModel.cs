/*
 * Backs the diagram legend page. It loads diagram styles from an embedded XAML resource once, and
 * each time the page is navigated to it builds a fresh list of legend items. Each item pairs a
 * caption with a diagram element drawn in those styles. When the page is left the items are
 * disposed and the list is cleared, so they exist only while the page is shown.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;
using SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.ItemViewModels;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.Resx;
using Xamarin.Forms;
using Nito.AsyncEx;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels
{
    public class OnlineMonitoringLegendPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Manifest resource name of the XAML dictionary read by FromAssemblyResourceXaml in the
        /// constructor.
        /// </summary>
        private const string ResourceName = "SpreaderToolbox.ArgusXTOnline.Drawing.DiagramResources.xaml";
        private readonly ResourceDictionaryDiagramStyle _styles;

        public OnlineMonitoringLegendPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService)
            : base(navigationService, pageDialogService, navigationStackService)
        {
            LeftImageCommand = new Command(DoGoBack);
            _styles = ResourceDictionaryDiagramStyle.FromAssemblyResourceXaml(ResourceName);
            LeftImageSource = NamedResource.Icon("icon_arrow_back");
        }

        public ICommand LeftImageCommand { get; }

        public ImageSource LeftImageSource { get; }

        public string PageTitle => AppResources.ArgusXTonlineDiagramLegend;

        /// <summary>
        /// Null before the first navigation to the page and again after leaving it.
        /// </summary>
        public IList<OnlineMonitoringLegendItemViewModel> Items { get; private set; }

        private void DoGoBack()
        {
            NavigateBack().Ignore();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            InitItems();
        }

        private void InitItems()
        {
            // Rebuilt on every navigation to the page. Three entries use
            // DrawSpreadQualityReferences and differ only in the DistributionQuality they show.
            Items = new List<OnlineMonitoringLegendItemViewModel>()
            {
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendLastLane, new DrawTramLines(), _styles, 5),
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendCurrentLane, new DrawWorkingModeIndicator(), _styles, 5),
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendGoodQuality, new DrawSpreadQualityReferences(DistributionQuality.Good, 4.5f), _styles, 1),
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendPoorQuality, new DrawSpreadQualityReferences(DistributionQuality.Poor, 4.5f), _styles, 1),
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendBadQuality, new DrawSpreadQualityReferences(DistributionQuality.Bad, 4.5f), _styles, 1),
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendToleranceRange, new DrawPT1Filter(4.5f), _styles, 1),
                new OnlineMonitoringLegendItemViewModel(AppResources.ArgusXTonlineDiagramLegendLastFourLanes, new DrawMidpoint(), _styles, 4)
            };
            // Items has no notifying setter, so the view learns of the new list only through this
            // call.
            RaisePropertyChanged(nameof(Items));
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Disposing each item before dropping the list releases what the items hold; the null
            // check covers leaving before any list was built.
            if (Items != null)
                foreach (var item in Items)
                    item.Dispose();
            Items = null;
            base.OnNavigatedFrom(parameters);
        }
    }
}
