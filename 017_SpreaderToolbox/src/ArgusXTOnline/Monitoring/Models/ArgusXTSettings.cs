/*
 * Declares the catalogue of ArgusXT online monitoring settings as static descriptors. Each pairs a
 * localized caption with a default value and, for numbers, with a unit, a minimum and a maximum.
 * OnlineMonitoringSettings.Default is built from the Default of each descriptor, so editing a
 * default here changes the initial settings struct.
 */
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public static class ArgusXTSettings
    {
        public static BoolSetting IsMonitoringEnabled { get; } = new (
            AppResources.ArgusXTonlineMonitoring,
            defaultValue: true
        );

        public static BoolSetting IsLaneOptionActive { get; } = new (
            AppResources.ArgusXTonlineMonitoringLaneOption,
            defaultValue: true
        );

        public static BoolSetting IsSpreadingTableOptionActive { get; } = new (
            AppResources.ArgusXTonlineMonitoringSpreadingTableOption,
            defaultValue: true
        );

        /// <summary>
        /// Byte-typed percentage from 0 to 100; the default of 5 is copied into
        /// OnlineMonitoringSettings.ThresholdShutterPosition.
        /// </summary>
        public static NumericSetting<byte> ThresholdShutterPosition { get; } = new(
            AppResources.ArgusXTthresholdShutterPosition,
            AppResources.UnitPercent,
            minValue: 0,
            maxValue: 100,
            defaultValue: 5
        );
        
        public static NumericSetting<float> DeviationThrowingWidth { get; } = new(
            AppResources.ArgusXTdeviationThrowingWidth,
            AppResources.UnitMeter,
            minValue: 0,
            maxValue: 99.9f,
            defaultValue: 1.5f
        );
        
        /// <summary>
        /// Shown in degrees; FromDeviationThresholds uses this value as the angle component of the
        /// deviation vector, paired with DeviationThrowingWidth as its width.
        /// </summary>
        public static NumericSetting<float> DeviationDwellingTime { get; } = new(
            AppResources.ArgusXTdeviationDwellingTime,
            AppResources.UnitDegree,
            minValue: 0,
            maxValue: 100,
            defaultValue: 5.0f
        );
        
        public static NumericSetting<float> RadiusEvaluationReferences { get; } = new(
            AppResources.ArgusXTradiusEvaluationReferences,
            AppResources.UnitDegree,
            minValue: 0,
            maxValue: 99,
            defaultValue: 4.5f
        );
        
        /// <summary>
        /// Dimensionless, hence the empty unit string; the range stops short of both 0 and 1.
        /// </summary>
        public static NumericSetting<float> PT1FilterStep { get; } = new(
            AppResources.ArgusXTonlinePT1FilterStep,
            string.Empty,
            minValue: 0.01f,
            maxValue: 0.99f,
            defaultValue: 0.2f
        );
    }

    /// <summary>
    /// Boolean descriptor with only a caption and a default; unlike NumericSetting it has no unit
    /// or bounds.
    /// </summary>
    public class BoolSetting : ISetting<bool>
    {
        public BoolSetting(string caption, bool defaultValue)
        {
            Name = caption;
            Default = defaultValue;
        }

        public string Name { get; }

        public bool Default { get; }
    }
}
