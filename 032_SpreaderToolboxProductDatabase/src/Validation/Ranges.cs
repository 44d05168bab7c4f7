/*
 * Named validation bounds for property values, passed to PropertiesBuilder.Add to reject
 * out-of-range inputs. Each getter builds a new Range on every access.
 */
namespace SpreaderToolbox.ProductDatabase.Validation
{
    public static class Ranges
    {
        public static Range DropPoint => new Range(0, 60);

        public static Range Speed => new Range(0.1m, 40);

        public static Range Argus => new Range(120, 450);

        public static Range DiscSpeed => new Range(400, 1000);

        public static Range DiscSpeedBoundary => new Range(50, 1000);

        public static Range SpreadAmount => new Range(0.01m, 4000);

        public static Range CalFactor => new Range(0.1m, 2);

        public static Range WorkingWidth => new Range(2, 60);

        public static Range FlightParameter => new Range(20, 300);

        public static Range QuantityRed => new Range(0, 100);

        public static Range VanePos => new Range(0, 100);

        public static Range LimiterHight => new Range(0, 100);

        /// <summary>
        /// The only range here with a negative bound.
        /// </summary>
        public static Range SwitchPoints => new Range(-1000m, 1000m);
    }
}
