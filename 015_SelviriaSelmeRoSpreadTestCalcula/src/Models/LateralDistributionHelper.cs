/*
 * Extension methods that transform position–mass series: they shift or negate positions, rescale
 * masses, add series point by point, and convert to and from XPosMassPair. All are deferred LINQ
 * queries that build new pairs, so the source is enumerated again each time a result is read.
 */
using System.Diagnostics;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

using System.Collections.Generic;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public.Models
{
    public static class LateralDistributionHelper
    {
        public static IEnumerable<XPosValuePair> 
            OverlaySum(this IEnumerable<XPosValuePair> origin, IEnumerable<XPosValuePair> overlay)
        {
            // Groups both inputs by exact xPos and sums their masses, so duplicates within a
            // single input are summed too; for example (1,2) and (1,3) give (1,5). Empty inputs
            // give an empty sequence.
            return origin.Concat(overlay)
                .GroupBy(p => 
                        p.xPos, p => p.mass,
                         (xPos, m) => 
                             new XPosValuePair(xPos, m.Sum(x => x))).OrderBy(x => x.xPos);
        }

        public static IEnumerable<XPosValuePair> Mirror(this IEnumerable<XPosValuePair> origin)
        {
            return origin.Select(x => new XPosValuePair(x.xPos * -1, x.mass));
        }

        public static IEnumerable<XPosValuePair> ScaleMass(this IEnumerable<XPosValuePair> origin, System.Func<double, double> massFunc)
        {
            return origin.Select(x => new XPosValuePair(x.xPos, massFunc(x.mass)));
        }

        public static IEnumerable<XPosValuePair> Move(this IEnumerable<XPosValuePair> origin, 
                                                                    System.Func<double, double> xFunc)
        {
            return origin.Select(x => new XPosValuePair(xFunc(x.xPos), x.mass));
        }

        public static IEnumerable<XPosMassPair> ToXposMassPairs(this IEnumerable<XPosValuePair> pairs)
        {
            return pairs.Select(x => new XPosMassPair{xPos = x.xPos, mass = x.mass});
        }
        
        public static IEnumerable<XPosValuePair> ToXposValuePairs(this IEnumerable<XPosMassPair> pairs)
        {
            // Pairs with a null position or mass are dropped, so the casts below cannot fail; the
            // output may be shorter than the input.
            return pairs.Where(x => x.xPos != null && x.mass != null).Select(x =>
            {
                Debug.Assert(x.xPos != null, "x.xPos != null");
                Debug.Assert(x.mass != null, "x.mass != null");

                return new XPosValuePair((double) x.xPos, (double) x.mass);
            });
        }
        
    }
}
