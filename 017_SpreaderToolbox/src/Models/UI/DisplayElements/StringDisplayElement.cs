/*
 * Display element with free text and a separate number that are not kept in sync.
 */
namespace SpreaderToolbox.Models.UI.DisplayElements
{
    public class StringDisplayElement : IDisplayElement
    {
        public string DisplayValue { get; set; }
        public double Value { get; set; }

        public string Type { get; } = nameof(GetType);
    }
}
