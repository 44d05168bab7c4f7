// Stands in for Xamarin.Essentials Email: composing a mail prints what a phone's mail composer would open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class EmailImplementation : Interfaces.IEmail
    {
        public Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[email] to: {string.Join(", ", message.To ?? new List<string>())}; subject: {message.Subject}");
            if (!string.IsNullOrEmpty(message.Body))
                Console.WriteLine(message.Body);
            foreach (var attachment in message.Attachments ?? new List<EmailAttachment>())
                Console.WriteLine($"[email] attachment: {Path.GetFileName(attachment.FullPath)} ({new FileInfo(attachment.FullPath).Length} bytes)");
            return Task.CompletedTask;
        }
    }
}
