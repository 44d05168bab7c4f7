namespace SpreaderToolbox.Models.Intern.ArgusXt
{
    /// <summary>
    /// Defines in which degree the distribution is good
    /// </summary>
    public enum DistributionQuality
    {
        /// <summary>
        /// Excelent is 0 and the default; Unknown is last, so an unset value reads as Excelent, not
        /// Unknown.
        /// </summary>
        Excelent,
        Good,
        Poor,
        Bad,
        Unknown
    }

    /// <summary>
    /// Defines where the DistributionQuality value came from (e.g. calculations, user measurement...)
    /// </summary>
    public enum QualitySource
    {
        SpreadTable,
        Probe,
        EasyCheck,
        MobileTestKit
    }
}
