// Stands in for Microsoft.AppCenter.Crashes (package not served; plain stand-in of the crash report service):
// keeps the enabled flag; reports are dropped, nothing is sent.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        static readonly ServiceFlag flag = new(typeof(Crashes));

        public static Task<bool> IsEnabledAsync() => flag.IsEnabledAsync();

        public static Task SetEnabledAsync(bool enabled) => flag.SetEnabledAsync(enabled);

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        public string Text { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new() { Text = text, FileName = fileName };
    }
}
