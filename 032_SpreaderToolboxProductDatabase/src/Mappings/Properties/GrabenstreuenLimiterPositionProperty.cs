/*
 * Points BaseLimiterPositionProperty at the "grenzgrabenstreuen" boundary under the grabenstreuen
 * limiter-position key, adding no behaviour of its own.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrabenstreuenLimiterPositionProperty : BaseLimiterPositionProperty
{
    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRABENSTREUEN_LIMITER_POSITION;

    protected override string BoundaryType => "grenzgrabenstreuen";
}
