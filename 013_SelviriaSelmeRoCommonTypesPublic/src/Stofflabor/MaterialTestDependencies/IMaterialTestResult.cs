// ReSharper disable InconsistentNaming

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies
{
    /// <summary>
    /// Its six nullable properties match IAppFilterElement members by name and type, so one class
    /// can implement both.
    /// </summary>
    public interface IMaterialTestResult
    {
        double? weight1L { get; set; }
        double? massAma { get; set; }
        double? kdMittel { get; set; }
        double? awMittel { get; set; }
        double? acWinkel50 { get; set; }
        double? acWeite50 { get; set; }
    }
}
