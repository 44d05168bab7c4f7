/*
 * Defines an integer point and a rectangle described by four named corner points. Nothing checks
 * that the corners actually form a rectangle.
 */
namespace SpreaderToolbox.Models.Intern
{
    public class PCoordinate
    {
        public int x { get; set; }
        public int y { get; set; }

        public PCoordinate(int xParam, int yParam)
        {
            x = xParam;
            y = yParam;
        }
    }

    public class PRectangle
    {
        public PCoordinate uL { get; set; }
        public PCoordinate lL { get; set; }
        public PCoordinate uR { get; set; }
        public PCoordinate lR { get; set; }
        /// <summary>
        /// The positional order is uL, lL, uR, lR, which is different from the order used in the
        /// Constants initializers, so pass arguments carefully.
        /// </summary>
        public PRectangle(PCoordinate ul, PCoordinate ll, PCoordinate ur, PCoordinate lr)
        {
            uL = ul;
            lL = ll;
            uR = ur;
            lR = lr;
        }
        /// <summary>
        /// Leaves all four corners null until they are set.
        /// </summary>
        public PRectangle()
        { }
    }
}
