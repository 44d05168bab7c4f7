using Prism.Mvvm;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.Models.UI
{
    /// <summary>
    /// A disc of the machine type offered in the disc selection, and whether it is picked.
    /// </summary>
    public class CustomDiscItem : BindableBase
    {
        private bool _isPicked;

        public CustomDiscItem(Disc disc)
        {
            this.disc = disc;
        }

        public Disc disc { get; }

        public string name => disc?.name;

        public bool isPicked
        {
            get => _isPicked;
            set => SetProperty(ref _isPicked, value);
        }
    }
}
