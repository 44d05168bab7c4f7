/*
 * Carries the new current synchronization context, which may be null, to listeners.
 */
using System;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization
{
    public class ContextChangedEventArgs : EventArgs
    {
        public IContext Context { get; set; }
    }
}
