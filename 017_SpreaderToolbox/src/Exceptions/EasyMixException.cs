using System;

namespace SpreaderToolbox.Exceptions
{
	/// <summary>
	/// Error raised on the EasyMix page. Page names where it happened.
	/// </summary>
	public class EasyMixException : Exception
	{
		public EasyMixException() : base()
		{
		}

		/// <summary>
		/// Throws when is something wrong on the EasyMixPage
		/// </summary>
		/// <param name="message">Error Message</param>
		/// <param name="page">Name off Method</param>
		public EasyMixException(string message, string page) : base(message)
		{
			Page = page;
		}

		public EasyMixException(string message, string page, Exception innerException) : base(message, innerException)
		{
			Page = page;
		}

		public string Page { get; set; }
	}
}
