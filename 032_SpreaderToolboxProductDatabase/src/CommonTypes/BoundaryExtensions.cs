using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;

namespace SpreaderToolbox.ProductDatabase.CommonTypes;

public static class BoundaryExtensions
{
    /// <summary>
    /// Returns the existing <see cref="TsSystem"/> of the supplied boundary
    /// or attaches a new one when none exists yet.
    /// </summary>
    public static TsSystem EnsureTsSystem(this BoundarySpreadSetting boundarySpreadSetting) =>
        boundarySpreadSetting.tsSystem ??= new TsSystem();

    /// <summary>
    /// Returns the existing <see cref="Hydro"/> of the supplied boundary
    /// or attaches a new one when none exists yet.
    /// </summary>
    public static Hydro EnsureHydro(this BoundarySpreadSetting boundarySpreadSetting) =>
        boundarySpreadSetting.hydro ??= new Hydro();

    /// <summary>
    /// Returns the existing <see cref="Limiter"/> of the supplied boundary
    /// or attaches a new one when none exists yet.
    /// </summary>
    public static Limiter EnsureLimiter(this BoundarySpreadSetting boundarySpreadSetting) =>
        boundarySpreadSetting.limiter ??= new Limiter();
}
