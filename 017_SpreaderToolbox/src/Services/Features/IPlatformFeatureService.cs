/*
 * Asynchronous per-platform check of whether a FeatureType is supported, answered as a bool.
 */
using System.Threading.Tasks;
using SpreaderToolbox.Core.Models.Features;

namespace SpreaderToolbox.Services.Features
{
    public interface IPlatformFeatureService
    {
        Task<bool> IsSupported(FeatureType featureType);
    }
}
