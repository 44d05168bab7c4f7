using Selviria.IoM.UIFramework.Internals;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// An icon with a small badge showing its connection state.
    /// </summary>
    public class StateIconIndicator : Grid
    {
        public static readonly BindableProperty IconProperty = BindablePropertyFactory<StateIconIndicator>.ImageSourceProperty(nameof(Icon));

        public static readonly BindableProperty StateProperty = BindablePropertyFactory<StateIconIndicator>.ConnectionStateProperty(nameof(State));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public IConnectionState State
        {
            get => (IConnectionState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public StateIconIndicator()
        {
            var icon = new Image { HeightRequest = Dimensions.Grid.Spacer.Scale6, WidthRequest = Dimensions.Grid.Spacer.Scale6, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            Children.Add(icon);

            // Both children share the grid's single cell. End/End puts the badge over the icon's
            // bottom-right corner.
            var badge = new StateIcon { HeightRequest = Dimensions.Grid.Spacer.Scale3, WidthRequest = Dimensions.Grid.Spacer.Scale3, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.End };
            // The badge's fill takes the indicator's background colour.
            badge.SetBinding(StateIcon.EllipseFillColorProperty, new Binding(nameof(BackgroundColor), source: this));
            // These paths go through State, so they are evaluated again whenever State is
            // replaced.
            badge.SetBinding(StateIcon.BorderColorProperty, new Binding($"{nameof(State)}.{nameof(IConnectionState.Color)}", source: this));
            badge.SetBinding(StateIcon.ImageProperty, new Binding($"{nameof(State)}.{nameof(IConnectionState.Image)}", source: this));
            badge.SetBinding(IsVisibleProperty, new Binding($"{nameof(State)}.{nameof(IConnectionState.Visible)}", source: this));
            Children.Add(badge);
        }
    }
}
