/*
 * Holds a start and end angle pair; both are plain doubles that default to 0.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class RotationAngles
    {
        public double start { get; set; }
        public double end { get; set; }
    }
}
