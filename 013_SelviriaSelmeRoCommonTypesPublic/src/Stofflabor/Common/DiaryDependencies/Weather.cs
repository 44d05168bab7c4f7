/*
 * Weather at a Location from a named data source; each measurement is nullable, so a missing
 * reading stays null instead of 0.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies
{
    public class Weather
    {

         public Location location { get; set; }

        public string dataSource { get; set; }

        public double? windspeed { get; set; }

        public double? humidity { get; set; }

        public double? temperature { get; set; }

        public double? airPressure { get; set; }

        public double? dewPoint { get; set; }

    }
}
