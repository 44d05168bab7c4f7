/*
 * Plain settable record of a machine's type, settings type, number and name, plus an optional unit
 * type.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;

namespace SpreaderToolbox.Models.Intern
{
    public class MachineTypeProfileData
    {
        public string MachineType { get; set; }
        
        public string SettingsMachineType { get; set; }
        
        public string MachineNumber { get; set; }
        
        public string MachineName { get; set; }
        
        public Enum.UnitType? UnitType { get; set; }
    }
}
