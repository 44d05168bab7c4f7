/*
 * Stores the normal spreading switch-on point as an integer count of tenths, using 15 (stored as
 * 150) when it is absent. Write decodes it back by dividing a 16-bit value by 10.
 */
using System;

using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;



namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class NormstreuenSwitchonpointProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.NORMSTREUEN_SWITCHONPOINT;


    private const double FALLBACK = 15d;


    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        double switchOnPoint = FALLBACK;
        if (normalSpreading?.switchOnPoint != null)
            switchOnPoint = normalSpreading.switchOnPoint.Value;
        // The cast truncates toward zero, so 15.27 is stored as 152 and reads back as 15.2.
        builder.Add(ProductPropertyKey, (int)(switchOnPoint * 10.0), Ranges.SwitchPoints);
    }


    public void Write(Selviria.IoM.ProductDatabase.ObjectModel.IProductProperty productProperty, MappingInput input)
    {
        input.SpreadSetting.EnsureNormalSpreading();
        // Only the first two bytes are decoded, as an Int16, before the division by 10.0, so 150
        // becomes 15.0.
        input.SpreadSetting.normalSpreading.switchOnPoint = BitConverter.ToInt16(productProperty.Value.Span) / 10.0;
    }
}
