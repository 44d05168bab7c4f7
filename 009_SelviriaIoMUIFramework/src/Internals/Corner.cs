/*
 * Names the four corners that the corner-radius helpers read and replace.
 */
namespace Selviria.IoM.UIFramework.Internals
{
	internal enum Corner : byte
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
