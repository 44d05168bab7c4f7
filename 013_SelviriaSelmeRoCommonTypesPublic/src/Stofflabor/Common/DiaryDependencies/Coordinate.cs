/*
 * A nullable latitude and longitude pair, used as plain data.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;

public class Coordinate
{
    public double? latitude { get; set; }
    public double? longitude { get; set; }
}
