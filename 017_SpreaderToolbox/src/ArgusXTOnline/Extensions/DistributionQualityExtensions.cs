using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.Extensions;

/// <summary>
/// Extensions for <see cref="DistributionQuality"/>.
/// </summary>
public static class DistributionQualityExtensions
{
    /// <summary>
    /// Checks whether the <paramref name="quality"/> is considered significant.
    /// </summary>
    /// <param name="quality">The quality to check.</param>
    /// <returns><c>true</c> if the quality is considered significant.</returns>
    public static bool IsSufficientQuality(this DistributionQuality quality)
    {
        // Only these two values count as sufficient. This is not the negation of
        // IsInsufficientQuality.
        return quality is DistributionQuality.Good or DistributionQuality.Excelent;
    }
    /// <summary>
    /// Checks whether the <paramref name="quality"/> is insufficient.
    /// </summary>
    /// <param name="quality">The quality to check.</param>
    /// <returns><c>true</c> if the quality is considered insufficient.</returns>
    public static bool IsInsufficientQuality(this DistributionQuality quality)
    {
        // A value that appears in neither list gives false from both methods.
        return quality is DistributionQuality.Bad or DistributionQuality.Poor;
    }
}
