namespace SpreaderToolbox.QR.Enums
{
    /// <summary>
    /// Outcome and progress of a QR scan; Unknown is the starting value.
    /// </summary>
    public enum QrState
    {
        Created,
        Updated,
        Error,
        InProgress,
        Close,
        CloseError,
        Redo,
        Unknown
    }
}
