/*
 * List row for one AppFilterElement. Test id and name are read from the element and are null when
 * it is null; size and density are passed in. The constructor starts two background tasks that
 * await the supplied image tasks and then raise PropertyChanged on the main thread. Bindings
 * therefore first see null images and update as each task completes.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    public class MaterialListItem : BindableBase
    {
        public AppFilterElement appFilterElement => _element;
        public ImageSource materialImageSource { get; set; }
        public string materialTestId => _element?.materialTestId;
        public string materialName => _element?.name;
        public string MaterialSize { get; set; }
        public string MaterialDensity { get; set; }
        public ImageSource countrySource { get; private set; }
        public bool isLast { get; set; }

        private readonly AppFilterElement _element;

        public MaterialListItem(AppFilterElement element, Task<ImageSource> getImage, Task<ImageSource> countryImage, string materialSize, string materialDensity)
        {
            _element = element;

            Task.Run(async () =>
            {
                // A null task leaves the source null, but the change notification below is still
                // raised.
                if (countryImage != null)
                    countrySource = await countryImage;

                Device.BeginInvokeOnMainThread(() => { RaisePropertyChanged(nameof(countrySource)); });
            });

            Task.Run(async () =>
            {
                // If the image task faults, the await throws inside Task.Run and no notification
                // is raised.
                if (getImage != null)
                    materialImageSource = await getImage;

                Device.BeginInvokeOnMainThread(() => { RaisePropertyChanged(nameof(materialImageSource)); });

            });

            MaterialSize = materialSize;
            MaterialDensity = materialDensity;
        }
    }
}
