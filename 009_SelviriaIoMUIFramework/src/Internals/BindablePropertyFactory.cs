using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Internals
{
    /// <summary>
    /// Creates the bindable properties that several views declare alike.
    /// </summary>
    internal static class BindablePropertyFactory<TDeclaring>
    {
        public static BindableProperty ImageSourceProperty(string name)
            => BindableProperty.Create(name, typeof(ImageSource), typeof(TDeclaring));

        public static BindableProperty ConnectionStateProperty(string name)
            => BindableProperty.Create(name, typeof(IConnectionState), typeof(TDeclaring), ConnectionState.None);
    }
}
