/*
 * Pairs one MachineType with a list of Disc records; nothing here ties the discs to that type.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiscDependencies;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineDependencies
{
    public class MachineTypeSet
    {
        public MachineType machineType { get; set; }

        public List<Disc> discs { get; set; }
    }
}
