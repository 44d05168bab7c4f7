/*
 * Event payload handing a detected TramLine, and with it its sample list, to subscribers.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models
{
    public class TramLineDetectedEventArgs : EventArgs
    {
        public TramLineDetectedEventArgs(TramLine tramLine)
        {
            TramLine = tramLine;
        }

        public TramLine TramLine { get; }
    }
}
