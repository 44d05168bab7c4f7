/*
 * Mutable struct holding a mat's centre, its four edges and a validity flag. Because it is a value
 * type, changes made to a copy must be returned and reassigned.
 */
namespace ValteRel.Models {
    public struct MatCoordinates {
        public int MidPointX { get; set; }

        public int MidPointY { get; set; }

        public int LeftBoundPoint { get; set; }

        public int RightBoundPoint { get; set; }

        public int TopBoundPoint { get; set; }

        public int BottomBoundPoint { get; set; }

        public bool IsValid { get; set; }
    }
}
