/*
 * Maps a disc type name to a Discs value by exact, case-sensitive string match. "Auto TS202",
 * "Auto TS20" and "AutoTS201" all map to Ts20, alongside "AutoTS 20". Any other text, including
 * null, falls to Discs.Other.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class DiscSelector
    {
        public static Discs SelectDiscForType(string discType)
        {
            switch (discType)
            {
                case "AutoTS 1":
                    return Discs.Ts1;
                case "AutoTS 2":
                    return Discs.Ts2;
                case "AutoTS 3":
                    return Discs.Ts3;
                case "AutoTS 10":
                    return Discs.Ts10;
                case "AutoTS 20":
                    return Discs.Ts20;
                case "AutoTS 30":
                    return Discs.Ts30;
                case "Auto TS202":
                    return Discs.Ts20;
                case "Auto TS20":
                    return Discs.Ts20;
                case "AutoTS201":
                    return Discs.Ts20;
                default:
                    return Discs.Other;
            }
        }
    }
}
