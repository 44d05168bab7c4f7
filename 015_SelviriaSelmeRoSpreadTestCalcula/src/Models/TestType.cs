/*
 * Explicit values 550, 551 and 552 fix the integer each member casts to.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public.Models
{
    public enum TestType
    {
        both = 550,
        left = 551,
        right = 552,
    }
}
