/*
 * An Editor subclass with no members beyond an empty constructor.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

public class CustomEditor : Editor
{
    public CustomEditor()
    {
    }
}
