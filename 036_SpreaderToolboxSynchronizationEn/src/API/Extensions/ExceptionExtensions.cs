using System.Text;

namespace SpreaderToolbox.API.Extensions;

public static class ExceptionExtensions
{
    /// <summary>
    /// The message of the exception followed by those of its inner exceptions, e.g.
    /// "Failed to send the request ---> timed out".
    /// </summary>
    public static string CompleteMessage(this Exception exception)
    {
        var builder = new StringBuilder(exception.Message);
        for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
        {
            builder.Append(" ---> ").Append(inner.Message);
        }
        return builder.ToString();
    }
}
