/*
 * Defines an Exception subtype that carries only a message.
 */
using System;

namespace Zenvabex.Util.IntelHex
{
	public class IntelHexException: Exception
	{
		public IntelHexException(String message)
			: base(message)
		{
		}
	}
}
