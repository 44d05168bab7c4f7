/*
 * Pixel bounds of the mat crop; the sizes are right minus left and bottom minus top, and the step
 * counts are ceil(size/256) kept as doubles.
 */
namespace ValteRel.Models {
    public class CroppingValues {
        public int LeftBounding { get; set; }

        public int RightBounding { get; set; }

        public int TopBounding { get; set; }

        public int BottomBounding { get; set; }

        public int CroppedWidth { get; set; }

        public int CroppedHeight { get; set; }

        public double HorizontalSteps { get; set; }

        public double VerticalSteps { get; set; }
    }
}
