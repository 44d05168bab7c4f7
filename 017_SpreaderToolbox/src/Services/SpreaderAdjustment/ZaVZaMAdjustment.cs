/*
 * Combines four readings into two values: Kurz adds the val1−val2 difference to the gap between
 * the two pair means, and Lang does the same with the difference of val3+0.5 and val4+1.
 */
namespace SpreaderToolbox.Services.SpreaderAdjustment
{
    public class ZavZamAdjustment
    {
        public ZavZamAdjustment(double val1, double val2, double val3, double val4)
        {
            double storage0 = val1 - val2;
            double storage1 = (val1 + val2) / 2;
            double storage2 = val3 + .5;
            double storage3 = val4 + 1;
            double storage4 = storage2 - storage3;
            double storage5 = (storage2 + storage3) / 2;
            // Example: 3,1,1,1 gives a gap of 2 − 1.75 = 0.25, so Kurz = 2.25 and Lang = −0.25.
            double storage6 = storage1 - storage5;
            double storage7 = storage0 + storage6;
            double storage8 = storage4 + storage6;
            Kurz = storage7;
            Lang = storage8;
        }

        public double Kurz { get; set; }
        public double Lang { get; set; }
    }
}
