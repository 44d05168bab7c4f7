/*
 * Stored record of a scanned QR key. QrService fills Id with a new ObjectId string and refreshes
 * IsSynced, UpdatedAt and ValidTimeStamp on rescans.
 */
using System;

namespace SpreaderToolbox.QR.Models
{
    public class KeyObject
    {
        public string Id { get; set; }

        public string Key { get; set; }

        public bool? IsSynced { get; set; }

        public DateTime ScannedAt { get; set; }

        public DateTime? ValidTimeStamp { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public string KeyType { get; set; }
    }
}
