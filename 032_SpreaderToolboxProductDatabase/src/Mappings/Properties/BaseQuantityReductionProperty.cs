/*
 * Maps a quantity-reduction value between one boundary spread setting and a product property. The
 * machine configuration in the injected MachineSpecificBoundary decides which sub-object carries
 * the value: the TS system, the hydro block or the limiter. Read resolves the value through
 * GetValue and falls back to the boundary's FallbackValue. Write decodes the stored bytes and
 * passes them to SetValue. Subclasses only supply the key.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal abstract class BaseQuantityReductionProperty : IMappedProperty
{
    /// <summary>
    /// Readonly and used by both GetValue and SetValue, so reads and writes for one instance use
    /// the same boundary name and configuration switch.
    /// </summary>
    private readonly MachineSpecificBoundary machineSpecificBoundary;


    protected BaseQuantityReductionProperty(MachineSpecificBoundary machineSpecificBoundary)
        => this.machineSpecificBoundary = machineSpecificBoundary;


    public abstract ProductPropertyKey ProductPropertyKey { get; }


    /// <summary>
    /// Returns null when the boundary, the chosen sub-object or its value is missing, or when the
    /// configuration matches none of the three cases. The value is cast to int, so 12.9 becomes 12.
    /// </summary>
    private int? GetValue(MappingInput input)
    {
        var boundarySpreadSetting = input.ForBoundary(machineSpecificBoundary.Boundary);

        return machineSpecificBoundary.boundaryMachineConfiguration switch
        {
            BoundaryMachineConfigurations.ZATS => (int?)boundarySpreadSetting?.tsSystem?.quantityReduction,
            BoundaryMachineConfigurations.ZAV_HYDRO => (int?)boundarySpreadSetting?.hydro?.quantityReduction,
            BoundaryMachineConfigurations.ZAV_LIMITER => (int?)boundarySpreadSetting?.limiter?.quantityReduction,
            _ => null,
        };
    }


    private void SetValue(MappingInput input, double value)
    {
        // Unlike GetValue, this creates the boundary if it is absent. With a configuration outside
        // the three cases, the boundary is still ensured but no value is stored.
        var boundarySpreadSetting = input.EnsureBoundary(machineSpecificBoundary.Boundary);

        switch (machineSpecificBoundary.boundaryMachineConfiguration)
        {
            case BoundaryMachineConfigurations.ZATS:
                boundarySpreadSetting.EnsureTsSystem().quantityReduction = value;
                break;

            case BoundaryMachineConfigurations.ZAV_HYDRO:
                boundarySpreadSetting.EnsureHydro().quantityReduction = value;
                break;

            case BoundaryMachineConfigurations.ZAV_LIMITER:
                boundarySpreadSetting.EnsureLimiter().quantityReduction = value;
                break;
        }
    }


    public void Read(MappingInput input, PropertiesBuilder builder)
        => builder.Add(ProductPropertyKey, GetValue(input).ValueOrFallback(machineSpecificBoundary.FallbackValue), Ranges.QuantityRed);


    /// <summary>
    /// The first four bytes are read as an Int32 and widened to double, so a stored 15 becomes
    /// 15.0.
    /// </summary>
    public void Write(IProductProperty productProperty, MappingInput input)
        => SetValue(input, BitConverter.ToInt32(productProperty.Value.Span));
}
