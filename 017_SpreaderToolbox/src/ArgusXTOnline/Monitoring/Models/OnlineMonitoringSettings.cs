/*
 * Immutable snapshot of the online monitoring settings, with one property per ArgusXTSettings
 * descriptor. A change is made by copying through With, which replaces only the arguments
 * supplied. Default supplies the descriptors' defaults as the starting point.
 */
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public readonly struct OnlineMonitoringSettings
    {
        public OnlineMonitoringSettings(bool isMonitoringEnabled, bool isLaneOptionActive,
            bool isSpreadingTableOptionActive, byte thresholdShutterPosition, float deviationThrowingWidth,
            float deviationDwellingTime, float radiusEvaluationReferences, float pt1FilterStep)
        {
            IsMonitoringEnabled = isMonitoringEnabled;
            IsLaneOptionActive = isLaneOptionActive;
            IsSpreadingTableOptionActive = isSpreadingTableOptionActive;
            ThresholdShutterPosition = thresholdShutterPosition;
            DeviationThrowingWidth = deviationThrowingWidth;
            DeviationDwellingTime = deviationDwellingTime;
            RadiusEvaluationReferences = radiusEvaluationReferences;
            PT1FilterStep = pt1FilterStep;
        }

        public bool IsMonitoringEnabled { get; }
        
        public bool IsLaneOptionActive { get; }
        
        public bool IsSpreadingTableOptionActive { get; }

        /// <summary>
        /// Percentage as declared by ArgusXTSettings, with a range of 0 to 100; neither the
        /// constructor nor With checks the bounds.
        /// </summary>
        public byte ThresholdShutterPosition { get; }

        public float DeviationThrowingWidth { get; }
        
        /// <summary>
        /// FromDeviationThresholds uses this as the angle component, next to DeviationThrowingWidth
        /// as the width.
        /// </summary>
        public float DeviationDwellingTime { get; }
        
        /// <summary>
        /// Radius value, shown in degrees by its descriptor, with a range of 0 to 99 and a default
        /// of 4.5.
        /// </summary>
        public float RadiusEvaluationReferences { get; }

        // "0.95" represents PT1 filter with a low cut-off frequency and inhibits a sudden spike from being considered an anomaly
        // - "0.01" represents PT1 filter with a high cut-off frequency and will emphasise any deviation / dynamic from the actual value
        public float PT1FilterStep { get; }

        /// <summary>
        /// Copy-and-modify: each null argument keeps the current value, e.g.
        /// settings.With(pt1FilterStep: 0.5f) returns a copy that differs only in PT1FilterStep =
        /// 0.5.
        /// </summary>
        public OnlineMonitoringSettings With(
            bool? isMonitoringEnabled = null, 
            bool? isLaneOptionActive = null, 
            bool? isSpreadingTableOptionActive = null, 
            byte? thresholdShutterPosition = null, 
            float? deviationThrowingWidth = null, 
            float? deviationDwellingTime = null, 
            float? radiusEvaluationReferences = null, 
            float? pt1FilterStep = null
        )
        {
            // The ?? operator falls back only on null, so an explicit false or 0 replaces the
            // current value.
            var monitoringEnabled = isMonitoringEnabled ?? IsMonitoringEnabled;
            var laneOptionEnabled = isLaneOptionActive ?? IsLaneOptionActive;
            var spreadingTableOptionEnabled = isSpreadingTableOptionActive ?? IsSpreadingTableOptionActive;
            var shutterThreshold = thresholdShutterPosition ?? ThresholdShutterPosition;
            var throwingWidth = deviationThrowingWidth ?? DeviationThrowingWidth;
            var time = deviationDwellingTime ?? DeviationDwellingTime;
            var radius = radiusEvaluationReferences ?? RadiusEvaluationReferences;
            var pt1Filter = pt1FilterStep ?? PT1FilterStep;
            
            return new OnlineMonitoringSettings(monitoringEnabled, laneOptionEnabled, spreadingTableOptionEnabled, shutterThreshold, throwingWidth, time, radius, pt1Filter);
        }
        
        /// <summary>
        /// Initialized once from the descriptor defaults: monitoring, lane and spreading-table
        /// options true, threshold 5, width deviation 1.5, dwelling-time deviation 5.0, radius 4.5
        /// and PT1 step 0.2.
        /// </summary>
        public static OnlineMonitoringSettings Default { get; } = new (
            ArgusXTSettings.IsMonitoringEnabled.Default,
            ArgusXTSettings.IsLaneOptionActive.Default,
            ArgusXTSettings.IsSpreadingTableOptionActive.Default,
            ArgusXTSettings.ThresholdShutterPosition.Default,
            ArgusXTSettings.DeviationThrowingWidth.Default,
            ArgusXTSettings.DeviationDwellingTime.Default,
            ArgusXTSettings.RadiusEvaluationReferences.Default,
            ArgusXTSettings.PT1FilterStep.Default
        );
    }
}
