using System;

namespace SpreaderToolbox.Exceptions
{
	/// <summary>
	/// This Exception is thrown, if a conversion for a given source and destination type is not defined.
	/// </summary>
	public class ConversionNotDefinedException : Exception
	{
		/// <summary>
		/// Thrown when no conversion is defined for the given source and destination types.
		/// </summary>
		public ConversionNotDefinedException()
		{
		}

		public ConversionNotDefinedException(string message)
			: base(message)
		{
		}
	}
}
