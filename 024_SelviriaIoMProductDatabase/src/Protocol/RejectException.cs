using System;

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// The remote answered a request with an acknowledgement code other than OK.
    /// </summary>
    public sealed class RejectException : Exception
    {
        public RejectException(AcknowledgementCode code)
            : base($"The request was rejected with {code}")
        {
            Code = code;
        }

        public AcknowledgementCode Code { get; }

        public static void ThrowIfNotOk(AcknowledgementCode code)
        {
            if (code != AcknowledgementCode.OK)
            {
                throw new RejectException(code);
            }
        }
    }
}
