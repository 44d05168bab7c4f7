namespace SpreaderToolbox.QR.Enums
{
    /// <summary>
    /// Outcome and progress of a QR scan; Unknown is the starting value.
    /// </summary>
    public enum QrState
    {
        Created,
        /// <summary>
        /// The result sheet reads a newly stored data sheet (Created) under this name.
        /// </summary>
        Success = Created,
        Updated,
        Error,
        InProgress,
        Close,
        CloseError,
        Redo,
        Unknown
    }
}
