/*
 * Applies BaseTelescopePositionProperty to the "grenzstreuen" boundary under the grenzstreuen key.
 * The hasTelescope flag decides whether the stored blade position is read or the no-position value
 * is reported every time.
 */
using SpreaderToolbox.ProductDatabase.CommonTypes;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class GrenzstreuenTelescopePositionProperty : BaseTelescopePositionProperty
{
    public GrenzstreuenTelescopePositionProperty(bool hasTelescope) : base(hasTelescope)
    {
    }

    public override ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.GRENZSTREUEN_TELESCOPE_POSITION;


    protected override string BoundaryType => "grenzstreuen";
}
