/*
 * Holds display state for a photo page with sixteen slots, where each slot starts with the text
 * "+" and a validity of null, and two properties return localized labels for the page.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Unity;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder;
using SpreaderToolbox.ViewModels.OptimizationFolder.Extensions;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.Extensions
{
    public class EasycheckPhotoPageExtension : BaseViewModel
    {
        public EasycheckPhotoPageExtension(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.isValid = new bool?[16];
        }
        /// <summary>
        /// Both arrays hold sixteen entries, and assigning either one replaces it without raising a
        /// change notification.
        /// </summary>
        public string[] texts { get; set; } = new[] { "+", "+", "+", "+", "+", "+", "+", "+", "+", "+", "+", "+", "+", "+", "+", "+" };
        public bool?[] isValid { get; set; }
        public string mattFotoText => Resx.AppResources.MattFoto;
        public string nextText => Resx.AppResources.Next;
    }
}
