/*
 * Lifecycle hooks a view model gets: async appear and disappear, and back-button handling.
 */
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.Pages;
public interface INavigationViewModel
{
    Task OnAppearing();
    Task OnDisappearing();
    bool OnBackButtonPressed();
}
