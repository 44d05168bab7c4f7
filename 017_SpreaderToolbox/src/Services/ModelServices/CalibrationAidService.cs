/*
 * Holds the state of a multi-step calibration aid in memory and turns it into a test timer,
 * expected and minimum weights, a new calibration factor and a new slider opening. Callers fill
 * the state step by step through the Save and Set methods and reset it with the matching Clear
 * methods. Every calculation reads the stored diary, so SaveDiary must come first. Each
 * calculation converts an imperial profile's rate, width and speed to kg/ha, metres and km/h and
 * takes the stored calibration factor or a reverse lookup from slider position factors. It then
 * branches on the slide-opening flag: the slider path works from a flow rate, and the other path
 * uses per-machine-type helper formulas for ZAX, ZAM and ZAV. The test timer is computed by
 * GetMainTimerTime and cached in a field that the volume, expected-weight and new-factor
 * calculations read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

using Selmero.Dotnet.CalibrationFactorCalculation.Models;
using Selmero.Dotnet.CalibrationFactorCalculation.Services;

using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Extensions;

using Unit_Conversion.DependencyServices.ServiceInterfaces;

using MathHelper = SpreaderToolbox.Helper.MathHelper;

namespace SpreaderToolbox.Services.ModelServices
{
    /// <summary>
    /// Nullable fields hold null until their step stores a value, and the step-wise Clear methods
    /// put them back to null.
    /// </summary>
    public class CalibrationAidService : ICalibrationAidService
    {
        /// <summary>
        /// Serves as both the fallback timer and the lower bound for any computed timer: 30000 ms
        /// is 30 s.
        /// </summary>
        private const int DEFAULT_TIMER_IN_MILLISECONDS = 30000;
        private const int SECONDS_MILLISECONDS_CONVERSION_RATE = 1000;
        private readonly ISliderPositionFactorService sliderPositionFactorService;
        private readonly IUnitConverterService unitConverterService;
        private Diary diary;
        private double? applicationRate;
        private double? speed;
        private double? slideOpening;
        private double? calibrationFactor;
        private bool? isSlideOpening;
        private string terminalType;
        private bool? noTerminalSelected;
        private double? bucketVolume;
        /// <summary>
        /// Cached test timer in milliseconds; null means the next GetMainTimerTime call computes
        /// it. SaveBucketVolume and ClearRestStepValues reset it to null.
        /// </summary>
        private int? mainTimerMiliseconds;
        private bool isOptimizingAgain;
        /// <summary>
        /// Starts true and is set back to true by ClearFourthStepValues, so by default the terminal
        /// type is stored in the machine profile.
        /// </summary>
        private bool shouldSaveTerminalTypeInProfile = true;

        public CalibrationAidService(ISliderPositionFactorService sliderPositionFactorService, IUnitConverterService unitConverterService)
        {
            this.sliderPositionFactorService = sliderPositionFactorService;
            this.unitConverterService = unitConverterService;
        }

        public void SaveDiary(Diary diary)
        {
            this.diary = diary;
        }

        /// <summary>
        /// Throws instead of returning null, so every calculation below fails with
        /// NullReferenceException until SaveDiary has stored a non-null diary.
        /// </summary>
        public Diary GetDiary()
        {
            if (diary == null)
            {
                throw new NullReferenceException("null value as diary can't be returned");
            }

            return diary;
        }

        /// <summary>
        /// Overwrites all four values together. Slide opening and calibration factor become null
        /// when omitted, so later calculations fall back to the reverse lookup for the factor.
        /// </summary>
        public void SaveFurtherInformation(double? applicationRate, double? speed, double? slideOpening = null,
            double? calibrationFactor = null)
        {
            this.applicationRate = applicationRate;
            this.speed = speed;
            this.slideOpening = slideOpening;
            this.calibrationFactor = calibrationFactor;
        }

        public double? GetApplicationRate()
        {
            return applicationRate;
        }

        public double? GetSpeed()
        {
            return speed;
        }

        public double? GetSlideOpening()
        {
            return slideOpening;
        }

        public double? GetCalibrationFactor()
        {
            return calibrationFactor;
        }

        public void SetCalibrationFactor(double? calibrationFactor)
        {
            this.calibrationFactor = calibrationFactor;
        }

        public void SaveOpeningVersion(bool isSlideOpening)
        {
            this.isSlideOpening = isSlideOpening;
        }

        public bool? GetIsSlideOpeningVersion()
        {
            return isSlideOpening;
        }

        public string GetTerminalType()
        {
            return terminalType;
        }

        public void SetTerminalType(string terminalType)
        {
            this.terminalType = terminalType;
        }

        public bool? GetNoTerminal()
        {
            return noTerminalSelected;
        }

        public void SetNoTerminal(bool? noTerminal)
        {
            noTerminalSelected = noTerminal;
        }

        public void SetSaveTerminalTypeInMachineProfile(bool save)
        {
            shouldSaveTerminalTypeInProfile = save;
        }

        public bool GetSaveTerminalTypeInMachineProfile()
        {
            return shouldSaveTerminalTypeInProfile;
        }

        /// <summary>
        /// Clearing the cached timer makes the next GetMainTimerTime call recompute it from the new
        /// volume.
        /// </summary>
        public void SaveBucketVolume(double bucketVolume)
        {
            this.bucketVolume = bucketVolume;
            mainTimerMiliseconds = null;
        }

        public void ClearFirstStepValues()
        {
            diary = null;
        }

        public void ClearSecondStepValues()
        {
            applicationRate = null;
            speed = null;
            slideOpening = null;
            calibrationFactor = null;
        }

        public void ClearThirdStepValues()
        {
            isSlideOpening = null;
        }

        public void ClearFourthStepValues()
        {
            terminalType = null;
            noTerminalSelected = null;
            // Restores the initial value true rather than null, since this field is a plain bool.
            shouldSaveTerminalTypeInProfile = true;
        }

        public void ClearFifthStepValues()
        {
            bucketVolume = null;
        }

        public void ClearRestStepValues()
        {
            mainTimerMiliseconds = null;
            isOptimizingAgain = false;
        }

        /// <summary>
        /// Runs every step clear in order; afterwards each field holds the same value as in a new
        /// instance.
        /// </summary>
        public void ClearAllValues()
        {
            ClearFirstStepValues();
            ClearSecondStepValues();
            ClearThirdStepValues();
            ClearFourthStepValues();
            ClearFifthStepValues();
            ClearRestStepValues();
        }

        /// <summary>
        /// Returns the timer in milliseconds and whether a default was used. The value is computed
        /// only while the cache is null; later calls return the cached value with the flag false.
        /// </summary>
        public (int, bool) GetMainTimerTime()
        {
            var useDefault = false;
            if (mainTimerMiliseconds == null)
            {
                var isMetric = GetDiary().machineProfile.IsProfileMetric();
                var spreadVolume = GetDiary().spreadVolumne ?? 0;
                var workingWidth = GetDiary().initialSpreadSetting.workingWidth;
                var workingSpeed = speed ?? 0;
                // An imperial profile is converted to kg/ha, metres and km/h so the helpers
                // receive metric inputs. On the metric path workingWidth stays nullable and is
                // defaulted to 0 at each use.
                if (!isMetric)
                {
                    spreadVolume = unitConverterService.ConvertPoundsPerAcreToKilogramsPerHectare(GetDiary().spreadVolumne ?? 0);
                    workingWidth = unitConverterService.ConvertFeetToMeters(GetDiary().initialSpreadSetting.workingWidth ?? 0);
                    workingSpeed = unitConverterService.ConvertMilesPerHourToKilometersPerHour(speed ?? 0);
                }

                var bucketVolume = this.bucketVolume ?? 0;
                // A stored calibration factor wins. Otherwise the factor is derived in reverse
                // from width, speed, rate and the diary's manual slider position. The lookup uses
                // the slider position factors whose machine type equals the spreader's, and
                // .Result blocks until they arrive.
                var calibrationFactor = this.calibrationFactor ??
                                        CalibrationAidHelper.CalculateCalibrationFactorReverseLookUp(
                                            workingWidth ?? 0,
                                            workingSpeed,
                                            spreadVolume,
                                            GetDiary().initialSpreadSetting.manualSliderPosition.sliderPos ?? 0,
                                            GetDiary().machineProfile.spreader.machineType,
                                            sliderPositionFactorService.GetSliderPositionFactors(x =>
                                                x.machineType.Equals(GetDiary().machineProfile.spreader.machineType)).Result);

                // A null variant flag counts as the slider-opening variant.
                var isSliderOpening = GetIsSlideOpeningVersion() ?? true;
                if (isSliderOpening)
                {
                    var flowRate = MathHelper.FlowRateCalculator(spreadVolume, workingWidth ?? 0, workingSpeed, calibrationFactor);
                    var density = this.diary.materialFavorite.appFilterElement.weight1L ?? 1;
                    var calculationResult = CalibrationAidHelper.CalculateTimer(bucketVolume, flowRate, density);
                    // A null helper result becomes the 30-second default: the integer division
                    // 30000 / 1000 gives 30, and IsDefault is set so callers can report the
                    // fallback.
                    if (calculationResult is null)
                    {
                        calculationResult = new CalculationResult { Value = DEFAULT_TIMER_IN_MILLISECONDS / 1000, IsDefault = true };
                    }

                    useDefault = calculationResult.IsDefault;
                    // The int cast applies before the multiplication, so fractional seconds are
                    // dropped: 45.7 s becomes 45 and then 45000 ms.
                    this.mainTimerMiliseconds =
                        (int)calculationResult.Value * SECONDS_MILLISECONDS_CONVERSION_RATE;
                }
                else
                {
                    var litersPerSecond = (bucketVolume) / 100 * 60;
                    var kilogramPerSecond = (this.diary.materialFavorite.appFilterElement.weight1L ?? 1) * litersPerSecond;
                    // The machine type is upper-cased, so matching ignores case. Any type other
                    // than ZAX, ZAM or ZAV leaves the timer null, and the floor below then sets it
                    // to 30000 ms.
                    switch (this.diary.machineProfile.spreader.machineType.ToUpper())
                    {
                        case "ZAX":
                            mainTimerMiliseconds = (int)CalibrationAidHelper.CalcTimeByCalibrationFactorZaxSideOpening.Invoke(
                                kilogramPerSecond,
                                calibrationFactor) * SECONDS_MILLISECONDS_CONVERSION_RATE;
                            break;
                        case "ZAM":
                            mainTimerMiliseconds = (int)CalibrationAidHelper.CalcTimeByCalibrationFactorZamSideOpening.Invoke(
                                kilogramPerSecond,
                                calibrationFactor) * SECONDS_MILLISECONDS_CONVERSION_RATE;
                            break;
                        case "ZAV":
                            mainTimerMiliseconds = (int)CalibrationAidHelper.CalcTimeByCalibrationFactorZavSideOpening.Invoke(
                                kilogramPerSecond,
                                calibrationFactor) * SECONDS_MILLISECONDS_CONVERSION_RATE;
                            break;
                    }
                }
            }

            // Any timer below 30 s, computed or cached, is raised to 30000 ms; for example 12000
            // becomes 30000. useDefault is not touched here, so it can stay false when this floor
            // applies.
            if (mainTimerMiliseconds == null || mainTimerMiliseconds < DEFAULT_TIMER_IN_MILLISECONDS)
            {
                mainTimerMiliseconds = DEFAULT_TIMER_IN_MILLISECONDS;
            }

            return (mainTimerMiliseconds.Value, useDefault);
        }

        /// <summary>
        /// Estimates the volume in litres collected during the cached timer. It reads
        /// mainTimerMiliseconds.Value, which throws InvalidOperationException while the cache is
        /// null, so GetMainTimerTime must run before this.
        /// </summary>
        public double CalcVolumeByTimer()
        {
            var value = 0.0;
            var isMetric = GetDiary().machineProfile.IsProfileMetric();
            var spreadVolume = GetDiary().spreadVolumne ?? 0;
            var workingWidth = GetDiary().initialSpreadSetting.workingWidth;
            var workingSpeed = speed ?? 0;
            if (!isMetric)
            {
                spreadVolume = unitConverterService.ConvertPoundsPerAcreToKilogramsPerHectare(GetDiary().spreadVolumne ?? 0);
                workingWidth = unitConverterService.ConvertFeetToMeters(GetDiary().initialSpreadSetting.workingWidth ?? 0);
                workingSpeed = unitConverterService.ConvertMilesPerHourToKilometersPerHour(speed ?? 0);
            }

            var density = this.diary.materialFavorite.appFilterElement.weight1L ?? 1;
            var calibrationFactor = this.calibrationFactor ??
                                        CalibrationAidHelper.CalculateCalibrationFactorReverseLookUp(
                                            workingWidth ?? 0,
                                            workingSpeed,
                                            spreadVolume,
                                            GetDiary().initialSpreadSetting.manualSliderPosition.sliderPos ?? 0,
                                            GetDiary().machineProfile.spreader.machineType,
                                            sliderPositionFactorService.GetSliderPositionFactors(x =>
                                                x.machineType.Equals(GetDiary().machineProfile.spreader.machineType)).Result);
            var isSliderOpening = GetIsSlideOpeningVersion() ?? true;
            if (isSliderOpening)
            {
                var flowRate = MathHelper.FlowRateCalculator(spreadVolume, workingWidth ?? 0, workingSpeed, calibrationFactor);
                // Dividing by 1000d, a double, keeps fractional seconds: 30500 ms gives 30.5 s.
                value = CalibrationAidHelper.GetVolumeByTimer(mainTimerMiliseconds.Value / 1000d, flowRate, density);
            }
            else
            {
                var amountOfKilogramsPerSecond = 0.0;

                // The kilograms for the timer period come from the machine type's formula. An
                // unmatched type leaves 0, which converts to 0 litres.
                switch (this.diary.machineProfile.spreader.machineType.ToUpper())
                {
                    case "ZAX":
                        amountOfKilogramsPerSecond = CalibrationAidHelper.CalcKgByCalibrationFactorZaxSideOpening.Invoke(
                            calibrationFactor,
                            mainTimerMiliseconds.Value / 1000d);
                        break;
                    case "ZAM":
                        amountOfKilogramsPerSecond = (int)CalibrationAidHelper.CalcKgByCalibrationFactorZamSideOpening.Invoke(
                            calibrationFactor,
                            mainTimerMiliseconds.Value / 1000d);
                        break;
                    case "ZAV":
                        amountOfKilogramsPerSecond = (int)CalibrationAidHelper.CalcKgByCalibrationFactorZavSideOpening.Invoke(
                            calibrationFactor,
                            mainTimerMiliseconds.Value / 1000d);
                        break;
                }

                // Kilograms become litres using the material density from weight1L, which defaults
                // to 1 when absent.
                value = CalibrationAidHelper.ConvertKgInLiter.Invoke(
                    amountOfKilogramsPerSecond,
                    density);
            }

            return value;
        }

        /// <summary>
        /// Returns the minimum test weight and whether the helper used a default. The time
        /// argument, in seconds, is used only on the non-slider path.
        /// </summary>
        public (double, bool) GetLeastWeight(double time = 30)
        {
            var useDefault = false;
            var isMetric = GetDiary().machineProfile.IsProfileMetric();
            var spreadVolume = GetDiary().spreadVolumne ?? 0;
            var workingWidth = GetDiary().initialSpreadSetting.workingWidth;
            var workingSpeed = speed ?? 0;
            if (!isMetric)
            {
                spreadVolume = unitConverterService.ConvertPoundsPerAcreToKilogramsPerHectare(GetDiary().spreadVolumne ?? 0);
                workingWidth = unitConverterService.ConvertFeetToMeters(GetDiary().initialSpreadSetting.workingWidth ?? 0);
                workingSpeed = unitConverterService.ConvertMilesPerHourToKilometersPerHour(speed ?? 0);
            }

            var calibrationFactor = this.calibrationFactor ??
                                    CalibrationAidHelper.CalculateCalibrationFactorReverseLookUp(
                                        workingWidth ?? 0,
                                        workingSpeed,
                                        spreadVolume,
                                        GetDiary().initialSpreadSetting.manualSliderPosition.sliderPos ?? 0,
                                        GetDiary().machineProfile.spreader.machineType,
                                        sliderPositionFactorService.GetSliderPositionFactors(x =>
                                            x.machineType.Equals(GetDiary().machineProfile.spreader.machineType)).Result);
            var flowRate = MathHelper.FlowRateCalculator(spreadVolume, workingWidth ?? 0, workingSpeed, calibrationFactor);
            // Unlike the other calculations, a null variant flag does not count as slider opening
            // here. Only true takes the first branch, and null falls through to the machine-type
            // formulas.
            var isSliderOpening = GetIsSlideOpeningVersion();
            if (isSliderOpening == true)
            {
                var density = this.diary.materialFavorite.appFilterElement.weight1L ?? 1;
                // The minimum weight also depends on the spread volume in metric units.
                // IsDefault reports whether the helper fell back to a default value.
                var leastWeight = CalibrationAidHelper.CalculateLeastAmountInKg(flowRate, density, spreadVolume);
                useDefault = leastWeight.IsDefault;
                // A null helper value is returned as 0.
                return (leastWeight.Value.GetValueOrDefault(), useDefault);
            }
            else
            {
                // An unmatched machine type returns 0 with useDefault false.
                var amountOfKilogramsPerSecond = 0.0; switch (this.diary.machineProfile.spreader.machineType.ToUpper())
                {
                    case "ZAX":
                        amountOfKilogramsPerSecond = CalibrationAidHelper.CalcKgByCalibrationFactorZaxSideOpening.Invoke(
                            time,
                            calibrationFactor);
                        break;
                    case "ZAM":
                        amountOfKilogramsPerSecond = CalibrationAidHelper.CalcKgByCalibrationFactorZamSideOpening.Invoke(
                            time,
                            calibrationFactor);
                        break;
                    case "ZAV":
                        amountOfKilogramsPerSecond = CalibrationAidHelper.CalcKgByCalibrationFactorZavSideOpening.Invoke(
                            time,
                            calibrationFactor);
                        break;
                }
                return (amountOfKilogramsPerSecond, useDefault);
            }
        }

        /// <summary>
        /// Derives a new calibration factor from the weight collected during the test timer and
        /// stores it in the calibrationFactor field. It calls GetMainTimerTime first, which
        /// computes and caches the timer if needed, before either branch reads it.
        /// </summary>
        public async Task CalculateNewCalibrationFactor(double weight)
        {
            var isMetric = GetDiary().machineProfile.IsProfileMetric();
            var spreadVolume = GetDiary().spreadVolumne.GetValueOrDefault();
            var workingWidth = GetDiary().initialSpreadSetting.workingWidth;
            var workingSpeed = speed.GetValueOrDefault();
            if (!isMetric)
            {
                spreadVolume = unitConverterService.ConvertPoundsPerAcreToKilogramsPerHectare(GetDiary().spreadVolumne.GetValueOrDefault());
                workingWidth = unitConverterService.ConvertFeetToMeters(GetDiary().initialSpreadSetting.workingWidth ?? 0);
                workingSpeed = unitConverterService.ConvertMilesPerHourToKilometersPerHour(speed ?? 0);
                // The measured weight is converted from pounds as well, so every helper receives
                // kilograms.
                weight = unitConverterService.ConvertPoundsToKilogram(weight);
            }

            // TimeSpan turns the timer from milliseconds into seconds, so 30000 ms gives 30.0.
            // That value is passed with the weight to ConvertToKgPerMin.
            var kgPerMin = CalibrationAidHelper.ConvertToKgPerMin(weight, TimeSpan.FromMilliseconds(GetMainTimerTime().Item1).TotalSeconds);

            double newSpreadSetting = 1;
            var isSliderOpening = GetIsSlideOpeningVersion() ?? true;
            if (isSliderOpening)
            {
                // The current factor, or the reverse lookup when none is stored, serves as the old
                // setting. Here the factor lookup is awaited rather than blocked on with .Result.
                var sliderValue = calibrationFactor ??
                                  CalibrationAidHelper.CalculateCalibrationFactorReverseLookUp(
                                      workingWidth ?? 0,
                                      workingSpeed,
                                      spreadVolume,
                                      GetDiary().initialSpreadSetting.manualSliderPosition.sliderPos ?? 0,
                                      GetDiary().machineProfile.spreader.machineType,
                                      await sliderPositionFactorService.GetSliderPositionFactors(x =>
                                          x.machineType.Equals(GetDiary().machineProfile.spreader.machineType)));
                newSpreadSetting = sliderValue;
                var amountOfKilogramsPerSeconds = MathHelper.FlowRateCalculator(spreadVolume, workingWidth ?? 0, workingSpeed, newSpreadSetting);
                // The old setting, the value from ConvertToKgPerMin and the flow rate expected for
                // the old setting produce the new factor, which replaces the stored one.
                calibrationFactor = CalibrationAidHelper.CalculateNewCalibrationFactor(newSpreadSetting, kgPerMin,
                    amountOfKilogramsPerSeconds);
            }
            else
            {
                // Side-opening formulas take the kilograms and the timer seconds directly, and an
                // unmatched machine type leaves the stored factor unchanged. The ! only silences
                // the nullable warning; GetMainTimerTime above has already filled the cache.
                switch (this.diary.machineProfile.spreader.machineType.ToUpper())
                {
                    case "ZAX":
                        this.calibrationFactor = CalibrationAidHelper.CalcCalibrationFactorForZaxSideOpening.Invoke(
                            weight,
                            TimeSpan.FromMilliseconds(mainTimerMiliseconds!.Value).TotalSeconds);
                        break;
                    case "ZAM":
                        this.calibrationFactor = CalibrationAidHelper.CalcCalibrationFactorForZamSideOpening.Invoke(
                            weight,
                            TimeSpan.FromMilliseconds(mainTimerMiliseconds!.Value).TotalSeconds);
                        break;
                    case "ZAV":
                        this.calibrationFactor = CalibrationAidHelper.CalcCalibrationFactorForZavSideOpening.Invoke(
                            weight,
                            TimeSpan.FromMilliseconds(mainTimerMiliseconds!.Value).TotalSeconds);
                        break;
                }
            }
        }

        /// <summary>
        /// Predicts the weight that should be collected during the cached timer, in kilograms, or
        /// in pounds for an imperial unit type.
        /// </summary>
        public double? GetExpectedWeight()
        {
            var isMetric = GetDiary().machineProfile.IsProfileMetric();
            var spreadVolume = GetDiary().spreadVolumne.GetValueOrDefault();
            var workingWidth = GetDiary().initialSpreadSetting.workingWidth;
            var workingSpeed = speed.GetValueOrDefault();
            if (!isMetric)
            {
                spreadVolume = unitConverterService.ConvertPoundsPerAcreToKilogramsPerHectare(GetDiary().spreadVolumne.GetValueOrDefault());
                workingWidth = unitConverterService.ConvertFeetToMeters(GetDiary().initialSpreadSetting.workingWidth ?? 0);
                workingSpeed = unitConverterService.ConvertMilesPerHourToKilometersPerHour(speed ?? 0);
            }

            double finalWeight = 0;
            var isSliderOpening = GetIsSlideOpeningVersion() ?? true;

            if (isSliderOpening)
            {
                var sliderValue = calibrationFactor ??
                                  CalibrationAidHelper.CalculateCalibrationFactorReverseLookUp(
                                      workingWidth ?? 0,
                                      workingSpeed,
                                      spreadVolume,
                                      GetDiary().initialSpreadSetting.manualSliderPosition.sliderPos ?? 0,
                                      GetDiary().machineProfile.spreader.machineType,
                                      sliderPositionFactorService.GetSliderPositionFactors(x =>
                                          x.machineType.Equals(GetDiary().machineProfile.spreader.machineType)).Result);

                var newSpreadSetting = sliderValue;
                // The flow rate is divided by 60 to give a per-second value, which is then
                // multiplied by the timer seconds.
                var kilogramPerSecond = MathHelper.FlowRateCalculator(spreadVolume, workingWidth ?? 0, workingSpeed, newSpreadSetting) / 60;

                // Integer division on the nullable int drops fractional seconds, so 30500 ms gives
                // 30. A null timer makes the product null, which then becomes 0.
                var time = mainTimerMiliseconds / SECONDS_MILLISECONDS_CONVERSION_RATE;
                var expectedWeight = time * kilogramPerSecond;
                finalWeight = expectedWeight ?? 0;
            }
            else
            {

                // Without a stored calibration factor these formulas use 1, and an unmatched
                // machine type keeps the weight at 0. mainTimerMiliseconds.Value throws if the
                // timer has not been computed.
                switch (this.diary.machineProfile.spreader.machineType.ToUpper())
                {
                    case "ZAX":
                        finalWeight = CalibrationAidHelper.CalcKgByCalibrationFactorZaxSideOpening.Invoke(
                            TimeSpan.FromMilliseconds(mainTimerMiliseconds.Value).TotalSeconds,
                            calibrationFactor ?? 1);
                        break;
                    case "ZAM":
                        finalWeight = CalibrationAidHelper.CalcKgByCalibrationFactorZamSideOpening.Invoke(
                            TimeSpan.FromMilliseconds(mainTimerMiliseconds.Value).TotalSeconds,
                            calibrationFactor ?? 1);
                        break;
                    case "ZAV":
                        finalWeight = CalibrationAidHelper.CalcKgByCalibrationFactorZavSideOpening.Invoke(
                            TimeSpan.FromMilliseconds(mainTimerMiliseconds.Value).TotalSeconds,
                            calibrationFactor ?? 1);
                        break;
                }
            }
            // The result is converted to pounds when unitType equals "imperial" in any letter
            // case; this check reads unitType directly rather than calling IsProfileMetric.
            if (GetDiary().machineProfile.unitType.ToLower().Equals("imperial"))
            {
                finalWeight = unitConverterService.ConvertKilogramToPounds(finalWeight);
            }

            return finalWeight;
        }

        /// <summary>
        /// Recomputes the calibration factor from the weight, then derives from it the slider
        /// opening and stores the result in slideOpening. The weight goes to
        /// CalculateNewCalibrationFactor unconverted, because that method converts pounds itself.
        /// </summary>
        public async Task CalculateNewSliderOpening(double weight)
        {
            await CalculateNewCalibrationFactor(weight);
            var isMetric = GetDiary().machineProfile.IsProfileMetric();
            var spreadVolume = GetDiary().spreadVolumne.GetValueOrDefault();
            var workingWidth = GetDiary().initialSpreadSetting.workingWidth;
            var workingSpeed = speed.GetValueOrDefault();
            if (!isMetric)
            {
                spreadVolume = unitConverterService.ConvertPoundsPerAcreToKilogramsPerHectare(GetDiary().spreadVolumne.GetValueOrDefault());
                workingWidth = unitConverterService.ConvertFeetToMeters(GetDiary().initialSpreadSetting.workingWidth ?? 0);
                workingSpeed = unitConverterService.ConvertMilesPerHourToKilometersPerHour(speed ?? 0);
                weight = unitConverterService.ConvertPoundsToKilogram(weight);
            }

            // The spread setting of the most recent mobile test kit test takes precedence over the
            // initial one. Its slider position function description is then passed to the helper.
            var spreadSetting = GetDiary().initialSpreadSetting;
            if(GetDiary()?.mobileTestKitTests?.Any() ?? false)
            {
                spreadSetting = GetDiary().mobileTestKitTests.Last().SpreadSetting;
            }

            // Unlike the other lookups, this fetches all slider position factors unfiltered, and
            // the machine type is passed to the helper separately.
            var sliderPositionFactors = await sliderPositionFactorService.GetSliderPositionFactors();
            slideOpening = CalibrationAidHelper.CalculateSliderOpening(
                workingWidth ?? 0,
                workingSpeed,
                spreadVolume,
                calibrationFactor,
                GetDiary()?.machineProfile?.spreader?.machineType,
                sliderPositionFactors,
                spreadSetting.sliderPositionFunctionDescription);
        }

        /// <summary>
        /// Only ClearRestStepValues, including through ClearAllValues, resets this flag.
        /// </summary>
        public void SetOptimizingAgain()
        {
            isOptimizingAgain = true;
        }

        public bool IsOptimizingAgain()
        {
            return isOptimizingAgain;
        }
    }
}
