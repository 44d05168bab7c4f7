/*
 * Root exception type. Next to the plain message, it stores a resource id and format parameters,
 * so GetSpecialTranslationOfMessage can rebuild the message for any culture. Both constructors set
 * the same state; only the second keeps an inner exception.
 */
using Zenvabex.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Zenvabex.Exceptions
{
    public class ZenvabexException : Exception
    {
        private string resourceId;
        private List<object> translationParamList;

        public ZenvabexException(string message, string resourceId, List<object> translationParamList = null)
            : base(message)
        {
            this.resourceId = resourceId;
            // Copies the caller's parameters into a new list, so a null list becomes an empty one
            // and later edits to the caller's list have no effect.
            this.translationParamList = new List<object>();

            if (translationParamList != null)
            {
                this.translationParamList.AddRange(translationParamList);
            }
        }


        public ZenvabexException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, innerException)
        {
            this.resourceId = resourceId;
            this.translationParamList = new List<object>();

            if (translationParamList != null)
            {
                this.translationParamList.AddRange(translationParamList);
            }
        }

        public virtual string GetSpecialTranslationOfMessage(CultureInfo cultureInfo)
        {
            // Looks up resourceId for the given culture and fills its placeholders from the stored
            // parameters. A missing resource gives null, and string.Format then throws.
            return string.Format(Resource.ResourceManager.GetString(resourceId, cultureInfo), translationParamList.ToArray());
        }
    }
}
