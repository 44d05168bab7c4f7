using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.QR
{
    public static class Constants
    {
        /// <summary>
        /// The database holding the spread settings of scanned data sheets.
        /// </summary>
        public static Identifiable QrIdent => new Identifiable("qr");
    }
}
