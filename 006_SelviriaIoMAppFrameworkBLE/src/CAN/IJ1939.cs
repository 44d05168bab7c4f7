/*
 * Contract of a J1939 client on the adapter's CAN bus: it writes messages with a Task<bool>
 * result, delivers received messages through an event, reports address claiming through three
 * events, and manages PGN filters and the client's subscription.
 */
using DalroDex;
using RalroRex;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;

namespace Selviria.IoM.AppFramework.BLE.CAN;

/// <summary>
/// J1939 client which exchanges J1939 messages over the CAN bus of the connected adapter
/// </summary>
public interface IJ1939 : IWriter< J1939Message >, IReceiver< MessageEventArgs< J1939Message > >, IDisposable
{
    public event EventHandler< NameAddressEventArgs >?      AddressChanged;
    public event EventHandler< AddressClaimDoneEventArgs >? AddressClaimDone;
    public event EventHandler< AddressEventArgs >?          GetRequestForAddressClaim;

    /// <summary>
    /// Address and Name can be changed only from within this assembly; other code can only read
    /// them.
    /// </summary>
    public byte                                   Address              { get; internal set; }
    public IReadOnlyDictionary< J1939Name, byte > BusClients           { get; }
    public bool                                   IsPgnFilterActivated { get; set; }
    public J1939Name                              Name                 { get; internal set; }

    public void RegisterPgnFilter( ushort pgn );
    public void RegisterPgnFilter( ushort pgn, byte muxPos, byte muxVal );
    public void Subscribe();
    public void Unsubscribe();
}
