/*
 * Display element with a display string, a double value and a read-only type string.
 */
namespace SpreaderToolbox.Models.UI.DisplayElements
{
    public interface IDisplayElement
    {
        string DisplayValue { get; set; }

        double Value { get; set; }

        string Type { get; }
    }
}
