/*
 * Builds a field-wide lateral distribution from measured spread tracks held as position–mass
 * pairs. Border tracks are shifted by distanceFirstToSecondLine. Schirm and dem tracks are shifted
 * by that plus distanceSchirmToSecondLine. normalstreuspur is repeated five times at multiples of
 * workWidth, alternately mirrored, and completeDistribution adds all of these with OverlaySum.
 * Every derived property is recomputed from the current settable values on each read, so set the
 * tracks and distances before reading.
 */
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public.Models
{
    public class LateralDistribution
    {
        /// <summary>
        /// Starts every track as an empty list so the derived properties yield empty results
        /// instead of failing when a track is never set.
        /// </summary>
        public LateralDistribution()
        {
            innerGrenzstreuspur = new List<XPosValuePair>();
            outerGrenzstreuspur = new List<XPosValuePair>();
            normalstreuspur = new List<XPosValuePair>();
            schirmStreuspur = new List<XPosValuePair>();
            demGrenzstreuspur = new List<XPosValuePair>();
        }

        //origin
        public IEnumerable<XPosValuePair> demGrenzstreuspur { get; set; }
        public IEnumerable<XPosValuePair> innerGrenzstreuspur { get; set; }
        public IEnumerable<XPosValuePair> outerGrenzstreuspur { get; set; }
        public IEnumerable<XPosValuePair> normalstreuspur { get; set; }
        public IEnumerable<XPosValuePair> schirmStreuspur { get; set; }

        public IEnumerable<XPosValuePair> innerGrenzStreuSpurFeld =>
            LateralDistributionHelper.Move(innerGrenzstreuspur, d => d + distanceFirstToSecondLine).ToList();

        public IEnumerable<XPosValuePair> outerGrenzStreuSpurFeld => 
            LateralDistributionHelper.Move(outerGrenzstreuspur, d => d + distanceFirstToSecondLine).ToList();

        public IEnumerable<XPosValuePair>
            schirmStreuspurFeld => LateralDistributionHelper
                .Move(schirmStreuspur, d => d + distanceFirstToSecondLine + distanceSchirmToSecondLine).ToList();

        public IEnumerable<XPosValuePair> demStreuspurFeld =>
            LateralDistributionHelper.Move(demGrenzstreuspur, d => d + distanceFirstToSecondLine + distanceSchirmToSecondLine).ToList();
    


        public IEnumerable<XPosValuePair> grenzStreuSpurFeld => outerGrenzStreuSpurFeld.OverlaySum(innerGrenzStreuSpurFeld);
        public IEnumerable<XPosValuePair> feldSpur1 => normalstreuspur.ToList();
        /// <summary>
        /// Mirrored, then shifted left by one width: a point at x = 3 with workWidth 24 lands at
        /// -27, while feldspur3 puts the same point at -45.
        /// </summary>
        public IEnumerable<XPosValuePair> feldSpur2 =>  normalstreuspur.Mirror().Move(d => d - workWidth).ToList();
        public IEnumerable<XPosValuePair> feldspur3 => normalstreuspur.Move(d => d - (workWidth * 2)).ToList();
        public IEnumerable<XPosValuePair> feldSpur4 => normalstreuspur.Mirror().Move(d => d - (workWidth * 3)).ToList();
        public IEnumerable<XPosValuePair> feldspur5 => normalstreuspur.Move(d => d - (workWidth * 4)).ToList();

        public double workWidth { get; set; }

        /// <summary>
        /// Masses combine only where xPos values are exactly equal, so positions that differ
        /// slightly stay separate points; the result is sorted by xPos.
        /// </summary>
        public IEnumerable<XPosValuePair> completeDistribution => grenzStreuSpurFeld
            .OverlaySum(feldSpur1)
            .OverlaySum(feldSpur2)
            .OverlaySum(feldspur3)
            .OverlaySum(feldSpur4)
            .OverlaySum(feldspur5)
            .OverlaySum(schirmStreuspurFeld)
            .OverlaySum(demStreuspurFeld)
            .ToList();


        public double distanceFirstToSecondLine { get; set; }
        public double distanceSchirmToSecondLine { get; set; }
    }


}
