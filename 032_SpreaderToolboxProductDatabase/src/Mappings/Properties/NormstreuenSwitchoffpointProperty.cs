/*
 * Stores the normal spreading switch-off point as an integer count of tenths, using 0 when it is
 * absent. Write decodes it back by dividing a 16-bit value by 10.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class NormstreuenSwitchoffpointProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.NORMSTREUEN_SWITCHOFFPOINT;


    private const double FALLBACK = 0d;


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        double switchOffPoint = FALLBACK;
        if (normalSpreading?.switchOffPoint != null)
            switchOffPoint = normalSpreading.switchOffPoint.Value;
        // The cast truncates toward zero, so 12.37 is stored as 123 and reads back as 12.3.
        builder.Add(ProductPropertyKey, (int)(switchOffPoint * 10.0), Ranges.SwitchPoints);
    }


    public void Write(IProductProperty productProperty, MappingInput input)
    {
        input.SpreadSetting.EnsureNormalSpreading();
        // Only the first two bytes are decoded, as an Int16, before the division by 10.0, so 123
        // becomes 12.3.
        input.SpreadSetting.normalSpreading.switchOffPoint = BitConverter.ToInt16(productProperty.Value.Span) / 10.0;
    }
}
