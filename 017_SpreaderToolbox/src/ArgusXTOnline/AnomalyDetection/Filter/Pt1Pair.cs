/*
 * Keeps two library Pt1 filters side by side, one for width and one for angle, each built with 1.0
 * / step. Initialize replaces both filters and drops their filtered history. The constructor
 * starts them at zero.
 */
using Selviria.SelmeRo.BasicCalculation.Public;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;

public class Pt1Pair : IPt1Pair
{
    #region Fields

    private readonly double _step;

    private Pt1 _widthFilter;

    private Pt1 _angleFilter;

    #endregion

    #region Constructor

    public Pt1Pair(double step)
    {
        _step = step;
        Initialize(0.0, 0.0);
    }

    #endregion

    #region Properties

    public double WidthValue => _widthFilter.value;

    public double AngleValue => _angleFilter.value;

    #endregion

    #region Methods

    public void Initialize(double width, double angle)
    {
        // A step of 0 gives positive infinity here rather than an exception, because the division
        // is on doubles.
        _widthFilter = new(width, 1.0 / _step);
        _angleFilter = new(angle, 1.0 / _step);
    }

    public void Update(double width, double angle)
    {
        _widthFilter.Calc(width);
        _angleFilter.Calc(angle);
    }

    public override string ToString() =>
        string.Format("Width {0}, angle {1}", WidthValue, AngleValue);

    #endregion

}
