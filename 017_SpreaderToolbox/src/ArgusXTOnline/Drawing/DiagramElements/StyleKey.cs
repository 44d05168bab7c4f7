/*
 * String keys for diagram style values, grouped by what they style: working-mode indicator, circle
 * stroke, radii, labels and filters, quality reference levels with dash sizes, and midpoint
 * dashes. Each constant's value is spelled exactly like its own name, so a key read from elsewhere
 * matches the constant by text.
 */
namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements
{
    public static class StyleKey
    {
        /// <summary>
        /// The indicator keys split by whether spreading is active; only the spreading state has
        /// separate outline and fill keys.
        /// </summary>
        public const string WorkingModeIndicatorSpreadingOutline = "WorkingModeIndicatorSpreadingOutline";
        public const string WorkingModeIndicatorSpreadingFillColor = "WorkingModeIndicatorSpreadingFillColor";
        public const string WorkingModeIndicatorNotSpreading = "WorkingModeIndicatorNotSpreading";

        public const string CircleStrokeWidth = "CircleStrokeWidth";

        /// <summary>
        /// Radius keys pair with the element keys below, for example RadiusTramLine with TramLine.
        /// </summary>
        public const string RadiusMidpoint = "RadiusMidpoint";
        public const string RadiusWorkingModeIndicator = "RadiusWorkingModeIndicator";
        public const string RadiusTramLine = "RadiusTramLine";
        public const string RadiusLatestTramLine = "RadiusLatestTramLine";

        public const string EmptyText = "EmptyText";
        public const string Midpoint = "Midpoint";
        public const string TramLine = "TramLine";
        public const string LatestTramLine = "LatestTramLine";
        public const string PT1Filter = "PT1Filter";

        public const string QualityReferenceGood = "QualityReferenceGood";
        public const string QualityReferencePoor = "QualityReferencePoor";
        public const string QualityReferenceBad = "QualityReferenceBad";
        public const string QualityDashWidth = "QualityDashWidth";
        public const string QualityDashLength = "QualityDashLength";

        public const string MidpointDashWidth = "MidpointDashWidth";
        public const string MidpointDashLength = "MidpointDashLength";
        public const string MidpointDashSpacing = "MidpointDashSpacing";
    }
}
