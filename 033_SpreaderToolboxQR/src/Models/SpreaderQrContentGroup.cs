/*
 * Each read returns a new Identifiable named "qrcustoms", which holds QrService's keys.
 */
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.QR.Models
{
    public static class SpreaderQrContentGroup
    {
        public static Identifiable QrCustoms => new Identifiable("qrcustoms");
    }
}
