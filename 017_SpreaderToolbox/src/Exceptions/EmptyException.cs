/*
 * Plain exception that passes an optional message to the base Exception.
 */
using System;

namespace SpreaderToolbox.Exceptions
{
	public class EmptyException : Exception
	{
		public EmptyException()
		{
		}

		public EmptyException(string message)
			: base(message)
		{
		}
	}
}
