/*
 * Plain data holder for a small material row: its image, a favorite model, a favorite record and a
 * QR flag, with no change notifications.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Models.DiaryModels;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomListItems
{
    public class SmallMaterialListItem
    {
        public ImageSource MaterialImage { get; set; }
        public MaterialFavoriteModel MaterialFavoriteModel { get; set; }
        public MaterialFavorite MaterialFavorite { get; set; }
        public bool HasQr { get; set; }
    }
}
