/*
 * Adds an extension that builds a SpreaderToolboxSetup around the given setup and applies the
 * supplied options.
 */
using SpreaderToolbox.Core.Setup;

namespace SpreaderToolbox.Setup;

public static class MySpreaderSetupExtensions
{
    public static SpreaderToolboxSetup WithSpreaderToolbox(this MySpreaderSetup setup, SpreaderToolboxSetup.SetupOptions options)
    {
        return new SpreaderToolboxSetup(setup).Setup(options);
    }
}
