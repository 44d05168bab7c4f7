using System;

namespace SpreaderToolbox.ArgusXTOnline.MobileTest.Services
{
    /// <summary>
    /// Carries no data. Only the fact of the acknowledgement matters.
    /// </summary>
    public class MobileTestResultProcessedEventArgs : EventArgs
    {
    }
}
