namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Result of a connection check
    /// </summary>
    public abstract class ConnectionCheckResult
    {
        /// <summary>
        /// Result for a successfull establishement of a Bluetooth connection step
        /// </summary>
        /// <returns></returns>
        public static ConnectionCheckResult Success() => new Successful();
        /// <summary>
        /// Result for a failed establishement of a Bluetooth connection step
        /// </summary>
        /// <param name="userMessage">Message that will be displayed to the user ("The motor is defect")</param>
        /// <param name="resolutionTitle"> Buttontext to resolve the result ("Activate Bluetooth")</param>
        /// <returns></returns>
        public static ConnectionCheckResult Failure(string userMessage, string resolutionTitle = null) => new Failed(userMessage, resolutionTitle);

        // internal constructor => no inheritance outside this assembly, only the sealed Sucessful and Failed classes
        internal ConnectionCheckResult()
        {
        }


        /// <summary>
        /// Successful connection check result
        /// </summary>
        internal sealed class Successful : ConnectionCheckResult
        {
        }

        /// <summary>
        /// Failed connection check result
        /// </summary>
        internal sealed class Failed : ConnectionCheckResult
        {
            /// <summary>
            /// Message that will be displayed to the user ("The motor is defect")
            /// </summary>
            public string UserMessage { get; }
            /// <summary>
            /// Buttontext to resolve the result ("Activate Bluetooth")
            /// </summary>
            public string ResolutionTitle { get; }

            /// <param name="userMessage">The localized message that will be passed to the user on calling <see cref="IStepCollection.ConnectionFailureMessage"/></param>
            /// <param name="resolutionTitle">The localized Text that will typically be displayed on a button for resolution help.</param>
            public Failed(string userMessage, string resolutionTitle)
            {
                // Only the user message is expected in every failure; the resolution title may be
                // null, meaning no resolution button text was given.
                UserMessage = userMessage;
                // Callers tell the outcomes apart by type, Successful or Failed, since the base
                // class carries no status flag and cannot be subclassed outside this assembly.
                ResolutionTitle = resolutionTitle;
            }
        }
    }
}
