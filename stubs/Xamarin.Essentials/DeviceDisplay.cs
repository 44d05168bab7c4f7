// Stands in for Xamarin.Essentials DeviceDisplay: the screen the headless host renders for (a phone-sized portrait screen
// unless the host sets another) and the keep-screen-on flag.
namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625);

        public static bool KeepScreenOn { get; set; }
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IDeviceDisplay
    {
        DisplayInfo MainDisplayInfo { get; }
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class DeviceDisplayImplementation : Interfaces.IDeviceDisplay
    {
        public DisplayInfo MainDisplayInfo => DeviceDisplay.MainDisplayInfo;
    }
}
