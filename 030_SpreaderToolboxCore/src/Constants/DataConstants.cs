namespace SpreaderToolbox.Core.Constants
{
    using System.Collections.Generic;

    /// <summary>
    /// Fixed values of the spreader data.
    /// </summary>
    public static class DataConstants
    {
        public static class TsSystem
        {
            /// <summary>
            /// The telescope blade positions a TS system has (sent to the spreader as 0 to 2; 3
            /// means none).
            /// </summary>
            public static readonly IReadOnlyCollection<int> ValidTelescopePositions = new HashSet<int> { 1, 2, 3 };

            public const string NoTelescopePositionText = "-";
        }
    }
}
