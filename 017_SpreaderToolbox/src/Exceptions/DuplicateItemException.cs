using System;

namespace SpreaderToolbox.Exceptions
{
	/// <summary>
	/// This Exception is thrown, if an duplicate item is added when the data structure does not allow duplicates.
	/// </summary>
	public class DuplicateItemException : Exception
	{
		/// <summary>
		/// Thrown when a structure that forbids duplicates is given an existing item, as in
		/// AddItem.
		/// </summary>
		public DuplicateItemException()
		{
		}

		public DuplicateItemException(string message)
			: base(message)
		{
		}
	}
}
