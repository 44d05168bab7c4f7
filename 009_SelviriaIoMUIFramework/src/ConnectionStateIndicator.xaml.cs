/*
 * A Grid-based control that exposes two icons and three connection states (left, right and center)
 * as bindable properties, so a page can set them directly or through data binding; its visual
 * layout comes from the XAML loaded in the constructor.
 */
namespace Selviria.IoM.UIFramework
{
    using Selviria.IoM.UIFramework.Internals;
    
    using Xamarin.Forms;
    
    
    public partial class ConnectionStateIndicator : global::Xamarin.Forms.Grid
    {
        
        #region Bindable Properties
        
        /// <summary>
        /// Each static field is the key its property wrapper passes to GetValue and SetValue, and
        /// nameof keeps the registered name in step with the property if it is renamed.
        /// </summary>
        public static readonly BindableProperty LeftIconProperty = BindablePropertyFactory<ConnectionStateIndicator>.ImageSourceProperty(nameof(LeftIcon));

        /// <summary>
        /// All three state properties are created by the same factory method, so they are
        /// registered alike.
        /// </summary>
        public static readonly BindableProperty LeftStateProperty = BindablePropertyFactory<ConnectionStateIndicator>.ConnectionStateProperty(nameof(LeftState));

        public static readonly BindableProperty RightIconProperty = BindablePropertyFactory<ConnectionStateIndicator>.ImageSourceProperty(nameof(RightIcon));

        public static readonly BindableProperty RightStateProperty = BindablePropertyFactory<ConnectionStateIndicator>.ConnectionStateProperty(nameof(RightState));

        public static readonly BindableProperty CenterStateProperty = BindablePropertyFactory<ConnectionStateIndicator>.ConnectionStateProperty(nameof(CenterState));
        #endregion
        
        public global::Xamarin.Forms.ImageSource LeftIcon
        {
            get => (global::Xamarin.Forms.ImageSource)this.GetValue(LeftIconProperty);
            set => this.SetValue(LeftIconProperty, value);
        }
        
        public IConnectionState LeftState
        {
            // GetValue returns object, so the cast relies on only IConnectionState values or null
            // being stored.
            get => (IConnectionState)this.GetValue(LeftStateProperty);
            set => this.SetValue(LeftStateProperty, value);
        }
        
        public global::Xamarin.Forms.ImageSource RightIcon
        {
            get => (global::Xamarin.Forms.ImageSource)this.GetValue(RightIconProperty);
            set => this.SetValue(RightIconProperty, value);
        }
        
        public IConnectionState RightState
        {
            get => (IConnectionState)this.GetValue(RightStateProperty);
            set => this.SetValue(RightStateProperty, value);
        }

        public IConnectionState CenterState
        {
            get => (IConnectionState)this.GetValue(CenterStateProperty);
            set => this.SetValue(CenterStateProperty, value);
        }

        public ConnectionStateIndicator()
        {
            // Builds the child elements declared in the XAML half of this partial class; without
            // it the grid stays empty.
            this.InitializeComponent();
        }
    }
}
