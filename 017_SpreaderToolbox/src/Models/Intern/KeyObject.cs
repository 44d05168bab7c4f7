/*
 * Describes a scanned key: its id and value, whether it has been synced, when it was scanned,
 * optional validity and update times, and a type string.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.Intern
{
    public class KeyObject
    {
        public string id { get; set; }
        public string key { get; set; }
        public bool isSynced { get; set; }
        public DateTime scannedAt { get; set; }
        /// <summary>
        /// Both nullable timestamps may be absent.
        /// </summary>
        public DateTime? validTimeStamp { get; set; }
        public DateTime? updatedAt { get; set; }
        public string keyType { get; set; }
    }
}
