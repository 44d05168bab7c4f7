/*
 * Settings page for switching the API environment among Develop, Staging, Production and Local.
 * Items holds a section header followed by one radio item per environment, and all the radio items
 * share OnRadioToggleChanged as their toggle handler. A toggle only opens a warning dialog. The
 * dialog's primary button runs DeleteDataAndChangeEnvironment, which deletes every identifiable in
 * the database registry. It then, on the main thread, marks the chosen radio selected, stores the
 * new environment through ApiStorage and shows a confirmation dialog.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework.ViewModels.Section;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.API;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Resx;
using System.Collections.Generic;
using System.Linq;
using SpreaderToolbox.Synchronization.Data;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.SettingsFolder
{
    public class SelectCurrentEnvironmentViewModel : BaseViewModel
    {
        private readonly IOverlayService dialogService;
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IMainThread mainThread;
         
        /// <summary>
        /// Mixed cell list, in which the radio items are found by type when the selection is
        /// updated.
        /// </summary>
        public IList<ICellViewModel> Items { get; }
        public INavigationBarViewModel NavigationBarViewModel { get; }

        public SelectCurrentEnvironmentViewModel(IOverlayService dialogService, IDatabaseRegistry databaseRegistry, IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService, IMainThread mainThread) : base(pageDialogService, navigationStackService, reportService)
        {
            this.dialogService = dialogService;
            this.databaseRegistry = databaseRegistry;
            this.mainThread = mainThread;

            NavigationBarViewModel = new NavigationBarViewModel(AppResources.SelectEnvironmentTitle)
            {
                LeadingCommand = new AsyncRelayCommand(NavigateBack),
                LeadingImageSource = Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont()
            };

            // The radio items' display names are literal strings, unlike the localized header, and
            // the enum value is what ApiStorage receives on selection.
            Items = new List<ICellViewModel>
            {
                new SectionHeaderCellViewModel(AppResources.SelectEnvironmentHeader)
                {
                    HasDivider = true,
                    HasTopSpacing = false,
                    HasBottomSpacing = true
                },
                new ApiRadioItemViewModel("Develop", SpreaderEnvironment.DEVELOP)
                {
                    ToggleChangedCommand = new AsyncRelayCommand<IRadioViewModel>(OnRadioToggleChanged)
                },
                new ApiRadioItemViewModel("Staging", SpreaderEnvironment.STAGING)
                {
                    ToggleChangedCommand = new AsyncRelayCommand<IRadioViewModel>(OnRadioToggleChanged)
                },
                new ApiRadioItemViewModel("Production", SpreaderEnvironment.PRODUCTION)
                {
                    ToggleChangedCommand = new AsyncRelayCommand<IRadioViewModel>(OnRadioToggleChanged)
                },
                new ApiRadioItemViewModel("Local", SpreaderEnvironment.LOCAL)
                {
                    ToggleChangedCommand = new AsyncRelayCommand<IRadioViewModel>(OnRadioToggleChanged)
                }
            };
        }

        private async Task OnRadioToggleChanged(IRadioViewModel item)
        {
            // Items that are not ApiRadioItemViewModel are ignored, because the environment to
            // switch to comes from its EnvironmentType.
            if (item is not ApiRadioItemViewModel itemViewModel)
            {
                return;
            }

            // The primary button passes the tapped item as the parameter to
            // DeleteDataAndChangeEnvironment and closes the overlay after it runs. The secondary
            // button has no action, so cancelling leaves both the data and the environment
            // unchanged.
            await dialogService.ShowOverlay(new DefaultDialogViewModel(
                AppResources.SelectEnvironmentWarningDialogTitle,
                AppResources.SelectEnvironmentWarningDialogMessage,
                primaryButtonText: AppResources.SelectEnvironmentWarningDialogPositive,
                primaryButtonCommand: new OverlayCommand<ApiRadioItemViewModel>(DeleteDataAndChangeEnvironment, null, OverlayCloseType.CLOSE_AFTER),
                primaryButtonCommandParameter: itemViewModel,
                secondaryButtonText: AppResources.SelectEnvironmentWarningDialogNegative,
                secondaryButtonCommand: new OverlayCommand(),
                useClickOutsideToClose: true));
        }

        private async Task DeleteDataAndChangeEnvironment(ApiRadioItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
            {
                throw new ArgumentNullException(nameof(itemViewModel));
            }

            // Deletion runs first, so no registry records remain by the time the new environment
            // is stored.
            foreach (var identifiable in databaseRegistry.GetAllIdentifiables())
            {
                databaseRegistry.Delete(identifiable);
            }

            // The selection updates, the environment change and the final dialog all run on the
            // main thread, since they change bound view state.
            await mainThread.InvokeOnMainThreadAsync(async () =>
            {
                foreach (var item in Items.OfType<IRadioViewModel>())
                {
                    // Only the item equal to the tapped one stays selected. For example, choosing
                    // Staging sets Staging to true and Develop, Production and Local to false.
                    item.IsSelected = Equals(item, itemViewModel);
                }
                ApiStorage.SetEnvironment(itemViewModel.EnvironmentType);

                await dialogService.ShowOverlay(new DefaultDialogViewModel(AppResources.SelectEnvironmentDialogTitle, AppResources.SelectEnvironmentDialogMessage, useClickOutsideToClose: true));
            });
        }
    }
}
