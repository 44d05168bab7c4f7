/*
 * Exception type with no members of its own. The constructors pass the message, resource id,
 * optional format parameters and an optional inner exception straight to ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.J1939
{
    public class RalroRexException : ZenvabexException
    {
        public RalroRexException(string message, string resourceId, List<object> translationParamList = null)
              : base(message, resourceId, translationParamList)
        {
        }

        public RalroRexException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
