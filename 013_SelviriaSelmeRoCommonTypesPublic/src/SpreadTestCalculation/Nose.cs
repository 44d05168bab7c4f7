/*
 * Read-only result holding two NoseValue sequences, vkNose and firstMinVk. It also holds a maximum
 * working width and the slope and intercept of a line. Both sequences are stored as passed, by
 * reference.
 */
using System.Collections;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class Nose
    {
        public Nose(IEnumerable<NoseValue> vkNose, IEnumerable<NoseValue> firstMinVk,
            double maxWorkingWidth, double slope, double intercept)
        {
            this.vkNose = vkNose;
            this.firstMinVk = firstMinVk;
            this.maxWorkingWidth = maxWorkingWidth;
            this.slope = slope;
            this.intercept = intercept;
        }

        public double slope { get; }
        public double intercept { get; }
        public IEnumerable<NoseValue> vkNose { get; }
        public IEnumerable<NoseValue> firstMinVk { get; }
        public double maxWorkingWidth { get; }
    }
}
