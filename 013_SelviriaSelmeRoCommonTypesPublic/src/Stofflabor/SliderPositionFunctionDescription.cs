namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    /// <summary>
    /// Regression polynomial of slider position over norm factor (e.g. "y=0.1x2+2x+3"), valid for
    /// factors from minX to maxX and positions from minY to maxY; a null bound is not checked.
    /// </summary>
    public class SliderPositionFunctionDescription
    {
        public string regressionFunc { get; set; }
        public double? minX { get; set; }
        public double? minY { get; set; }
        public double? maxX { get; set; }
        public double? maxY { get; set; }
    }
}
