/*
 * Maps the telescope blade position of one boundary to a product property, shifting between the
 * one-based tsBladePosition in the spread setting and a zero-based stored value. The constant 3 is
 * used in both directions when there is no position. Subclasses supply the key and the boundary
 * name.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal abstract class BaseTelescopePositionProperty : IMappedProperty
{
    private const int NO_TELESCOPE_POSITION_VALUE = 3;

    private readonly bool hasTelescope;


    protected BaseTelescopePositionProperty(bool hasTelescope) => this.hasTelescope = hasTelescope;


    public abstract ProductPropertyKey ProductPropertyKey { get; }


    protected abstract string BoundaryType { get; }


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        if (hasTelescope)
        {
            var tsBladePosition = input.ForBoundary(BoundaryType)?.tsSystem?.tsBladePosition;
            // A missing boundary, TS system or position leaves the subtraction null, so 3 is
            // stored; a position of 2 is stored as 1.
            builder.Add(ProductPropertyKey, (tsBladePosition - 1).ValueOrFallback(NO_TELESCOPE_POSITION_VALUE));
            return;
        }
        builder.Add(ProductPropertyKey, NO_TELESCOPE_POSITION_VALUE);
    }


    public void Write(IProductProperty productProperty, MappingInput input)
    {
        var boundarySpreadSetting = input.EnsureBoundary(BoundaryType);
        boundarySpreadSetting.EnsureTsSystem();
        // A value of 3 clears the position; any other value n is written back as n + 1, so 1
        // becomes 2.
        if (BitConverter.ToInt32(productProperty.Value.Span) == NO_TELESCOPE_POSITION_VALUE)
        {
            boundarySpreadSetting.tsSystem.tsBladePosition = null;
        }
        else
        {
            boundarySpreadSetting.tsSystem.tsBladePosition = BitConverter.ToInt32(productProperty.Value.Span) + 1;
        }
    }
}
