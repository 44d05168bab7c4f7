/*
 * Carries the result of processing an image: the image string, a coverage figure and a validity
 * flag.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.Intern
{
    public class ProcessResult
    {
        public string image { get; set; }
        public double coverage { get; set; }
        public bool valid { get; set; }
    }
}
