/*
 * Pairs a machine configuration with a boundary string and a fallback value defaulting to zero.
 */
using Selviria.SelmeRo.CommonTypes;

namespace SpreaderToolbox.ProductDatabase.CommonTypes;

public record MachineSpecificBoundary(BoundaryMachineConfigurations boundaryMachineConfiguration, string Boundary, int FallbackValue = 0);
