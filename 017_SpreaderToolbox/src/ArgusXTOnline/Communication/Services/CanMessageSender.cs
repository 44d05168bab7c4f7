/*
 * Sends messages on the CAN bus through the J1939 layer, but only after an address claim has
 * completed. Two J1939 events switch a flag, and Send checks that flag.
 */
using System.Threading.Tasks;
using Nito.AsyncEx;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using Selviria.IoM.AppFramework.BLE.CAN;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Services
{
    public class CanMessageSender : IMessageSender
    {
        private readonly IJ1939 _j1939;
        private bool _addressClaimDone;

        public CanMessageSender(IJ1939 j1939)
        {
            _addressClaimDone = false;

            _j1939 = j1939;
            _j1939.AddressClaimDone += OnAddressClaimDone;
            _j1939.GetRequestForAddressClaim += OnAddressClaimRequested;
        }
        public Task<bool> Send(IMessage message)
        {
            // Until the claim completes, Send returns an already-finished false task without
            // writing anything, so callers see a refusal rather than an exception.
            if (!_addressClaimDone)
            {
                return Task.FromResult(false);
            }
            return _j1939.Write(message.ToJ1939Message());
        }

        private void OnAddressClaimDone(object sender, RalroRex.AddressClaimDoneEventArgs e)
        {
            _addressClaimDone = true;
        }

        /// <summary>
        /// A new request for address claim clears the flag. Sends are then refused until the next
        /// AddressClaimDone event.
        /// </summary>
        private void OnAddressClaimRequested(object sender, RalroRex.AddressEventArgs e)
        {
            _addressClaimDone = false;
        }
    }
}
