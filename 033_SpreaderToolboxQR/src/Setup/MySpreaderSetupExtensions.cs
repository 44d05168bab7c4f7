/*
 * Wraps an existing setup in a QrSetup, applies the QR registrations and returns it.
 */
using SpreaderToolbox.Core.Setup;

namespace SpreaderToolbox.QR.Setup
{
    public static class MySpreaderSetupExtensions
    {
        public static QrSetup WithQr(this MySpreaderSetup setup)
        {
            return new QrSetup(setup).SetupQr();
        }
    }
}
