/*
 * Thrown by LookupService when the unit type text is empty or cannot be parsed.
 */
using System;

namespace Unit_Conversion.Exceptions
{
    public class WrongUnitTypeException : Exception
    {
        public WrongUnitTypeException()
        {
        }

        public WrongUnitTypeException(string message) : base(message)
        {
        }
    }
}
