using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.DependencyServices.Calculation
{
    /// <summary>
    /// Service for all kind of spread setting calculations.
    /// </summary>
    public interface ISpreadSettingCalculationService
    {
        /// <summary>
        /// Generates the spread setting from given settings with optional disc setting.
        /// </summary>
        /// <param name="appFilterElement">Application filter setting.</param>
        /// <param name="diary">Diary setting, could also be an aggregation of the values of diary profile.</param>
        /// <param name="disc">The disc configuration.</param>
        /// <param name="workingWidth">The working width.</param>
        /// <returns></returns>
        Task<SpreadSetting> GenerateSpreadSetting(AppFilterElement appFilterElement, Diary diary, Disc disc, double? workingWidth);

        /// <summary>
        /// Creates a manual slider position setting.
        /// </summary>
        /// <param name="setting">The full spread setting seed. Between all seed&apos;s settings the nearest one will be chosen.</param>
        /// <param name="machineType">Type of the machine.</param>
        /// <param name="speed">The speed.</param>
        /// <param name="workingWidth">The working width.</param>
        /// <param name="applicationRate">Application rate.</param>
        /// <param name="isZgbBeltFloorDosage">Is general metering flap open.</param>
        /// <returns></returns>
        Task<SpreadSetting> CreateManualSliderPosition(SpreadSetting setting, string machineType, double speed, double workingWidth, double applicationRate, bool isZgbBeltFloorDosage);
    }
}
