/*
 * Raw values read from the spreader: the disc, nominal disc speed and two XT offsets as scalars,
 * plus per-side disc speed, delivery system position, throwing angle and throw distance as
 * SidedValue pairs.
 */
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using SpreaderToolbox.ArgusXTOnline.Common.Data;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Models
{
    public interface IRawSpreaderValues
    {
        Discs spreadingDisc { get; }
        ushort spreadDiscNominalSpeed { get; }
        short argusXTOffsetThrowDir { get; }
        short argusXTOffsetDiscSpeed { get; }

        SidedValue<ushort> SpreaderDiscSpeed { get; }

        SidedValue<sbyte> DeliverySystemPosition { get; }

        SidedValue<float> ThrowingAngle50Corrected { get; }

        SidedValue<float> ThrowDistance50 { get; }
    }
}
