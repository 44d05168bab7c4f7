/*
 * Holds lateral distribution data: the spread-test curve, its summed curves overall, left and
 * right, a wide sum, and the mean and vk scalars. The constructor stores the sequences by
 * reference, so a lazy sequence passed in is enumerated again on each read.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class LateralDistribution
    {
        public LateralDistribution(IEnumerable<XPosValuePair> spreadTest, IEnumerable<XPosValuePair> spreadTestSum, IEnumerable<XPosValuePair> spreadTestSumLeft, IEnumerable<XPosValuePair> spreadTestSumRight, IEnumerable<XPosValuePair> wideSum, double mean, double vk)
        {
            this.spreadTestSumLeft = spreadTestSumLeft;
            this.spreadTestSumRight = spreadTestSumRight;
            this.spreadTest = spreadTest;
            this.spreadTestSum = spreadTestSum;
            this.wideSum = wideSum;
            this.mean = mean;
            this.vk = vk;
        }

        public IEnumerable<XPosValuePair> spreadTestSumLeft { get; }
        public IEnumerable<XPosValuePair> spreadTestSumRight { get; }
        public IEnumerable<XPosValuePair> spreadTest { get; }
        public IEnumerable<XPosValuePair> spreadTestSum { get; }
        public IEnumerable<XPosValuePair> wideSum { get; }
        /// <summary>
        /// Unlike the other members, mean has a public setter and can change after construction.
        /// </summary>
        public double mean { get; set; }
        public double vk { get; }
    }
}
