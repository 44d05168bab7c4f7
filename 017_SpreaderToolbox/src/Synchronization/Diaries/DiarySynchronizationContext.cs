using System;
using System.Threading;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Diaries
{
    /// <summary>
    /// The context of one diary synchronisation run (not cancelled from outside).
    /// </summary>
    public static class DiarySynchronizationContext
    {
        public const string IDENTIFIER = "diary";

        public static IMutableContext Create() => new MutableContext(DateTimeOffset.UtcNow, CancellationToken.None, IDENTIFIER);
    }
}
