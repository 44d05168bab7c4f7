/*
 * Holds a double for display as text rounded to one decimal with the "N1" format, so 3.14159 shows
 * as "3.1". Text written to DisplayValue updates Value when it parses.
 */
namespace SpreaderToolbox.Models.UI.DisplayElements
{
    public class DoubleDisplayElement: IDisplayElement
    {
        public string DisplayValue
        {
            get
            {
                return Value.ToString("N1");
            }

            set
            {
                // Text that fails to parse leaves Value unchanged. Both parsing and formatting use
                // the current culture.
                if (double.TryParse(value, out double result))
                {
                    Value = result;
                }
            }
        }
        public double Value { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is DoubleDisplayElement compare)) return false;

            return DisplayValue.Equals(compare.DisplayValue) && Value.Equals(compare.Value) && Type.Equals(compare.Type);
        }

        public string Type { get; } = nameof(GetType);
    }
}
