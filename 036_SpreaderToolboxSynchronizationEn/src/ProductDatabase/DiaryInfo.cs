using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
/// <summary>
/// Informations about diaries related to product-ids.
/// </summary>
/// <param name="ProductId">The product-id the diary is related to.</param>
/// <param name="DiaryId">The diary-id</param>
/// <param name="Version">last changed timestamp and available data size</param>
[ExcludeFromCodeCoverage]
public readonly record struct DiaryInfo(byte ProductId, string DiaryId, EntityVersion Version)
{
    /// <summary>
    /// internal product id, that this datastructure is neutral towards products.
    /// </summary>
    public const byte NO_PRODUCTID = 255;

    /// <summary>
    /// Record ToString calls this to fill its braces instead of listing every member.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // Product prints as two lowercase hex digits in any culture, so NO_PRODUCTID shows as
        // "ff".
        builder.Append("diary ").Append(DiaryId)
            .Append(", product ").AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", ProductId)
            .Append(", version ").Append(Version);
        // True tells ToString that text was written.
        return true;
    }
}
