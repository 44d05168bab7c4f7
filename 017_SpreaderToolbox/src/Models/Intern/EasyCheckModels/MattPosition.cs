using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;

namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    /// <summary>
    /// One tray (mat) photographed for EasyCheck: its row and column, the image algorithm and the
    /// ids of the original and the processed image.
    /// </summary>
    public class MattPosition
    {
        public int row { get; set; }

        public int col { get; set; }

        public EasyCheckEnum.ImageAlg processongImageAlg { get; set; }

        public string guIdPicOrig { get; set; }

        public string guIdPicProc { get; set; }
    }
}
