using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selmero.Dotnet.CalibrationFactorCalculation.Extensions;
using Selmero.Dotnet.CalibrationFactorCalculation.Services;
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.EasyMix;
using SpreaderToolbox.DependencyServices.Calculation;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.Services.EasyMix;
using SpreadVolumeControl = Selmero.Dotnet.CalibrationFactorCalculation.Models.SpreadVolumeControl;

namespace SpreaderToolbox.Services.Calculation
{
    /// <summary>
    /// Calculates a spread setting from the fertiliser's throwing properties (the EasyMix
    /// calculation; a single fertiliser is a mix of one component at 100 %), and the slider
    /// opening for a rate, working width and speed.
    /// </summary>
    public class SpreadSettingCalculationService : ISpreadSettingCalculationService
    {
        private const double SINGLE_COMPONENT_AMOUNT = 100;

        private readonly IEasyMixService easyMixService;
        private readonly ISliderPositionFactorService sliderPositionFactorService;

        public SpreadSettingCalculationService(IEasyMixService easyMixService, ISliderPositionFactorService sliderPositionFactorService)
        {
            this.easyMixService = easyMixService;
            this.sliderPositionFactorService = sliderPositionFactorService;
        }

        /// <summary>
        /// The working width is in metres; the diary's spread volume becomes the application rate
        /// of the manual slider position.
        /// </summary>
        /// <exception cref="NullReferenceException">The fertiliser has no throwing data to calculate from.</exception>
        public Task<SpreadSetting> GenerateSpreadSetting(AppFilterElement appFilterElement, Diary diary, Disc disc, double? workingWidth)
        {
            var easymixState = appFilterElement.appFilterMixComponents?.Any() == true
                ? new EasymixState(appFilterElement)
                : SingleComponentState(appFilterElement);
            easyMixService.PreCalculateMixData(easymixState);

            var spreadSetting = easyMixService.CreateInitialSpreadSetting(easymixState, disc, workingWidth.GetValueOrDefault(),
                diary?.machineProfile?.spreader?.settingsMachineType, diary?.spreadVolumne ?? 0);
            spreadSetting.workingWidth = workingWidth;
            spreadSetting.alteredAt = DateTime.Now;
            return Task.FromResult(spreadSetting);
        }

        /// <summary>
        /// Width in m, speed in km/h, rate in kg/ha. A rate the spreader cannot reach leaves the
        /// position marked invalid (isMax or below the smallest opening).
        /// </summary>
        public async Task<SpreadSetting> CreateManualSliderPosition(SpreadSetting setting, string machineType, double speed, double workingWidth, double applicationRate, bool isZgbBeltFloorDosage)
        {
            SpreadVolumeControl result = isZgbBeltFloorDosage
                ? new SpreadVolumeControl().GetZgBSlider(workingWidth, speed, applicationRate, setting.weight1L ?? 1)
                : SliderPositionCalculation.GetSliderPosition(await sliderPositionFactorService.GetSliderPositionFactors().ConfigureAwait(false),
                    machineType, workingWidth, speed, applicationRate, setting.calFactor, null);

            setting.manualSliderPosition = new ManualSliderPosition
            {
                workingWidth = workingWidth,
                workingSpeed = speed,
                applicationRate = applicationRate,
                sliderPos = result.SliderPosition is double position ? Math.Round(position, 1) : null,
                gearPosition = result.GearPosition,
                isValid = result.IsValid,
                isMax = result.IsMax
            };
            return setting;
        }

        private static EasymixState SingleComponentState(AppFilterElement appFilterElement)
        {
            var easymixState = new EasymixState(null, appFilterElement.country);
            easymixState.Master.name = appFilterElement.name;
            easymixState.Master.appFilterMixComponents = new List<AppFilterMixComponent>
            {
                appFilterElement.ToAppFilterMixComponent(SINGLE_COMPONENT_AMOUNT)
            };
            return easymixState;
        }
    }
}
