/*
 * Pairs a value with a display color and text, defaulting to null, black and empty;
 * ValueRepresentationLookup is a list of such entries.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    public class ValueRepresentation
    {
        public object Value { get; set; } = null;
        public Color Color { get; set; } = Color.Black;
        public string Text { get; set; } = string.Empty;
    }

    public class ValueRepresentation<T> : ValueRepresentation
    {
        private T _value = default(T);
        public new T Value
        {
            get => _value;
            set
            {
                _value = value;
                // Mirrored into the base Value so code holding the non-generic type sees it;
                // writes through the base property do not update _value.
                base.Value = value;
            }
        }
        public ValueRepresentation() : base()
        {

        }
    }

    public class ValueRepresentationLookup : List<ValueRepresentation>
    {
        public ValueRepresentationLookup() : base()
        {
        }
    }
}
