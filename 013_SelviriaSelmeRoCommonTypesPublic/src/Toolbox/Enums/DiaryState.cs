namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.Enums
{
    /// <summary>
    /// Persistence mode of a diary; the behavior of each member is set in its summary.
    /// </summary>
    public enum DiaryState
    {
        /// <summary>
        /// Do not store measurements to database but hold them in RAM, will be lost on close of diary. 
        /// </summary>
        Stored,

        /// <summary>
        /// Measurements will be saved directly to database. Same as online status.
        /// </summary>
        Active
    }
}
