/*
 * Holds one spreader machine record as plain settable data with no logic. Two separate
 * MachineConfiguration slots keep the stored configuration apart from one being edited, and the
 * disc list links the machine to its Disc entries.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common
{
    public class Spreader
    {
        public int? machineNum              { get; set; }
        public string machineId             { get; set; }
        public string serialNumber          { get; set; }
        public string id                    { get; set; }
        /// <summary>
        /// configuration and editConfiguration are independent references, and nothing here copies
        /// one into the other, so callers set or sync each one themselves.
        /// </summary>
        public MachineConfiguration configuration { get; set; }
        public MachineConfiguration editConfiguration { get; set; }
        public string name                  { get; set; }
        /// <summary>
        /// Neither drop point bound is checked against the other here, and null means that bound is
        /// unset.
        /// </summary>
        public double? dropPointMax         { get; set; }
        public double? dropPointMin         { get; set; }
        public string machineType           { get; set; }
        public string settingsMachineType   { get; set; }
        public List<Disc> discs             { get; set; }
    }
}
