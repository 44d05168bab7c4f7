using RalroRex;
using Selviria.IoM.AppFramework.Core.ErrorHandling;

namespace Selviria.IoM.AppFramework.BLE.ErrorHandling
{
    /// <summary>
    /// A received J1939 message whose delay exceeded the supervisor's warning delay.
    /// </summary>
    public sealed class SlowMessageException : ErrorCodedException
    {
        public SlowMessageException(string exceptionMessage, J1939Message slowMessage) : base(exceptionMessage, 1010)
        {
            SlowMessage = slowMessage;
        }

        public J1939Message SlowMessage { get; }
    }
}
