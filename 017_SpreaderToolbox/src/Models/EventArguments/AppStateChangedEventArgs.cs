/*
 * Event payload carrying the new application state, fixed at construction and read-only
 * afterwards.
 */
using SpreaderToolbox.Enum;
using System;

namespace SpreaderToolbox.Models.EventArguments
{
    public class AppStateChangedEventArgs : EventArgs
    {
        public AppState AppState { get; }

        public AppStateChangedEventArgs(AppState appState)
        {
            AppState = appState;
        }
    }
}
