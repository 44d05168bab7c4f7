/*
 * Extends the public network manager with unbuffered events for finished address claims, claimed
 * addresses, address conflicts, client address changes and requests for address claim.
 */
using Zenvabex.API.J1939;
using System;

namespace RalroRex
{
    public interface IJ1939NetworkManagerInternal : IJ1939NetworkManager, IDisposable
    {
        event EventHandler<AddressClaimDoneEventArgs> AddressClaimDoneUnbuffered;

        event EventHandler<NameAddressEventArgs> AddressClaimedUnbuffered;

        event EventHandler<AddressEventArgs> AddressConflictUnbuffered;

        event EventHandler<NameAddressEventArgs> ClientAddressChangedUnbuffered;

        event EventHandler<AddressEventArgs> RequestForAddressClaimUnbuffered;
    }
}
