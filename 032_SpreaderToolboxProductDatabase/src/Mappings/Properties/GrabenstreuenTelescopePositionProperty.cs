/*
 * Applies the blade-position mapping of BaseTelescopePositionProperty to the "grenzgrabenstreuen"
 * boundary under the grabenstreuen key. Passing false for hasTelescope makes every read yield the
 * no-position value.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrabenstreuenTelescopePositionProperty : BaseTelescopePositionProperty
{
    public GrabenstreuenTelescopePositionProperty(bool hasTelescope) : base(hasTelescope)
    {
    }

    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRABENSTREUEN_TELESCOPE_POSITION;


    protected override string BoundaryType => "grenzgrabenstreuen";
}
