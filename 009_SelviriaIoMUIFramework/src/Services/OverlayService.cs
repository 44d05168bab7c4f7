using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Attributes;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Setup;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Services
{
    public interface IOverlayService
    {
        Task ShowOverlay(IOverlayViewModel viewModel);

        Task CloseOverlay(IOverlayViewModel viewModel);
    }

    /// <summary>
    /// Shows an overlay view model over the current page: the view marked with a
    /// <see cref="ViewProviderAttribute"/> for it goes into a bottom sheet or dialog page, pushed
    /// as a modal page.
    /// </summary>
    public class OverlayService : IOverlayService
    {
        public enum OverlayType
        {
            BOTTOM_SHEET,
            DIALOG
        }

        private readonly UiFrameworkConfig config;
        private readonly Dictionary<IOverlayViewModel, OverlayPage> pages = new Dictionary<IOverlayViewModel, OverlayPage>();

        public OverlayService(UiFrameworkConfig config)
        {
            this.config = config;
        }

        public async Task ShowOverlay(IOverlayViewModel viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            var view = CreateView(viewModel);
            OverlayPage page = viewModel.OverlayType switch
            {
                OverlayType.BOTTOM_SHEET when viewModel is IBottomSheetWithNavigationViewModel => new BottomSheetWithNavigationBarPage(view),
                OverlayType.BOTTOM_SHEET => new BottomSheetPage { SheetContent = view },
                _ => new DialogPage { DialogContent = view }
            };
            view.BindingContext = viewModel;
            page.BindingContext = viewModel;

            // Commands of the overlay, and of the buttons and bars it holds, close the overlay they were shown in.
            var holders = Properties(viewModel).Select(p => p.GetValue(viewModel)).Where(v => v != null && !(v is string) && !v.GetType().IsValueType).Prepend(viewModel);
            foreach (var (holder, property) in holders.SelectMany(h => Properties(h).Where(p => typeof(System.Windows.Input.ICommand).IsAssignableFrom(p.PropertyType)).Select(p => (h, p))).ToList())
            {
                if (property.GetValue(holder) is OverlayCommand command)
                    command.CloseOverlay = () => CloseOverlay(viewModel);
            }

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                foreach (var closed in pages.Where(p => !navigation.ModalStack.Contains(p.Value)).ToList())
                    pages.Remove(closed.Key);
                pages[viewModel] = page;
                await navigation.PushModalAsync(page, false).ConfigureAwait(true);
            }).ConfigureAwait(false);
        }

        public async Task CloseOverlay(IOverlayViewModel viewModel)
        {
            // The page stays known until it has left the modal stack (the next overlay shown forgets it then): a close
            // asked for while it still fades in is ignored by the page, and a later one must still find it.
            if (viewModel == null || !pages.TryGetValue(viewModel, out var page))
                return;
            // A page the user has already closed is no longer on the modal stack.
            if (Application.Current.MainPage.Navigation.ModalStack.Contains(page))
                await page.Close().ConfigureAwait(false);
        }

        private static IEnumerable<PropertyInfo> Properties(object holder) => holder.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.CanRead);

        private View CreateView(IOverlayViewModel viewModel)
        {
            var viewModelType = viewModel.GetType();
            var assemblies = (config?.LookupAssemblies ?? new List<Assembly>()).Append(Project.Assembly).Distinct();
            var candidates = assemblies
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => typeof(View).IsAssignableFrom(type) && !type.IsAbstract)
                .SelectMany(type => type.GetCustomAttributes<ViewProviderAttribute>().Select(attribute => (type, attribute.ViewModelType)))
                .Where(candidate => candidate.ViewModelType.IsAssignableFrom(viewModelType))
                .ToList();
            if (candidates.Count == 0)
                throw new InvalidOperationException($"{nameof(OverlayService)}: no view has a {nameof(ViewProviderAttribute)} for {viewModelType}.");

            // The view registered for the most derived view model type wins.
            var best = candidates.First(candidate => !candidates.Any(other => other.ViewModelType != candidate.ViewModelType && candidate.ViewModelType.IsAssignableFrom(other.ViewModelType)));
            return (View)Activator.CreateInstance(best.type);
        }
    }
}
