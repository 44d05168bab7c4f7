/*
 * Contract exposing the feature list, an asynchronous Initialize step, and a per-page check that
 * may show feature hiding and returns a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using SpreaderToolbox.Core.Models.Features;

namespace SpreaderToolbox.Services.Features
{
    public interface IFeatureService
    {
        IList<Feature> Features { get; }
        
        Task Initialize();
        
        /// <summary>
        /// parameters defaults to null, so callers without navigation parameters may omit it.
        /// </summary>
        Task<bool> ShowFeatureHidingIfRequired(string pageName, INavigationParameters parameters = null);
    }
}
