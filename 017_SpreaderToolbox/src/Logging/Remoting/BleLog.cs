using System;

namespace SpreaderToolbox.Logging.Remoting
{
    /// <summary>
    /// One log entry sent to the backend (POST toolbox/api/ble-log/bulk-insert).
    /// </summary>
    public class BleLog
    {
        public string Value { get; set; }

        public string SessionId { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Type { get; set; }

        public string AppVersion { get; set; }
    }
}
