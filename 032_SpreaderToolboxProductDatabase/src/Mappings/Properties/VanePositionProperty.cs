/*
 * Packs the short and long vane positions of the normal spreading settings into one 32-bit
 * property, and unpacks them on write. Read rejects positions outside Ranges.VanePos by throwing
 * an InvalidPropertyException that names the failing member.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Validation;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class VanePositionProperty : IMappedProperty
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.VANE_POSITION;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        var normalSpreading = input.SpreadSetting.normalSpreading;
        if (!Ranges.VanePos.IsValid(normalSpreading.vnShort))
        {
            throw InvalidPropertyException.Create<double?>(
                spreadSetting => spreadSetting.normalSpreading.vnShort);
        }

        if (!Ranges.VanePos.IsValid(normalSpreading.vnLong))
        {
            throw InvalidPropertyException.Create<double?>(
                spreadSetting => spreadSetting.normalSpreading.vnLong);
        }

        // The byte casts drop any fraction, so 12.7 is packed as 12.
        var positionShort = (byte)normalSpreading.vnShort!;
        var positionLong = (byte)normalSpreading.vnLong!;

        // The short position goes in bits 0 to 7 and the long position in bits 8 to 15. For
        // example, short 12 and long 34 give 12 | 34 << 8 = 8716.
        uint combinedPosition = (uint)positionShort | ((uint)positionLong << 8);
        builder.Add(CommonTypes.ProductPropertyKeys.VANE_POSITION, combinedPosition, null);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
        var combinedPosition = BitConverter.ToUInt32(productProperty.Value.Span);
        input.SpreadSetting.EnsureNormalSpreading();
        // Shifting right by 8 recovers the long position: 8716 >> 8 = 34.
        input.SpreadSetting.normalSpreading!.vnLong = combinedPosition >> 8;
        // Bits 0 to 7 are masked here, matching how Read packs the short position into bits 0 to
        // 7.
        input.SpreadSetting.normalSpreading!.vnShort = (byte)(combinedPosition & 0xff);
    }
}
