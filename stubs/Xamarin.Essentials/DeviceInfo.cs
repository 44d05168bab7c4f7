// Stands in for Xamarin.Essentials DeviceInfo: the facts of this machine (OS, vendor and model from DMI, host name).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public enum DeviceType { Physical, Virtual }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;

        /// <summary>
        /// Only Android is defined here; Xamarin.Essentials also defines iOS, UWP and other
        /// platforms.
        /// </summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform Create(string platform) => new DevicePlatform(platform);

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => Dmi("sys_vendor");
        public static string Model => Dmi("product_name");
        public static string Name => Environment.MachineName;
        /// <summary>
        /// Idiom is a plain string here, whereas Xamarin.Essentials returns a DeviceIdiom.
        /// </summary>
        public static string Idiom => "Desktop";
        public static DevicePlatform Platform => DevicePlatform.Create(
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux" : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "macOS" : Environment.OSVersion.Platform.ToString());
        public static Version Version => Environment.OSVersion.Version;
        public static string VersionString => Version.ToString();

        /// <summary>A machine whose DMI names a hypervisor, or a container, counts as virtual.</summary>
        public static DeviceType DeviceType
        {
            get
            {
                var text = (Manufacturer + " " + Model).ToLowerInvariant();
                foreach (var vm in new[] { "qemu", "kvm", "vmware", "virtualbox", "xen", "hyper-v", "virtual machine", "bochs" })
                    if (text.Contains(vm)) return DeviceType.Virtual;
                return File.Exists("/.dockerenv") || File.Exists("/run/.containerenv") ? DeviceType.Virtual : DeviceType.Physical;
            }
        }

        static string Dmi(string entry)
        {
            try
            {
                var path = Path.Combine("/sys/class/dmi/id", entry);
                return File.Exists(path) ? File.ReadAllText(path).Trim() : "Unknown";
            }
            catch (Exception) { return "Unknown"; }
        }
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IDeviceInfo
    {
        DeviceType DeviceType { get; }
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class DeviceInfoImplementation : Interfaces.IDeviceInfo
    {
        public DeviceType DeviceType => DeviceInfo.DeviceType;
    }
}
