namespace Selviria.IoM.AppFramework.Core.Logging
{
    /// <summary>
    /// Defines commonly used constants for log tags.
    /// </summary>
    public static class LogTag
    {
        /// <summary>
        /// Constant tag strings keep log filtering consistent across components.
        /// </summary>
        public const string AUTH = "Auth";
        public const string CAN2_BLE = "CAN2BLE";
        public const string BLESTATE = "BLE";
        public const string SUPERVISION = "Supervision";
        public const string PRODUCTDB = "ProductDatabase";
    }
}
