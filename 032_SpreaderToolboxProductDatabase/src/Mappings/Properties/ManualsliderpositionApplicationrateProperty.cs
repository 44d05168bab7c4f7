/*
 * Maps the manual slider application rate, adding it through builder.ForProduct(96) rather than
 * directly on the builder, and validates it against Ranges.SpreadAmount. A missing slider or rate
 * yields 0.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class ManualsliderpositionApplicationrateProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.MANUALSLIDERPOSITION_APPLICATIONRATE;


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        uint? dosierung = (uint?)input.SpreadSetting.manualSliderPosition?.applicationRate;
        builder.ForProduct(96).Add(ProductPropertyKey, dosierung.ValueOrFallback(0u), Ranges.SpreadAmount);
    }


    public void Write(IProductProperty productProperty, MappingInput input)
    {
        // The slider object is created when absent, and the first four bytes are stored as a
        // signed Int32.
        input.SpreadSetting.manualSliderPosition ??= new();
        input.SpreadSetting.manualSliderPosition.applicationRate = BitConverter.ToInt32(productProperty.Value.Span);
    }
}
