/*
 * Connects the framework to a J1939 network through a network manager, which handles address
 * claiming, and a client, which sends and receives messages. The constructor reads the J1939
 * configuration section, applies packet counts and the arbitrary-address flag, then hooks the
 * library events. `Subscribe` joins the network with the configured name and initial address.
 * Library events are re-raised unchanged, except received messages, which are rewrapped in
 * `MessageEventArgs`. Disposal reverses the hooks in order.
 */
using Zenvabex.API.Can;
using Zenvabex.API.J1939;
using Zenvabex.Isobus;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.CAN.Configuration;
using RalroRex.TransportProtocol;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.CAN
{
  /// <summary>
  /// This implementation of <see cref="IJ1939"/> wraps a J1939 library implementation.
  /// It unsubscribes and disposes the network manager within its <see cref="Dispose(bool)"/> method.
  /// </summary>
  internal sealed class J1939 : SafeDisposable, IJ1939
  {
    private readonly IJ1939ClientConfiguration clientConfiguration;

    private readonly IJ1939NetworkManager networkManager;
    private readonly IJ1939Client j1939Client;

    public J1939(IJ1939ClientConfiguration clientConfiguration, IJ1939NetworkManager networkManager, IJ1939Client j1939Client, IConfigurationCollection configurationCollection)
    {
      this.clientConfiguration = clientConfiguration;

      this.networkManager = networkManager;

      // Requires an `IJ1939ConfigurationSection` to be registered already, which
      // `J1939FrameworkSetup` does before registering this class.
      var j1939Configuration = configurationCollection.GetSection<IJ1939ConfigurationSection>();

      this.j1939Client = j1939Client;

      // Only the transport-protocol client accepts packet counts. Any other client type keeps its
      // own settings, and the arbitrary-address flag below is applied regardless.
      if (j1939Client is J1939TransportProtocolClient transportProtocolClient)
      {
        transportProtocolClient.AcceptedPacketCountPerCts = j1939Configuration.AcceptedPacketCountPerCts;
        transportProtocolClient.MaxPacketCountPerCts = j1939Configuration.MaxPacketCountPerCts;
      }

      ((ISO11783Name)this.clientConfiguration.ClientInfo.Name).AAC = j1939Configuration.ArbitraryAddressCapable ? (byte)1 : (byte)0;

      this.j1939Client.J1939MsgRcv += this.J1939ClientJ1939MsgRcv;

      this.networkManager.ClientAddressChanged += this.J1939ClientAddressChanged;
      this.networkManager.AddressClaimDone += this.J1939ClientAddressClaimDone;
      this.networkManager.RequestForAddressClaim += this.J1939ClientGetRequestForAddressClaim;
    }

    public event EventHandler<NameAddressEventArgs>? AddressChanged;
    public event EventHandler<AddressClaimDoneEventArgs>? AddressClaimDone;
    public event EventHandler<AddressEventArgs>? GetRequestForAddressClaim;

    public event EventHandler<MessageEventArgs<J1939Message>> Received;

    /// <summary>
    /// Read from the network manager rather than the constructor's configuration, so it reflects
    /// whatever the manager currently holds.
    /// </summary>
    J1939ClientInfo IJ1939.ClientInfo => networkManager.ClientInfo;

    public Task Subscribe()
    {
      // Uses the configured name and initial address. The address actually obtained is reported
      // later through `AddressChanged` and `AddressClaimDone`.
      return networkManager.SubscribeAsync(clientConfiguration.ClientInfo.Name, clientConfiguration.ClientInfo.Address);
    }

    public void Unsubscribe() => networkManager.Unsubscribe();

    /// <summary>
    /// Returns true once the send task completes. A failed send surfaces as the awaited exception,
    /// not as false.
    /// </summary>
    public async Task<bool> Write(J1939Message message, CancellationToken cancellationToken = default)
    {
      await j1939Client.SendMessageAsync(message).ConfigureAwait(false);
      return true;
    }

    /// <summary>
    /// Unsubscribes before detaching handlers and disposing the network manager. The client itself
    /// is not disposed here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      Unsubscribe();

      j1939Client.J1939MsgRcv -= this.J1939ClientJ1939MsgRcv;

      networkManager.ClientAddressChanged -= this.J1939ClientAddressChanged;
      networkManager.AddressClaimDone -= this.J1939ClientAddressClaimDone;
      networkManager.RequestForAddressClaim -= this.J1939ClientGetRequestForAddressClaim;
      networkManager.Dispose();
    }

    /// <summary>
    /// These forwarders pass the library's `sender` and event args straight through, so subscribers
    /// see the library objects, not this wrapper.
    /// </summary>
    private void J1939ClientAddressChanged(object? sender, NameAddressEventArgs e)
    {
      this.AddressChanged?.Invoke(sender, e);
    }

    private void J1939ClientAddressClaimDone(object? sender, AddressClaimDoneEventArgs e)
    {
      this.AddressClaimDone?.Invoke(sender, e);
    }

    private void J1939ClientGetRequestForAddressClaim(object? sender, AddressEventArgs e)
    {
      this.GetRequestForAddressClaim?.Invoke(sender, e);
    }

    /// <summary>
    /// Exposes only `e.Message`, wrapped in the framework's generic message event args.
    /// </summary>
    private void J1939ClientJ1939MsgRcv(object? sender, J1939MessageRcvEventArgs e)
    {
      this.Received?.Invoke(sender, new MessageEventArgs<J1939Message>(e.Message));
    }
  }
}
