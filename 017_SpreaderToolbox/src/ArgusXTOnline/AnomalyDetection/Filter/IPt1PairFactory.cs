/*
 * Creates an IPt1Pair for a given step value.
 */
namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;

public interface IPt1PairFactory
{
    #region Methods

    IPt1Pair Create(double step);
    
    #endregion
}
