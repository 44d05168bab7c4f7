namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class XtDependencies
    {
        public static double SkThrowingWidthToSkThrowingAngleEquivalent(double skThrowingWidth)
        {
         // Multiplies by 3 with no offset, e.g. width 12 gives 36.
         return ((skThrowingWidth * 3) + 0); // z-, d.h. Teleskophöhe, wird konstant gelassen
        }
    }
}
