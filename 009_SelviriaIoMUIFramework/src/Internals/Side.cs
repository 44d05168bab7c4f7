/*
 * Names the four thickness sides; the member names double as attached property names.
 */
namespace Selviria.IoM.UIFramework.Internals;

internal enum Side : byte
{
    Left, Top, Right, Bottom
}
