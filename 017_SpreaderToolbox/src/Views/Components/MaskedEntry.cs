using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    /// <summary>
    /// Entry behavior that fits typed characters into a mask: each X takes one typed character,
    /// any other mask character is inserted as it stands (e.g. "XX,XX" turns "1234" into "12,34").
    /// </summary>
    public class MaskedEntry : Behavior<Entry>
    {
        public string Mask { get; set; } = string.Empty;

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var masked = Apply(e.NewTextValue);
            // Setting Text raises TextChanged again. The second pass yields the same text, so this
            // check ends the loop.
            if (entry.Text != masked)
            {
                entry.Text = masked;
            }
        }

        public string Apply(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Mask))
            {
                return text;
            }

            // Literals are stripped from the input before refitting, so text that is already
            // masked is not masked twice. A typed character equal to a literal is dropped too.
            var literals = Mask.Where(c => c != 'X').ToHashSet();
            var typed = new string(text.Where(c => !literals.Contains(c)).ToArray());
            var result = new StringBuilder();
            var next = 0;
            foreach (var m in Mask)
            {
                // Stops at the end of the input, so no trailing literal is added. With "XX,XX",
                // "12" stays "12" and "12345" becomes "12,34".
                if (next >= typed.Length)
                {
                    break;
                }
                result.Append(m == 'X' ? typed[next++] : m);
            }
            return result.ToString();
        }
    }
}
