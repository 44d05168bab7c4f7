/*
 * Holds two nullable flags for Argus: whether it is allowed and whether it is active.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class Argus
    {
        public bool? allowed { get; set; }
        public bool? active { get; set; }
    }
}
