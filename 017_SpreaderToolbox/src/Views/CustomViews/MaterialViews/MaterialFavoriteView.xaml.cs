/*
 * Draws a framed favorite card whose look follows two bindable booleans. One switches between a
 * grey, bordered, flat style and a white, shadowed style. The other picks a filled or empty star
 * image, shown in two image slots. The constructor applies both states once after the XAML loads.
 * After that, a PropertyChanged handler reapplies the matching state whenever either property
 * changes.
 */
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Resources;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.MaterialViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialFavoriteView : Frame
    {
        public static readonly BindableProperty IsBackgroundProperty =
            BindableProperty.Create("IsBackground", typeof(bool), typeof(MaterialFavoriteView), false, BindingMode.TwoWay, null, IsBackgroundPropertyChanged);

        public static readonly BindableProperty IsFullStarProperty =
            BindableProperty.Create("IsFullStar", typeof(bool), typeof(MaterialFavoriteView), false, BindingMode.TwoWay, null, IsFullStarPropertyChanged);

        public MaterialFavoriteView()
        {
            // InitializeComponent has to run first, because the setup calls below use StarImage,
            // StarImageQr and QrImage, which are assigned only while the XAML loads.
            InitializeComponent();

            // Both properties default to false, so the card starts white with a shadow and an
            // empty star.
            SetBackgroundState();
            SetStarSource();

            // This handler sees changes from bindings and from direct sets alike. The switch
            // ignores any other property name.
            this.PropertyChanged += OnPropertyChanged;

            QrImage.Source = NamedResource.ButtonIcon("icon_qrcode_gross");
        }

        public bool IsBackground
        {
            get => (bool)GetValue(IsBackgroundProperty);
            set => SetValue(IsBackgroundProperty, value);
        }

        public bool IsFullStar
        {
            get => (bool)GetValue(IsFullStarProperty);
            set => SetValue(IsFullStarProperty, value);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs pcea)
        {
            switch (pcea.PropertyName)
            {
                // nameof yields the same strings used as names in BindableProperty.Create, so
                // these cases match the raised change events.
                case nameof(IsBackground):
                    SetBackgroundState();
                    return;

                case nameof(IsFullStar):
                    SetStarSource();
                    return;
            }
        }

        private void SetStarSource()
        {
            // Both star images always get the same icon, so the two slots never disagree.
            if (IsFullStar == true)
            {
                StarImage.Source = NamedResource.MiscIcon("filled_star");
                StarImageQr.Source = NamedResource.MiscIcon("filled_star");
            }
            else
            {
                StarImage.Source = NamedResource.MiscIcon("empty_star");
                StarImageQr.Source = NamedResource.MiscIcon("empty_star");
            }
        }

        private void SetBackgroundState()
        {
            // True gives the flat grey look with a dark border and no shadow; false gives white
            // with a transparent border and a shadow.
            if (IsBackground == true)
            {
                BackgroundColor = Color.FromHex("#EBEBEB");
                BorderColor = Color.FromHex("#444444");
                HasShadow = false;
            }
            else
            {
                BackgroundColor = Color.White;
                BorderColor = Color.Transparent;
                HasShadow = true;
            }
        }

        /// <summary>
        /// Writes the already-stored value back to the same property. The visual update itself
        /// happens in OnPropertyChanged, not here.
        /// </summary>
        private static void IsBackgroundPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MaterialFavoriteView)bindable).IsBackground = (bool)newValue;
        }

        private static void IsFullStarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MaterialFavoriteView)bindable).IsFullStar = (bool)newValue;
        }
    }
}
