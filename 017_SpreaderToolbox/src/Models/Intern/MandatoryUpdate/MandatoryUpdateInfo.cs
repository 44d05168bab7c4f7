using System;

namespace SpreaderToolbox.Models.Intern.MandatoryUpdate
{
    /// <summary>
    /// What the last version check found for an installed version, kept between starts.
    /// </summary>
    public class MandatoryUpdateInfo
    {
        public string Version { get; set; }

        public DateTimeOffset HasToBeInstalledUntil { get; set; }

        public DateTimeOffset? LastTimeDialogShown { get; set; }

        public bool IsCompatible { get; set; }
    }
}
