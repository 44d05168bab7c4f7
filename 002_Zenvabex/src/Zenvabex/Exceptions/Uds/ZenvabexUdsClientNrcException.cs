/*
 * Exception that carries one Nrc byte and combines it with both the plain and the translated
 * message. The byte is fixed at construction. Both texts are rebuilt on every read from the
 * NrcOriginalNrc resource format.
 */
using Zenvabex.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Zenvabex.Exceptions.Uds
{
    public class ZenvabexUdsClientNrcException : ZenvabexException
    {


        public ZenvabexUdsClientNrcException(string message, string resourceId, byte nrc, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
            Nrc = nrc;
        }

        public ZenvabexUdsClientNrcException(string message, string resourceId, Exception innerException, byte nrc, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
            Nrc = nrc;
        }

        public byte Nrc { get; private set; }

        public override string Message
        {
            get
            {
                // Nrc is printed as two upper-case hex digits, so 0x31 shows as "31", and it is
                // combined with the message given to the constructor.
                return string.Format(Resource.NrcOriginalNrc, Nrc.ToString("X2"), base.Message);
            }
        }

        public override string GetSpecialTranslationOfMessage(CultureInfo cultureInfo)
        {
            return string.Format(Resource.ResourceManager.GetString("NrcOriginalNrc", cultureInfo), Nrc.ToString("X2"), base.GetSpecialTranslationOfMessage(cultureInfo));
        }
    }
}
