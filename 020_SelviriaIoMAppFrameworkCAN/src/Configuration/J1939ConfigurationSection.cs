/*
 * Mutable J1939 transport settings kept as an observable configuration section. Both per-CTS
 * packet counts start at 255, the byte maximum, and raise change notifications through
 * `SetProperty`, while `ArbitraryAddressCapable` is a plain auto-property that raises none.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Selviria.IoM.AppFramework.CAN.Configuration
{
  internal sealed class J1939ConfigurationSection : ObservableObject, IJ1939ConfigurationSection
  {
    private byte acceptedPacketCountPerCts;
    private byte maxPacketCountPerCts;

    public J1939ConfigurationSection()
    {
      this.acceptedPacketCountPerCts = 255;
      this.maxPacketCountPerCts = 255;
    }

    public byte AcceptedPacketCountPerCts
    {
      get => this.acceptedPacketCountPerCts;
      set => SetProperty(ref this.acceptedPacketCountPerCts, value);
    }

    public byte MaxPacketCountPerCts
    {
      get => this.maxPacketCountPerCts;
      set => SetProperty(ref this.maxPacketCountPerCts, value);
    }

    public bool ArbitraryAddressCapable { get; set; }
  }
}
