/*
 * Radio option for one API environment. It starts selected when its environment matches the stored
 * one, and on toggle it passes itself to ToggleChangedCommand so the owning page decides what
 * happens.
 */
using CommunityToolkit.Mvvm.Input;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using SpreaderToolbox.API;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.SettingsFolder
{
    public class ApiRadioItemViewModel : CheckboxAndRadioViewModel
    {
        public SpreaderEnvironment EnvironmentType { get; }

        public ApiRadioItemViewModel(string name, SpreaderEnvironment environmentType) : base(name, false)
        {
            EnvironmentType = environmentType;

            ToggledCommand = new Command(OnToggled);

            IsSelected = (ApiStorage.SelectedEnvironment == environmentType);
        }

        private void OnToggled()
        {
            // Does nothing if no ToggleChangedCommand was assigned.
            ToggleChangedCommand?.Execute(this);
        }

        public IRelayCommand<IRadioViewModel> ToggleChangedCommand { get; set; }
    }
}
