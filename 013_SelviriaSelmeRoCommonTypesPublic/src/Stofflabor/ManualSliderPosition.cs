namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    /// <summary>
    /// Slider position worked out for a width, speed and rate entered by the user; sliderPos,
    /// gearPosition, isMax and isValid hold the result.
    /// </summary>
    public class ManualSliderPosition
    {
        public double? workingWidth { get; set; }
        public double? workingSpeed { get; set; }
        public double? applicationRate { get; set; }
        public double? sliderPos { get; set; }
        public int? gearPosition { get; set; }
        public bool? isMax { get; set; }
        public bool? isValid { get; set; }
    }
}
