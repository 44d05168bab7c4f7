/*
 * Default IPt1PairFactory that returns a new Pt1Pair on each call.
 */
namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;

public class Pt1PairFactory : IPt1PairFactory
{
    #region Methods

    public IPt1Pair Create(double step) => new Pt1Pair(step);
    
    #endregion
}
