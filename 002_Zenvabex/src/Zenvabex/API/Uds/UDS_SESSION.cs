/*
 * Diagnostic session byte values; DidF186 converts its raw session byte to and from this enum by a
 * plain cast, so unlisted bytes pass through unchanged.
 */
namespace Zenvabex.API.Uds
{
    public enum UDS_SESSION
    {
        /// <summary>
        /// Default session ($01)
        /// </summary>
        DEFAULT             = 0x01,
        PROGRAMMING         = 0x02,
        EXTENDED            = 0x03,
        JALNONIX_WRITE         = 0x05,
        DEVELOPER           = 0x41,
        CONFIGURATION       = 0x42,
        FBL_UPDATE          = 0x50,
        BRIDGE              = 0x60
    }
}
