/*
 * Maps a machine type to its settings machine type and a display name.
 */
using SpreaderToolbox.Models.UI;

namespace SpreaderToolbox.Models.Intern
{
    public class SpreaderMachineType
    {
        public string machineType { get; set; }
        public string settingsMachineType { get; set; }
        public string name { get; set; }
    }
}
