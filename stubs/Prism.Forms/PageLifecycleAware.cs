// Stands in for Prism.AppModel.IPageLifecycleAware (Prism.Forms, not served): told when its page
// appears and disappears.
namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }
}
