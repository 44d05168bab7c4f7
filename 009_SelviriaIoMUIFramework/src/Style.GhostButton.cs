/*
 * Defines a Xamarin.Forms resource dictionary that loads its declared resources when constructed.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework {
    public partial class StyleGhostButton : ResourceDictionary {
        public StyleGhostButton() {
            InitializeComponent();
        }
    }
}
