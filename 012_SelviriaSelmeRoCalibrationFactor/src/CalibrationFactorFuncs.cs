using Selviria.SelmeRo.BasicCalculation.Public;
using System;

namespace Selviria.SelmeRo.CalibrationFactorCalculation
{
    /// <summary>
    /// Each property builds a new linear function of flow rate on every access. Example: zaTsFunc
    /// at flowRate 10 gives 0.1591 * 10 + 0.1539 = 1.7449.
    /// </summary>
    public static class CalibrationFactorFuncs
    {
        /// <summary>
        /// berechnung des zaTs-Wertes anhand der übergebenen Analysewerte
        /// </summary>
        public static Func<double, double> zaTsFunc { get =>
            new Func<double, double>(
                    flowRate =>
                        0.1591 * flowRate + 0.1539
                    );
        }


        /// <summary>
        /// berechnung des zaV-Wertes anhand der übergebenen Analysewerte
        /// </summary>
        public static Func<double, double> zaVFunc { get =>
            new Func<double, double>(
                        flowRate => 0.1438 * flowRate + 0.1495
                    );
        }

        /// <summary>
        /// berechnung des zaM-Wertes anhand der übergebenen Analysewerte
        /// </summary>
        public static Func<double, double> zaMFunc { get =>
            new Func<double, double>(
                        flowRate => 0.1097 * flowRate + 0.3071
                    );
        }

        /// <summary>
        /// berechnung des zaMu-Wertes anhand der übergebenen Analysewerte
        /// </summary>
        public static Func<double, double> zaMuFunc { get =>
            new Func<double, double>(
                        flowRate => 0.1 * flowRate + 0.3699
                    );
        }

        /// <summary>
        /// berechnung des zaX-Wertes anhand der übergebenen Analysewerte
        /// </summary>
        public static Func<double, double> zaXFunc { get =>
            new Func<double, double>(
                        flowRate => 0.0859 * flowRate + 0.551
                    );
        }
    }
}
