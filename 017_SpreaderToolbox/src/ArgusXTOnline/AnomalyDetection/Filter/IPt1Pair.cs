/*
 * A width filter and an angle filter that are fed together and read back as filtered values.
 */
using Selviria.SelmeRo.BasicCalculation.Public;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;

public interface IPt1Pair
{
    #region Properties

    double WidthValue { get; }

    double AngleValue { get; }

    #endregion

    #region Methods

    void Initialize(double width, double angle);

    void Update(double width, double angle);

    #endregion

}
