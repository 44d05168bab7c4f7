using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.Easymix
{
    /// <summary>
    /// Mix component of the older EasyMix, carrying its full material test and its share.
    /// </summary>
    public class FullMixComponent
    {
        public double? percentage { get; set; }
        public MaterialTest materialTestObj { get; set; }
    }
}
