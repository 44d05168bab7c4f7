/*
 * Exception that keeps a page value in the settable Page property alongside the message and an
 * optional inner exception. The parameterless constructor leaves Page null.
 */
using System;

namespace SpreaderToolbox.Exceptions
{
	public class PageNotFoundException : Exception
	{
		public PageNotFoundException() : base()
		{
		}

		public PageNotFoundException(string message, string page) : base(message)
		{
			Page = page;
		}

		public PageNotFoundException(string message, string page, Exception innerException) : base(message, innerException)
		{
			Page = page;
		}

		public string Page { get; set; }
	}
}
