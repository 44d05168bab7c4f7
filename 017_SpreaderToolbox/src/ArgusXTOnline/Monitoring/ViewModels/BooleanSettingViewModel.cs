/*
 * Holds one on/off setting with a caption and remembers the value it was created with, so Modified
 * reports whether the user has changed it since then.
 */
using SpreaderToolbox.ArgusXTOnline.Common.Views;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels
{
    public class BooleanSettingViewModel : Prism.Mvvm.BindableBase, IModifiable
    {
        private readonly bool _initialValue;
        private bool _value;

        public BooleanSettingViewModel(string caption, bool initialValue)
        {
            _initialValue = initialValue;
            _value = initialValue;
            _caption = caption;
        }

        private string _caption;
        public string Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }


        public bool Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        /// <summary>
        /// Switching the value back to its initial state makes Modified false again.
        /// </summary>
        public bool Modified => !(_initialValue == _value);
    }
}
