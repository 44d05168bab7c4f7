namespace RalroRex
{
  using System;
  using System.Collections.Generic;
  using DalroDex;

  /// <summary>
  /// J1939 client interface.
  /// </summary>
  public interface IJ1939Client : IDisposable
  {
    /// <summary>
    /// Event for address changed by claim or cmd_address message.
    /// </summary>
    event EventHandler<NameAddressEventArgs> AddressChanged;

    /// <summary>
    /// Event for address claim request.
    /// </summary>
    event EventHandler<AddressClaimDoneEventArgs> AddressClaimDone;

    /// <summary>
    /// Event for rqst address claim.
    /// </summary>
    event EventHandler<AddressEventArgs> GetRequestForAddressClaim;

    /// <summary>
    /// Event for receiving J1939 message.
    /// </summary>
    event EventHandler<J1939Message> J1939MsgRcv;

    /// <summary>
    /// Gets or sets the address.
    /// </summary>
    byte Address { get; set; }

    /// <summary>
    /// Gets the bus address map of this client name-address pairs.
    /// </summary>
    Dictionary<J1939Name, byte> BusClients { get; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    J1939Name Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether should PGN filter be activated.
    /// </summary>
    bool IsPgnFilterActivated { get; set; }

    /// <summary>
    /// Registers PGNs for which client will receive J1939MsgRcv events.
    /// </summary>
    /// <param name="pgn">PGN for which client should receive J1939MsgRcv events.</param>
    void RegisterPgnFilter(ushort pgn);

    /// <summary>
    /// Registers Muxed PGNs for which client will receive J1939MsgRcv events.
    /// </summary>
    /// <param name="pgn">PGN for which client should receive J1939MsgRcv events.</param>
    /// <param name="muxPos">Position of the mux that should be checked</param>
    /// <param name="muxVal">Value of the mux that the client should receive</param>
    void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal);

    /// <summary>
    /// Sends J1939 message over the bus.
    /// </summary>
    /// <param name="msg">J1939 message.</param>
    void SendMessage(J1939Message msg);

    /// <summary>
    /// Claim J1939 address of the client and register handlers for managing bus traffic.
    /// </summary>
    void Subscribe();

    /// <summary>
    /// Release claimed address.
    /// </summary>
    void Unsubscribe();
  }
}
