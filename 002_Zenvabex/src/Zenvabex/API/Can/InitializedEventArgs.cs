using System;

namespace Zenvabex.API.Can
{
    /// <summary>
    /// Used for the ICanClient.Initialized event. Use this if you want to use the CanClient disposal.
    /// </summary>
    public class InitializedEventArgs : EventArgs
    {
    }
}
