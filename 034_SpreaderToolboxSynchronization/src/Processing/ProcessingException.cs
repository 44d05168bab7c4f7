namespace SpreaderToolbox.Synchronization.Processing;
/// <summary>
/// Error during synchronization processing.
/// </summary>
public sealed class ProcessingException : Exception
{
	/// <summary>
	/// Create a new instance of the <see cref="ProcessingException"/> class.
	/// </summary>
	public ProcessingException()
	{
	}

	/// <summary>
	/// Create a new instance of the <see cref="ProcessingException"/> class.
	/// </summary>
	/// <param name="message">Debug message describing the error.</param>
	public ProcessingException(string? message)
		: base(message)
	{
	}

	/// <summary>
	/// Create a new instance of the <see cref="ProcessingException"/> class.
	/// </summary>
	/// <param name="message">Debug message describing the error.</param>
	/// <param name="innerException">The exception encountered.</param>
	public ProcessingException(string? message, Exception? innerException)
		: base(message, innerException)
	{
	}
}
