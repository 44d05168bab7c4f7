/*
 * Names the three button style levels: primary, secondary and tertiary.
 */
namespace Selviria.IoM.UIFramework.Enums;

public enum ButtonStyle
{
    PRIMARY,
    SECONDARY,
    TERTIARY
}
