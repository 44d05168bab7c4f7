/*
 * Names the left or right side of the spreader.
 */
namespace SpreaderToolbox.ArgusXTOnline.Common.Data;

public enum SpreaderSide
{
    Left,
    Right
}
