using System;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Enum;
using Xamarin.Forms;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
namespace SpreaderToolbox.Extensions {
  public static class ConnectionQualityStateExtensions {
    /// <summary>
    /// Converts a connection quality state to the corresponding icon
    /// </summary>
    /// <param name="state"><see cref="ConnectionQualityState"/> to get icon of</param>
    /// <param name="iconSize">size of the icon</param>
    /// <returns><see cref="ImageSource"/> to access the icon</returns>
    public static ImageSource AsIcon(this ConnectionQualityState state, double iconSize = 24) {
      switch (state) {
        case ConnectionQualityState.DISCONNECTED:
          return Icons.BLUETOOTH.ToIconFont("UIFrameworkIcons", null, iconSize);
        case ConnectionQualityState.CONNECTING:
          // Connecting uses the "error" graphic, just as the enum maps it here.
          return ResourceLoader.BluetoothIcon("error", new Size(iconSize, iconSize));
        case ConnectionQualityState.GOOD:
          return ResourceLoader.BluetoothIcon("good", new Size(iconSize, iconSize));
        case ConnectionQualityState.OK:
          return ResourceLoader.BluetoothIcon("ok", new Size(iconSize, iconSize));
        case ConnectionQualityState.BAD:
          return ResourceLoader.BluetoothIcon("bad", new Size(iconSize, iconSize));
        default:
          // A new enum member must be added here, or this throws at runtime.
          throw new ArgumentOutOfRangeException(nameof(state), state, null);
      }
    }
  }
}
