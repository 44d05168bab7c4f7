using System;

namespace SpreaderToolbox.Exceptions
{
	/// <summary>
	/// Raised when an MQTT connection fails. State tells which step failed.
	/// </summary>
	public class NoConnectionException : Exception
	{
		public NoConnectionException() : base()
		{
		}

		/// <summary>
		/// Throws an Exception when something goes wrong during an MQTT connection process. The state determines what exactly went wrong.
		/// </summary>
		/// <param name="message">Error Message</param>
		/// <param name="state">ConnectionState</param>
		public NoConnectionException(string message, ConnectionState state) : base(message)
		{
			State = state;
		}

		#pragma warning disable SA1123

		/// <summary>
		/// The page argument is not stored, and State keeps its default value.
		/// </summary>
		public NoConnectionException(string message, string page, Exception innerException) : base(message, innerException)
		{
		}

		#pragma warning restore SA1123

		public ConnectionState State { get; set; }
	}
}
