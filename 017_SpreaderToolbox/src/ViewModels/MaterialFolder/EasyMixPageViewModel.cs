using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Services.System;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MaterialFolder
{
    /// <summary>
    /// Edits the blend of the diary state's EasymixState: its name and the amount of each
    /// fertiliser. Add picks a further fertiliser from the favourites (MaterialOverviewPage with
    /// "easymix", which adds it and comes back); Save stores the blend as a material favourite.
    /// </summary>
    public class EasyMixPageViewModel : BaseViewModel
    {
        private readonly IDiaryStateService _diaryStateService;
        private readonly IEasyMixService _easyMixService;
        private ObservableCollection<EasyMixListItem> _materials = new ObservableCollection<EasyMixListItem>();
        private string _mixName;

        public EasyMixPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService,
            IDiaryStateService diaryStateService, IEasyMixService easyMixService) : base(pageDialogService, navigationStackService, reportService)
        {
            _diaryStateService = diaryStateService;
            _easyMixService = easyMixService;
            AddCommand = new AsyncRelayCommand(Add);
            SaveCommand = new AsyncRelayCommand(Save);
            DelItem = new RelayCommand<string>(Delete);
        }

        public ObservableCollection<EasyMixListItem> Materials
        {
            get => _materials;
            set => SetProperty(ref _materials, value);
        }

        public string MixName
        {
            get => _mixName;
            set => SetProperty(ref _mixName, value);
        }

        public ImageSource DumbImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_button_loeschen.png");

        public ICommand AddCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand DelItem { get; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The blend was started (InitializeEasymix) by the page that opened this one.
            MixName ??= _diaryStateService.easymixState.Master.name;
            Refresh();
        }

        /// <summary>
        /// Recomputes the overall percentage before copying the items. A new collection is assigned
        /// so the binding sees a replacement. Removing from Materials does not touch the state's
        /// list.
        /// </summary>
        private void Refresh()
        {
            var state = _diaryStateService.easymixState;
            state.UpdateOverallPercentage();
            Materials = new ObservableCollection<EasyMixListItem>(state.easyMixListItems);
        }

        private Task Add()
        {
            // Updates rather than appends, so pressing Add again keeps one entry per key.
            parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "easymix", true);
            parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "easymix_filter", true);
            return NavigateTo("MaterialOverviewPage", parameters);
        }

        private void Delete(string name)
        {
            // Matches by name. With duplicate names only the first item is removed, and an unknown
            // name does nothing.
            var item = _diaryStateService.easymixState.easyMixListItems.FirstOrDefault(x => x.Name == name);
            if (item != null)
            {
                _diaryStateService.DeleteEasyMixItem(item.AppFilterElement);
                Refresh();
            }
        }

        private async Task Save()
        {
            try
            {
                var state = _diaryStateService.easymixState;
                // The name must be on Master before FillMixComponent and the save, or the
                // favourite is stored under the old name.
                state.Master.name = MixName;
                _easyMixService.FillMixComponent(state);
                _diaryStateService.SaveMaterialFavoriteForEasyMix();
                await NavigateBack();
            }
            catch (Exception ex)
            {
                // On any failure the page stays open with the blend as it was. NavigateBack is not
                // reached.
                ReportService.SendCrashReport(ex);
                await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, ex.Message, AppResources.DisplayAlertOk);
            }
        }
    }
}
