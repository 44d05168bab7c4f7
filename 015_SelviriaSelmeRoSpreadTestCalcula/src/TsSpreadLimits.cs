/*
 * Maps a disc and a throwing width to a linear limit: slope times width minus an offset. Ts1 and
 * Ts10 share one line, and Ts3 and Ts30 share another. Ts20 is the Ts2 line times 0.87, so width
 * 10 gives 23.603 for Ts2 and 20.535 for Ts20. Every other disc returns 1.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class TsSpreadLimits
    {
        public static double GetSpreadLimit(Discs disc, double throwingWidth)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return (3.091607972149282 * throwingWidth) - 5.472974153235057;
                case Discs.Ts10:
                    return (3.091607972149282 * throwingWidth) - 5.472974153235057;

                case Discs.Ts2:
                    return  (2.5234226128455592 * throwingWidth) - 1.6309192699716277;
                case Discs.Ts20:
                    return ((2.5234226128455592 * throwingWidth) - 1.6309192699716277) *.87;

                case Discs.Ts3:
                    return ( 2.5610911317385163 * throwingWidth) - 0.5220905056678546 ;
                case Discs.Ts30:
                    return ( 2.5610911317385163 * throwingWidth) - 0.5220905056678546;
                    
                default:
                    return 1;
            }
        }
    }
}
