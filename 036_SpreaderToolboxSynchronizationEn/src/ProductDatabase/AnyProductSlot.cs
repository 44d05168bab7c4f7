/*
 * Wraps a product id byte as a value-equal record struct whose generated ToString shows the id in
 * hex.
 */
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase
{
    [ExcludeFromCodeCoverage]
    public readonly record struct AnyProductSlot(byte ProductId)
    {
        /// <summary>
        /// The record's generated ToString calls this method in place of its default member
        /// listing.
        /// </summary>
        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            // Lowercase two-digit hex, so ProductId 10 prints as "AnyProductSlot { 0a }".
            builder.Append(ProductId.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
            // Returning true makes ToString add a space before the closing brace.
            return true;
        }
    }
}
