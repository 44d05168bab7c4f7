/*
 * Describes a security access request in one of two forms. The first constructor builds a seed
 * request and needs an odd level. The second builds a key send and needs an even level plus a key.
 * Level 0 is refused by both.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class SecurityAccess : RequestBase
    {
        public SecurityAccess(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, byte secLevel) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            // Level 0 is rejected first. For example, level 1 passes both checks, level 2 fails
            // the odd test and level 0 never reaches it.
            if (secLevel == 0)
            {
                throw new System.ArgumentException("Parameter secLevel must be greater than 0");
            }

            // Seed request is always odd
            if (secLevel % 2 == 0)
            {
                throw new System.ArgumentException("Parameter secLevel must be a requestSeed. The paramter value " +
                secLevel + " must be an odd number to be a requestSeed.");
            }

            SecLevel = secLevel;
            // A seed request carries no key, so SecKey is set to an empty array rather than left
            // null.
            SecKey = new byte[0];
            Service = UDS_SERVICE_ID.SECURITY_ACCESS;
        }

        /// <summary>
        /// Key-send form: for example, level 2 with a key passes, while level 1 is refused as odd.
        /// </summary>
        public SecurityAccess(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, byte secLevel, byte[] secKey) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            // The null check on the key runs before the level checks, so a null key is reported
            // even when the level is also invalid.
            if (secKey == null)
            {
                throw new System.ArgumentNullException("secKey");
            }
            if (secLevel == 0)
            {
                throw new System.ArgumentException("Parameter secLevel must be greater than 0");
            }
            // Send key is always even
            if (secLevel % 2 != 0)
            {
                throw new System.ArgumentException("Parameter secLevel must be a sendKey. The paramter value " +
                secLevel + " must be an even number to be a sendKey.");
            }

            SecLevel = secLevel;
            SecKey = secKey;
            Service = UDS_SERVICE_ID.SECURITY_ACCESS;
        }

        public byte[] SecKey { get; private set; }

        public byte SecLevel { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
