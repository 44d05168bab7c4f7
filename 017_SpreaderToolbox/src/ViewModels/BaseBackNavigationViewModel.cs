/*
 * Base for pages with a back arrow in the header. It supplies the arrow icon and a command that
 * runs Cancel, which by default pops the navigation stack through NavigateBack, so subclasses only
 * need to provide a title.
 */
#nullable disable
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using System.Threading.Tasks;
using SpreaderToolbox;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels
{
    public abstract class BaseBackNavigationViewModel : BaseViewModel
    {
        public abstract string PageTitle { get;  }
        public AsyncRelayCommand LeftImageCommand { get; set; }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();
        public BaseBackNavigationViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService
        ) : base(pageDialogService, navigationStackService, reportService)
        {
            // The lambda calls the virtual Cancel at tap time, so a subclass override of Cancel is
            // what runs.
            LeftImageCommand = new AsyncRelayCommand(async () => await Cancel());
        }

        protected virtual async Task Cancel() => await NavigateBack();
    }
}
