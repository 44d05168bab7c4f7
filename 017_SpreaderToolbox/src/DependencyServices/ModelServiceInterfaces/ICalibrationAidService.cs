/*
 * Contract for the state kept by a calibration flow. It stores a diary, application rate, speed,
 * slide opening, calibration factor, terminal choices and bucket volume. Five methods each clear a
 * single step, and one clears everything. It also computes a new calibration factor or slide
 * opening from a weighed amount.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface ICalibrationAidService
    {
        void SaveDiary(Diary diary);
        Diary GetDiary();
        /// <summary>
        /// Slide opening and calibration factor default to null, so a caller can save rate and
        /// speed alone.
        /// </summary>
        void SaveFurtherInformation(double? applicationRate, double? speed, double? slideOpening = null, double? calibrationFactor = null);
        double? GetApplicationRate();
        double? GetSpeed();
        double? GetSlideOpening();
        double? GetCalibrationFactor();
        void SetCalibrationFactor(double? calibrationFactor);
        void SaveOpeningVersion(bool isSlideOpening);
        /// <summary>
        /// Returns bool?, so callers must handle a missing answer.
        /// </summary>
        bool? GetIsSlideOpeningVersion();

        string GetTerminalType();
        void SetTerminalType(string terminalType);
        bool GetSaveTerminalTypeInMachineProfile();
        bool? GetNoTerminal();
        void SetNoTerminal(bool? noTerminal);
        void SetSaveTerminalTypeInMachineProfile(bool noTerminal);
        void ClearFirstStepValues();
        void ClearSecondStepValues();
        void ClearThirdStepValues();
        void ClearFourthStepValues();
        void ClearFifthStepValues();
        void ClearAllValues();

        void SaveBucketVolume(double bucketVolumeValue);
        (int, bool) GetMainTimerTime();
        bool IsOptimizingAgain();

        void SetOptimizingAgain();
        /// <summary>
        /// Both calculations are asynchronous and must be awaited before new values are read.
        /// </summary>
        Task CalculateNewCalibrationFactor(double weight);
        Task CalculateNewSliderOpening(double weight);

        double? GetExpectedWeight();
        (double, bool) GetLeastWeight(double time = 30.0);
        double CalcVolumeByTimer();
    }
}
