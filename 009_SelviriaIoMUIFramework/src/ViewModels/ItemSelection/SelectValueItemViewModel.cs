/*
 * One selectable row in the picker, with a name, an optional icon, an observable IsSelected flag
 * and the underlying Value.
 */
using Selviria.IoM.UIFramework.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.ItemSelection
{
    public sealed class SelectValueItemViewModel : ObservableObject
    {
        private bool _isSelected;
        public string Name { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public ImageSource Icon { get; }
        /// <summary>
        /// InitValues replaces this with the loaded value.
        /// </summary>
        public object Value { get; set; } = new object();


        public SelectValueItemViewModel(string name, bool isSelected = false, ImageSource icon = null)
        {
            Name = name;
            _isSelected = isSelected;
            // Without an icon, the checked icon font is used.
            Icon = icon ?? Icons.CHECKED.ToIconFont();
        }
    }
}
