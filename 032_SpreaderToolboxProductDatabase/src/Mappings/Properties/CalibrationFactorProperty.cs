/*
 * Maps the spread setting's calibration factor to a single-precision product property. It defaults
 * to 1 when the factor is absent and is checked against Ranges.CalFactor on read.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class CalibrationFactorProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.CALIBRATION_FACTOR;


    public void Read(MappingInput input, PropertiesBuilder builder)
        => builder.Add(ProductPropertyKey, input.SpreadSetting.calFactor.ValueOrFallback(1f), Ranges.CalFactor);


    /// <summary>
    /// Decodes the first four bytes as a float and always overwrites the factor.
    /// </summary>
    public void Write(IProductProperty productProperty, MappingInput input)
        => input.SpreadSetting.calFactor = BitConverter.ToSingle(productProperty.Value.Span);
}
