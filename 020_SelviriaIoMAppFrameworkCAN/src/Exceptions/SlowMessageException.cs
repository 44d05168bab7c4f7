/*
 * Error-coded exception, code 1010, that carries the J1939 message `SupervisingJ1939` found too
 * slow, so error handlers can inspect it.
 */
using Zenvabex.API.J1939;
using Selviria.IoM.AppFramework.Core.ErrorHandling;

namespace Selviria.IoM.AppFramework.CAN.Exceptions
{
  public sealed class SlowMessageException : ErrorCodedException
  {
    public SlowMessageException(string exceptionMessage, J1939Message slowMessage)
      : base(exceptionMessage, 1010)
    {
      this.SlowMessage = slowMessage;
    }

    public J1939Message SlowMessage { get; set; }
  }
}
