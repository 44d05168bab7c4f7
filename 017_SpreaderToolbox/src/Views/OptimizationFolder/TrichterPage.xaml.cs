/*
 * Keeps four pairs of stacked boxes on the page in sync with four nullable numbers on the view
 * model. Whenever the binding context changes, the page moves its property-change subscription to
 * the new view model. Each change to one of the four values is turned into a height for the upper
 * box, and the lower box gets what is left of a fixed 90-unit total.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.OptimizationFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Optimization)]
    public partial class TrichterPage : BaseContentPage
    {
        /// <summary>
        /// Typed copy of the binding context; null when the context is not a TrichterPageViewModel,
        /// in which case no box heights are updated.
        /// </summary>
        private TrichterPageViewModel vm;

        public TrichterPage()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The previous view model is unsubscribed; only a non-null TrichterPageViewModel
            // context is subscribed.
            if (propertyName == "BindingContext")
            {
                if (vm != null)
                {
                    vm.PropertyChanged -= VmOnPropertyChanged;
                }

                vm = BindingContext as TrichterPageViewModel;

                if (vm != null)
                {
                    vm.PropertyChanged += VmOnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Property names are matched as literal strings, so a renamed view model property stops
        /// its box pair from updating without any error.
        /// </summary>
        private void VmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "wert1":
                    var heightWert1 = TextChanged(vm.wert1);
                    // Upper and lower heights always add up to 90; for example, wert1 = 10 gives
                    // an upper height of 36 and a lower height of 54.
                    var testheight = 90 - heightWert1;

                    boxLower1.HeightRequest = testheight;
                    boxUpper1.HeightRequest = heightWert1;
                    break;

                case "wert2":

                    var heightWert2 = TextChanged(vm.wert2);
                    var testheight1 = 90 - heightWert2;

                    boxLower2.HeightRequest = testheight1;
                    boxUpper2.HeightRequest = heightWert2;

                    break;

                case "wert3":

                    var heightWert3 = TextChanged(vm.wert3);
                    var testheight2 = 90 - heightWert3;

                    boxLower3.HeightRequest = testheight2;
                    boxUpper3.HeightRequest = heightWert3;

                    break;

                case "wert4":

                    var heightWert4 = TextChanged(vm.wert4);
                    var testheight3 = 90 - heightWert4;

                    boxLower4.HeightRequest = testheight3;
                    boxUpper4.HeightRequest = heightWert4;

                    break;
            }
        }

        /// <summary>
        /// Null counts as 0 and gives 90, values above 17 are capped at 17, and each unit takes 5.4
        /// off 90.
        /// </summary>
        private double TextChanged(double? value)
        {
            var result = 0.0;
            var maxwert = 90.0;

            try
            {
                result = value.GetValueOrDefault();

                if (result > 17)
                {
                    result = 17;
                }

                return maxwert - (result / 10 * maxwert * 0.6);
            }
            catch
            {
                return 0;
            }
        }
    }
}
