/*
 * Thrown by LookupService when a width lookup runs before any table is set.
 */
using System;

namespace Unit_Conversion.Exceptions
{
    public class LookupTableNotInitialized : Exception
    {
        public LookupTableNotInitialized()
        {
        }

        public LookupTableNotInitialized(string message) : base(message)
        {
        }
    }
}
