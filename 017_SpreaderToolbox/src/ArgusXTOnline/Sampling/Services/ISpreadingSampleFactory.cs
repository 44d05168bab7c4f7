/*
 * Builds a SpreadingSample from the latest values available in a lookup.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    public interface ISpreadingSampleFactory
    {
        SpreadingSample BuildSampleFrom(ILatestValueLookup latestValueLookup);
    }
}
