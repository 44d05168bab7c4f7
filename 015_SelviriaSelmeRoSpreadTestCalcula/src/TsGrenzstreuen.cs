/*
 * Turns a disc type and spreading inputs into three machine settings, for border, edge and ditch
 * spreading, by nearest-match lookups in per-disc tables. The constructor stores the inputs,
 * builds the tables (three of them static and rebuilt on every call, the others per instance) and
 * then fills grenzSetting, randSetting and grabenSetting, so the tables must exist before those
 * calculations run. The teleskop choice, the teleskop position and the reduced speed come from the
 * ratio of throwing width to working width, rounded to one decimal, together with the disc speed.
 * The quantity reduction is a base quantity, found from throwing angle and grain diameter,
 * multiplied by a working-width factor and a speed factor. The edge and ditch results start from
 * these values and then shift the speed along the disc's speed list, with edge reporting no
 * quantity reduction and ditch adding 10 to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.BasicCalculation;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    /// <summary>
    /// This class calculates the settings for the border, edge and ditch spreading methods based on the selected disc, disc speed, 
    /// working width, throwing angle, throwing width, and fertilizer diameter. It uses precomputed tables for various 
    /// lookups and calculations, including teleskop positioning, disc speed reduction, basic quantity, factors for 
    /// adjustment, working width factor, disc speed factor, and selection of the teleskop type.
    /// </summary>
    public class TsGrenzstreuen
    {
        // Selected disc
        public Discs disc { get; }

        // Desired speed of the selected disc
        public double discSpeed { get; }

        // Working width at which treatment is to be done
        public double workingWidth { get; }

        // Throwing angle of the fertilizer with nominal position of the teleskop
        public double throwingAnglePe0 { get; }

        // Desired throwing width for the selected fertilizer
        public double throwingWidth95 { get; }

        // Diameter of the fertilizer grain
        public double fertDiameter { get; }

        // Setting for the border spreading method
        public GrenzSetting grenzSetting { get; set; }

        // Setting for the edge spreading method
        public GrenzSetting randSetting { get; set; }

        // Setting for the ditch spreading method
        public GrenzSetting grabenSetting { get; set; }

        // Factor to consider the ratio of the throwing width to the working width
        public static double wurfweitenFaktor
        {
            // Always 1, so every ratio computed below reduces to throwingWidth95 / workingWidth;
            // any other value here would change which table row and which teleskop variant the
            // ratio selects.
            get { return 1; }
        }

        // Position teleskop table
        private static Dictionary<Discs, Table> PosTeleTable { get; set; }

        // Disc speed reduction table
        private static Dictionary<Discs, Table> DrehzRedTable { get; set; }

        // Basic quantity table
        private static Dictionary<Discs, Table> BasisMengeTables { get; set; }

        // Factor table for adjusting to the working width
        private Dictionary<Discs, Lookup> FactorAbLookups { get; }

        // Factor table for disc speed
        private Dictionary<Discs, Lookup> FactorDrehzahlLookups { get; }

        // List of the teleskops
        private Dictionary<Discs, Teleskop> TeleskopLookups { get; }

        // Calculation for the position of the teleskop
        private double CalcPosTele()
        {
            // Rounding to one decimal puts the ratio on the 0.1-spaced grid of x, e.g. 20 / 24 =
            // 0.833 becomes 0.8. Math.Round uses banker's rounding by default, so exactly 0.75
            // becomes 0.8 and 0.25 becomes 0.2. A workingWidth of 0 gives an infinite or NaN ratio
            // rather than an exception.
            double wfact = Math.Round(throwingWidth95 * wurfweitenFaktor / workingWidth, 1);
            // The lambda scores each grid value by its distance to the ratio, so the index found
            // is the nearest grid entry. x runs from 1.5 down to 0.1, so 0.8 hits index 7, and
            // ratios beyond either end land on the closest end entry.
            int colind = FindTools.ArgMinFunc(PosTeleTable[disc].x, x => Math.Abs(x - wfact));
            // y here runs from 1000 down to 500, the reverse of the speed list in DrehzRedTable,
            // so the same speed sits at different indices in the two tables; 720 is index 3 here.
            // The speed is matched to the nearest entry, not floored.
            int rowind = FindTools.ArgMinFunc(PosTeleTable[disc].y, y => Math.Abs(y - discSpeed));
            // The first z index selects the ratio row and the second the speed column, so each z
            // is 15 rows of 6. For VG8, a ratio of 0.8 at 720 reads z[7,3] = 1.
            return PosTeleTable[disc].z[colind, rowind];
        }

        // Calculation for the reduced disc speed
        private double CalcDrehzRed()
        {
            // The same rounded ratio as in CalcPosTele, built again rather than shared. A change
            // to this formula has to be repeated in all four methods that compute it.
            double wfact = Math.Round(throwingWidth95 * wurfweitenFaktor / workingWidth, 1);
            int colind = FindTools.ArgMinFunc(DrehzRedTable[disc].x, x => Math.Abs(x - wfact));
            // This speed list ascends from 500 to 1000. For VG8, ratio 0.8 at 720 reads z[7,2] =
            // 720, meaning no reduction, while ratio 1.5 at 720 reads z[0,2] = 500.
            int rowind = FindTools.ArgMinFunc(DrehzRedTable[disc].y, y => Math.Abs(y - discSpeed));
            // Every z value in these grids is 500, 600, 720, 800 or 900, and each of these also
            // occurs in y. Searching y for this result, as CalcRand and CalcGraben do, therefore
            // finds an exact entry.
            return DrehzRedTable[disc].z[colind, rowind];
        }

        // Calculation for the basic quantity
        private double CalcBasisM()
        {
            // The angle grid ascends from -60 to -12. After the nearest match, the step back below
            // turns the result into a floor: -25 first matches -20 and ends on -38, while -30
            // matches -38 and stays there.
            int colind = FindTools.ArgMinFunc(BasisMengeTables[disc].x, x => Math.Abs(x - throwingAnglePe0));
            // The guard keeps angles below -60 on index 0 instead of stepping to -1. Angles above
            // -12 stay on the last entry.
            if (colind > 0)
                if (BasisMengeTables[disc].x[colind] > throwingAnglePe0) colind -= 1;
            // The diameter grid descends from 5 to 1. Stepping one index back when the matched
            // entry is smaller than the diameter therefore moves to the next larger diameter,
            // rounding up: 3.2 first matches 3 and ends on 3.5.
            int rowind = FindTools.ArgMinFunc(BasisMengeTables[disc].y, y => Math.Abs(y - fertDiameter));
            // Diameters above 5 stay on 5, and the guard stops index 0 from becoming -1. Diameters
            // below 1 stay on 1, because that entry is not smaller than them.
            if (rowind > 0)
                if (BasisMengeTables[disc].y[rowind] < fertDiameter) rowind -= 1;
            // z has one row per angle and one column per diameter. For VG8, an angle of -30 with a
            // diameter of 3.2 reads z[1,2] = 18.5; with working width 24 this yields the product
            // shown in CalcMengenRed.
            return BasisMengeTables[disc].z[colind, rowind];
        }

        // Calculation for the factor from the working width
        private double CalcFactorAb()
        {
            // Plain nearest match with no floor or ceiling. For DL12 a width of 26 is closer to 27
            // than to 24 and gives 1.00; VG8 at 24 gives 0.925. Widths beyond either end of the
            // list take the end factor.
            int rowind = FindTools.ArgMinFunc(FactorAbLookups[disc].x, x => Math.Abs(x - workingWidth));
            return FactorAbLookups[disc].y[rowind];
        }

        // Calculation for the factor from disc speed
        private double CalcFactorDrehzahl()
        {
            // x ascends, so the step back below moves to the next lower speed. 650 first matches
            // 600 and then ends on 500, giving 0.95 for VG8. An exact 600, or 580, stays on 600
            // and gives 1.0, because there the nearest entry is not below the speed.
            int rowind = FindTools.ArgMinFunc(FactorDrehzahlLookups[disc].x, x => Math.Abs(x - discSpeed));
            // The guard keeps speeds at or below the first entry on index 0.
            if (rowind > 0)
                if (FactorDrehzahlLookups[disc].x[rowind] < discSpeed) rowind -= 1;
            return FactorDrehzahlLookups[disc].y[rowind];
        }

        // Calculation for the teleskop in case of border spreading
        private string CalcTeleGrenz()
        {
            // The same rounded ratio as in the table lookups, here compared with the disc's
            // threshold.
            double wfact = Math.Round(throwingWidth95 * wurfweitenFaktor / workingWidth, 1);
            // Strictly greater picks the first variant, otherwise the second. For DL12 (threshold
            // 0.7), 20 / 24 rounds to 0.8 and gives B, while a ratio that rounds to 0.7 gives D.
            // For VG8 and DF2000 the threshold 0.55 lies between grid steps, so a rounded 0.6
            // already gives A.
            return wfact > TeleskopLookups[disc].threshold ? TeleskopLookups[disc].teleGrenzstreuen[0] : TeleskopLookups[disc].teleGrenzstreuen[1];
        }

        // Calculation for the teleskop in case of edge spreading
        private string CalcTeleRand()
        {
            double wfact = Math.Round(throwingWidth95 * wurfweitenFaktor / workingWidth, 1);
            // Uses the edge list instead of the border list. Only DL12, DL16, NT and DF2000SL have
            // X as their second entry, and CalcRand changes the speed when X comes back.
            return wfact > TeleskopLookups[disc].threshold ? TeleskopLookups[disc].teleRandstreuen[0] : TeleskopLookups[disc].teleRandstreuen[1];
        }

        // Calculation for the quantity reduction
        private double CalcMengenRed()
        {
            // Product of the base quantity, the working width factor and the speed factor. For
            // example, 18.5 * 0.925 * 1.0 = 17.1125 at 600 rpm.
            return CalcBasisM() * CalcFactorAb() * CalcFactorDrehzahl();
        }

        // Calculation of the settings for the method border spreading
        private GrenzSetting CalcGrenz()
        {
            // Each field comes straight from the inputs and the tables. None of the four calls
            // writes state, so their order here does not change the result.
            GrenzSetting grenz = new GrenzSetting();

            grenz.teleskop = CalcTeleGrenz();
            grenz.positionTeleskop = CalcPosTele();
            grenz.mengenreduzierung = CalcMengenRed();
            grenz.drehzahl = CalcDrehzRed();

            return grenz;
        }

        // Calculation of the settings for the method edge spreading
        private GrenzSetting CalcRand()
        {
            // Starts like CalcGrenz but with the edge teleskop list, then adjusts the speed. Only
            // the position, the teleskop and the adjusted speed reach the returned object.
            GrenzSetting rand = new GrenzSetting();

            rand.teleskop = CalcTeleRand();
            rand.positionTeleskop = CalcPosTele();
            rand.mengenreduzierung = CalcMengenRed();
            rand.drehzahl = CalcDrehzRed();

            // The result when neither branch below applies: the reduced speed exactly as read from
            // the table.
            double brandDrehzahl = rand.drehzahl;

            // True when the table gave no real reduction, meaning the looked-up speed equals the
            // desired speed to within 1. The speed is then raised to the next entry of the
            // ascending list, e.g. 720 becomes 800 and 900 becomes 1000.
            if (Math.Abs(rand.drehzahl - discSpeed) < 1)
            {
                // Finds an exact entry, since every z value of DrehzRedTable also appears in y.
                int ind = FindTools.ArgMinFunc(DrehzRedTable[disc].y, x => Math.Abs(x - rand.drehzahl));
                // The bounds check stops the index from passing the last entry, 1000.
                if (ind < DrehzRedTable[disc].y.Length - 1)
                {
                    ind += 1;
                }
                brandDrehzahl = DrehzRedTable[disc].y[ind];
            }

            // if the need for a rim spreading teleskop is indicated, the speed is reduced so that
            // the largest possible throwing width is achieved
            if (rand.teleskop == "X")
            {
                // The search starts again from rand.drehzahl, not from brandDrehzahl. With X this
                // branch therefore overrides any raise made above, and the result is one step
                // below the table speed: 720 becomes 600, and 500 stays 500 through the guard.
                int ind = FindTools.ArgMinFunc(DrehzRedTable[disc].y, x => Math.Abs(x - rand.drehzahl));
                if (ind > 0)
                {
                    ind -= 1;
                }
                brandDrehzahl = DrehzRedTable[disc].y[ind];
            }
            
            GrenzSetting randset = new GrenzSetting();

            randset.positionTeleskop = rand.positionTeleskop;
            randset.teleskop = rand.teleskop;
            randset.drehzahl = brandDrehzahl;
            // The edge setting always reports a quantity reduction of 0, whatever CalcMengenRed
            // gave for rand.
            randset.mengenreduzierung = 0;

            return randset;
        }

        // Calculation of the settings for the method ditch spreading
        private GrenzSetting CalcGraben()
        {
            // Ditch spreading starts from the same values as border spreading, including the
            // border teleskop list.
            GrenzSetting grenz = new GrenzSetting();
            grenz.teleskop = CalcTeleGrenz();
            grenz.positionTeleskop = CalcPosTele();
            grenz.mengenreduzierung = CalcMengenRed();
            grenz.drehzahl = CalcDrehzRed();

            // Unlike the edge case, this always takes the next lower entry of the ascending speed
            // list. 720 becomes 600, and 500 stays 500 because index 0 is not decremented.
            int ind = FindTools.ArgMinFunc(DrehzRedTable[disc].y, x => Math.Abs(x - grenz.drehzahl));
            if (ind > 0)
            {
                ind -= 1;
            }
            double brandDrehzahl = DrehzRedTable[disc].y[ind];

            GrenzSetting grabenset = new GrenzSetting();

            grabenset.teleskop = grenz.teleskop;
            grabenset.positionTeleskop = grenz.positionTeleskop;
            // The ditch quantity reduction is the border value plus 10, e.g. 17.1125 becomes
            // 27.1125.
            grabenset.mengenreduzierung = grenz.mengenreduzierung + 10;
            grabenset.drehzahl = brandDrehzahl;

            return grabenset;
        }


        /// <summary>
        /// All work happens here: the results are fixed once construction ends, although the three
        /// setting properties have public setters and can be overwritten later. A disc with no
        /// entry in the dictionaries below makes the first lookup throw KeyNotFoundException.
        /// </summary>
        public TsGrenzstreuen(Discs disc, double discSpeed, double workingWidth, double throwingAnglePe0, double throwingWidth95, double fertDiameter)
        {
            // The inputs are stored first because every Calc method at the end reads them through
            // these properties.
            this.disc = disc;
            this.discSpeed = discSpeed;
            this.workingWidth = workingWidth;
            this.throwingAnglePe0 = throwingAnglePe0;
            this.throwingWidth95 = throwingWidth95;
            this.fertDiameter = fertDiameter;

            // Table initialisation
            PosTeleTable = new Dictionary<Discs, Table>()
            {
                { Discs.VG8, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] {1000, 900, 800, 720, 600, 500 },
                    z = new double[,] {{1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 2},
                                       {1, 1, 1, 1, 1, 2},
                                       {1, 1, 1, 1, 1, 2},
                                       {1, 1, 1, 2, 2, 3},
                                       {1, 2, 2, 2, 2, 3},
                                       {1, 2, 2, 2, 3, 3},
                                       {2, 2, 3, 3, 3, 3},
                                       {2, 3, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3}}
                } },

                { Discs.DL12, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] {1000, 900, 800, 720, 600, 500 },
                    z = new double[,] {{1, 1, 1, 1, 1, 1},
                                        {1, 1, 1, 1, 1, 1},
                                        {1, 1, 1, 1, 1, 1},
                                        {1, 1, 1, 1, 1, 1},
                                        {1, 1, 1, 1, 1, 1},
                                        {1, 2, 2, 1, 2, 2},
                                        {1, 2, 2, 2, 3, 3},
                                        {1, 3, 3, 3, 3, 3},
                                        {1, 1, 1, 1, 1, 1},
                                        {1, 1, 1, 2, 2, 2},
                                        {1, 2, 2, 3, 3, 3},
                                        {2, 2, 3, 3, 3, 3},
                                        {2, 3, 3, 3, 3, 3},
                                        {3, 3, 3, 3, 3, 3},
                                        {3, 3, 3, 3, 3, 3} }
                } },

                { Discs.DL16, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] {1000, 900, 800, 720, 600, 500 },
                    z = new double[,] { {1, 1, 1, 1, 1, 1 },
                                       {1, 1, 1, 1, 1, 1 },
                                       {1, 1, 1, 1, 1, 1 },
                                       {1, 1, 1, 2, 1, 2 },
                                       {1, 2, 2, 2, 2, 2 },
                                       {1, 2, 2, 2, 2, 3 },
                                       {2, 2, 3, 3, 3, 3 },
                                       {3, 3, 3, 3, 3, 3 },
                                       {1, 1, 1, 1, 1, 1 },
                                       {1, 2, 2, 2, 2, 2 },
                                       {2, 2, 2, 2, 2, 3 },
                                       {2, 2, 2, 2, 2, 3 },
                                       {2, 1, 2, 2, 3, 3 },
                                       {2, 2, 2, 3, 3, 3 },
                                       {2, 2, 3, 3, 3, 3 } }
                } },


                { Discs.DF2000, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] {1000, 900, 800, 720, 600, 500 },
                    z = new double[,] {{1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 2},
                                       {1, 1, 1, 1, 1, 2},
                                       {1, 1, 1, 1, 1, 2},
                                       {1, 1, 1, 2, 2, 3},
                                       {1, 2, 2, 2, 2, 3},
                                       {1, 2, 2, 2, 3, 3},
                                       {2, 2, 3, 3, 3, 3},
                                       {2, 3, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3},} 
                } },

               { Discs.NT, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] {1000, 900, 800, 720, 600, 500 },
                    z = new double[,] {{1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 2, 2, 1, 2, 2},
                                       {1, 2, 2, 2, 3, 3},
                                       {1, 3, 3, 3, 3, 3},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 2, 2, 2},
                                       {1, 2, 2, 3, 3, 3},
                                       {2, 2, 3, 3, 3, 3},
                                       {2, 3, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3}}
                } },
               { Discs.DF2000SL, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] {1000, 900, 800, 720, 600, 500 },
                    z = new double[,] {{1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 1, 1, 2, 1, 2},
                                       {1, 2, 2, 2, 2, 2},
                                       {1, 2, 2, 2, 2, 3},
                                       {2, 2, 3, 3, 3, 3},
                                       {3, 3, 3, 3, 3, 3},
                                       {1, 1, 1, 1, 1, 1},
                                       {1, 2, 2, 2, 2, 2},
                                       {2, 2, 2, 2, 2, 3},
                                       {2, 2, 2, 2, 2, 3},
                                       {2, 1, 2, 2, 3, 3},
                                       {2, 2, 2, 3, 3, 3},
                                       {2, 2, 3, 3, 3, 3} }
                } }
            };

            // Like PosTeleTable above, this static table is rebuilt by every constructor call and
            // shared by all instances. In it, VG8 matches DF2000, DL12 matches NT, and DL16
            // matches DF2000SL entry for entry.
            DrehzRedTable = new Dictionary<Discs, Table>()
            {
                { Discs.VG8, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] { 500, 600, 720, 800, 900, 1000 },
                    z = new double[,] {
                                     { 500, 500, 500, 500, 500, 500 },
                                     { 500, 500, 500, 500, 600, 600 },
                                     { 500, 500, 500, 600, 720, 720 },
                                     { 500, 500, 500, 600, 720, 720 },
                                     { 500, 500, 600, 600, 800, 720 },
                                     { 500, 500, 600, 600, 800, 720 },
                                     { 500, 600, 600, 720, 800, 800 },
                                     { 500, 600, 720, 720, 800, 800 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 } }
                } },
                { Discs.DL12, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] { 500, 600, 720, 800, 900, 1000 },
                    z = new double[,] {
                                     { 500, 500, 500, 600, 600, 600 },
                                     { 500, 600, 500, 600, 600, 720 },
                                     { 500, 600, 500, 720, 720, 720 },
                                     { 500, 600, 500, 720, 720, 720 },
                                     { 500, 600, 600, 720, 800, 720 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 } }
                } },
                { Discs.DL16, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] { 500, 600, 720, 800, 900, 1000 },
                    z = new double[,] {
                                     { 500, 500, 500, 600, 600, 600 },
                                     { 500, 600, 500, 600, 600, 720 },
                                     { 500, 600, 600, 720, 720, 720 },
                                     { 500, 600, 600, 720, 720, 720 },
                                     { 500, 600, 600, 720, 800, 720 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 } }
                } },
                { Discs.DF2000, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] { 500, 600, 720, 800, 900, 1000 },
                    z = new double[,] {
                                     { 500, 500, 500, 500, 500, 500 },
                                     { 500, 500, 500, 500, 600, 600 },
                                     { 500, 500, 500, 600, 720, 720 },
                                     { 500, 500, 500, 600, 720, 720 },
                                     { 500, 500, 600, 600, 800, 720 },
                                     { 500, 500, 600, 600, 800, 720 },
                                     { 500, 600, 600, 720, 800, 800 },
                                     { 500, 600, 720, 720, 800, 800 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 } }
                } },
                { Discs.NT, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] { 500, 600, 720, 800, 900, 1000 },
                    z = new double[,] {
                                     { 500, 500, 500, 600, 600, 600 },
                                     { 500, 600, 500, 600, 600, 720 },
                                     { 500, 600, 500, 720, 720, 720 },
                                     { 500, 600, 500, 720, 720, 720 },
                                     { 500, 600, 600, 720, 800, 720 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 } }
                } },
                { Discs.DF2000SL, new Table
                {
                    x = new double[] { 1.5, 1.4, 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5, 0.4, 0.3, 0.2, 0.1 },
                    y = new double[] { 500, 600, 720, 800, 900, 1000 },
                    z = new double[,] {
                                     { 500, 500, 500, 600, 600, 600 },
                                     { 500, 600, 500, 600, 600, 720 },
                                     { 500, 600, 600, 720, 720, 720 },
                                     { 500, 600, 600, 720, 720, 720 },
                                     { 500, 600, 600, 720, 800, 720 },
                                     { 500, 600, 720, 800, 800, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 },
                                     { 500, 600, 720, 800, 900, 800 } }
                } }

            };

            // x holds throwing angles, y holds six grain diameters in descending order (3 and 2.5
            // are separate entries), and z has one row per angle. All six discs use the same grid
            // here.
            BasisMengeTables = new Dictionary<Discs, Table>()
            {
                { Discs.VG8, new Table
                {
                   x = new double[] { -60, -38, -20, -12 },
                   y = new double[] { 5, 4, 3.5, 3,2.5, 1  },
                   z = new double[,] {
                                      { 18, 15, 13.8, 12.5, 11.3, 10 },
                                      { 23, 20, 18.5, 17, 15.5, 14 },
                                      { 25, 22, 21, 20, 19, 18 },
                                      { 28, 25, 24.3, 23.5, 22.8, 22 } }
                } },
                { Discs.DL12, new Table
                {
                    x = new double[] { -60, -38, -20, -12 },
                   y = new double[] { 5, 4, 3.5, 3,2.5, 1  },
                   z = new double[,] {
                                      { 18, 15, 13.8, 12.5, 11.3, 10 },
                                      { 23, 20, 18.5, 17, 15.5, 14 },
                                      { 25, 22, 21, 20, 19, 18 },
                                      { 28, 25, 24.3, 23.5, 22.8, 22 } }
                } },
                { Discs.DL16, new Table
                {
                    x = new double[] { -60, -38, -20, -12 },
                   y = new double[] { 5, 4, 3.5, 3,2.5, 1  },
                   z = new double[,] {
                                      { 18, 15, 13.8, 12.5, 11.3, 10 },
                                      { 23, 20, 18.5, 17, 15.5, 14 },
                                      { 25, 22, 21, 20, 19, 18 },
                                      { 28, 25, 24.3, 23.5, 22.8, 22 } }
                } },
                { Discs.DF2000, new Table
                {
                    x = new double[] { -60, -38, -20, -12 },
                   y = new double[] { 5, 4, 3.5, 3,2.5, 1  },
                   z = new double[,] {
                                      { 18, 15, 13.8, 12.5, 11.3, 10 },
                                      { 23, 20, 18.5, 17, 15.5, 14 },
                                      { 25, 22, 21, 20, 19, 18 },
                                      { 28, 25, 24.3, 23.5, 22.8, 22 } }
                } },
                { Discs.NT, new Table
                {
                    x = new double[] { -60, -38, -20, -12 },
                   y = new double[] { 5, 4, 3.5, 3,2.5, 1  },
                   z = new double[,] {
                                      { 18, 15, 13.8, 12.5, 11.3, 10 },
                                      { 23, 20, 18.5, 17, 15.5, 14 },
                                      { 25, 22, 21, 20, 19, 18 },
                                      { 28, 25, 24.3, 23.5, 22.8, 22 } }
                } },
                { Discs.DF2000SL, new Table
                {
                    x = new double[] { -60, -38, -20, -12 },
                   y = new double[] { 5, 4, 3.5, 3,2.5, 1  },
                   z = new double[,] {
                                      { 18, 15, 13.8, 12.5, 11.3, 10 },
                                      { 23, 20, 18.5, 17, 15.5, 14 },
                                      { 25, 22, 21, 20, 19, 18 },
                                      { 28, 25, 24.3, 23.5, 22.8, 22 } }
                } }
            };

            // Per-instance width factors: widths ascend while factors descend, so wider working
            // widths give smaller factors. CalcFactorAb reads y at the index found in x, so each
            // pair must keep equal lengths: 13 for VG8 and DF2000, 15 for the others.
            FactorAbLookups = new Dictionary<Discs, Lookup>()
            {
                { Discs.VG8,new Lookup
                {
                    x = new double[] {
                                10,12,15,16,18,20,21,24,27,28,30,32,33

                    },
                    y = new double[] {
                                1.30,1.25,1.20,1.15,1.10,1.00,0.975,0.925,0.875,0.825,0.775,0.725,0.700

                    }
                } },
                { Discs.DL12, new Lookup
                {
                    x = new double[] {
                                15,16,18,20,21,24,27,28,30,32,36,39,40,42,45
                    },
                    y = new double[] {
                                1.35,1.30,1.25,1.20,1.15,1.10,1.00,0.975,0.925,0.90,0.875,0.85,0.825,0.80,0.775
                    }
                } },
                { Discs.DL16, new Lookup
                {
                    x = new double[] {
                                24,27,28,30,32,36,39,40,42,44,45,48,50,52,54
                    },
                    y = new double[] {
                                1.10,1.00,0.975,0.925,0.90,0.875,0.815,0.773,0.731,0.689,0.646,0.604,0.562,0.52,0.478
                    }
                } },
                { Discs.DF2000, new Lookup
                {
                     x = new double[] {
                                10,12,15,16,18,20,21,24,27,28,30,32,33
                     },
                    y = new double[] {
                                1.30,1.25,1.20,1.15,1.10,1.00,0.975,0.925,0.875,0.825,0.775,0.725,0.700
                    }
                } },
                { Discs.NT, new Lookup
                {
                    x = new double[] {
                                15,16,18,20,21,24,27,28,30,32,36,39,40,42,45
                    },
                    y = new double[] {
                                1.35,1.30,1.25,1.20,1.15,1.10,1.00,0.975,0.925,0.9,0.875,0.85,0.825,0.80,0.775

                    }
                } },
                { Discs.DF2000SL, new Lookup
                {
                    x = new double[] {
                                24,27,28,30,32,36,39,40,42,44,45,48,50,52,54
                    },
                    y = new double[] {
                                1.10,1.00,0.975,0.925,0.9,0.875,0.815,0.773,0.731,0.689,0.646,0.604,0.562,0.52,0.478
                    }
                } }
            };

            // Speed factors: VG8 and DF2000 start at 400 with 7 entries, the others start at 300
            // with 8. DL16 and DF2000SL reach 1.0 at 720, while the rest reach it at 600. The
            // trailing comma in the VG8 and DF2000 x arrays adds no element.
            FactorDrehzahlLookups = new Dictionary<Discs, Lookup>()
            {
                { Discs.VG8, new Lookup
                {
                    x = new double[] {
                                400, 500, 600, 720,800,900, 1000,
                    },
                    y = new double[] {
                                0.9,0.95,1,1.05,1.1,1.15,1.2
                    }
                } },
                { Discs.DL12, new Lookup
                {
                    x = new double[] {
                                300,400,500,600,720,800,900, 1000
                    },
                    y = new double[] {
                                0.85,0.9,0.95,1,1.05,1.1,1.15,1.2
                    }
                } },
                { Discs.DL16, new Lookup
                {
                    x = new double[] {
                                300,400,500,600,720,800,900, 1000
                    },
                    y = new double[] {
                                0.8,0.85,0.9,0.95,1,1.05,1.1,1.15
                    }
                } },
                { Discs.DF2000, new Lookup
                {
                    x = new double[] {
                                400, 500, 600, 720,800,900, 1000,
                    },
                    y = new double[] {
                                0.9,0.95,1,1.05,1.1,1.15,1.2
                    }
                } },
                { Discs.NT, new Lookup
                {
                    x = new double[] {
                                300,400,500,600,720,800,900, 1000
                    },
                    y = new double[] {
                                0.85,0.9,0.95,1,1.05,1.1,1.15,1.2
                    }
                } },
                { Discs.DF2000SL, new Lookup
                {
                    x = new double[] {
                                300,400,500,600,720,800,900, 1000
                    },
                    y = new double[] {
                                0.8,0.85,0.9,0.95,1,1.05,1.1,1.15
                    }
                } }
            };

            // threshold is compared with the rounded ratio in CalcTeleGrenz and CalcTeleRand.
            // Index 0 of each string array is used above the threshold and index 1 at or below it.
            TeleskopLookups = new Dictionary<Discs, Teleskop>()
            {
                { Discs.VG8, new Teleskop
                {
                    threshold = 0.55,
                    teleGrenzstreuen = new string[]{ "A", "A+" },
                    teleRandstreuen = new string[]{ "A", "A+" }
                } },
                { Discs.DL12, new Teleskop
                {
                    threshold = 0.7,
                    teleGrenzstreuen = new string[]{ "B", "D" },
                    teleRandstreuen = new string[]{ "B", "X" }
                } },
                { Discs.DL16, new Teleskop
                {
                    threshold = 0.7,
                    teleGrenzstreuen = new string[]{"C","D"},
                    teleRandstreuen = new string[]{"C","X"}
                }
                },
                { Discs.DF2000, new Teleskop
                {
                    threshold = 0.55,
                    teleGrenzstreuen = new string[]{"A","A+"},
                    teleRandstreuen = new string[]{"A","A+"}
                }
                },
                { Discs.NT, new Teleskop
                {
                    threshold = 0.7,
                    teleGrenzstreuen = new string[]{"B","D"},
                    teleRandstreuen = new string[]{"B","X"}
                } },
                { Discs.DF2000SL, new Teleskop
                {
                    threshold = 0.7,
                    teleGrenzstreuen = new string[]{"C", "D"},
                    teleRandstreuen = new string[]{"C", "X"}
                } }
            };



            // Method calls for the calculations, setting the results in the class properties
            grenzSetting = CalcGrenz();
            // CalcRand recomputes its values from the inputs rather than reading grenzSetting, so
            // these calls do not depend on each other's results. They only need to come after all
            // the table setup above.
            randSetting = CalcRand();
            // CalcGraben likewise repeats the border calculation itself before lowering the speed
            // and raising the quantity reduction.
            grabenSetting = CalcGraben();
        }
    }
}
