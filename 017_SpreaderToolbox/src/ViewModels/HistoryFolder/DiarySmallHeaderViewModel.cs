/*
 * Builds the header card for one diary: the material name as title, a material image loaded in the
 * background, and two rows of icon-labelled cells. The constructor fills Title and CellSpecs at
 * once from the mapped DiaryModel. It starts the image load without awaiting it, so Image stays
 * null until the load finishes and its property change reaches the binding. The raw Diary is kept
 * so the history page can match, select and navigate by it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using AutoMapper;
using Nito.AsyncEx;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models;

namespace SpreaderToolbox.ViewModels.HistoryFolder
{
    public class DiarySmallHeaderViewModel : Xamarin.CommunityToolkit.ObjectModel.ObservableObject
    {
        private readonly IImageFactory imageFactory;
        public Diary Diary { get; }

        /// <summary>
        /// Size and color applied to every icon-font glyph in the cells.
        /// </summary>
        private const int ICON_SIZE = 32;
        private static readonly Xamarin.Forms.Color ICON_COLOR = Colors.FontPrimary;

        private Xamarin.Forms.ImageSource image;

        public Xamarin.Forms.ImageSource Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }

        private string title = string.Empty;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        private IList<Row<CellSpecGridItemViewModel>> cellSpecs = new List<Row<CellSpecGridItemViewModel>>();

        public IList<Row<CellSpecGridItemViewModel>> CellSpecs
        {
            get => cellSpecs;
            set => SetProperty(ref cellSpecs, value);
        }

        public DiarySmallHeaderViewModel(IImageFactory imageFactory, Diary diary, SpreaderToolbox.Models.DiaryModels.DiaryModel diaryModel)
        {
            this.Diary = diary;
            this.imageFactory = imageFactory;
            this.Title = diaryModel.MaterialName;
            // Started without awaiting; Ignore observes the task, so a failing load leaves Image
            // unset instead of raising an unobserved exception.
            LoadImage(diaryModel.MaterialImageName).Ignore();
            InitCellSpecs(diaryModel);

        }

        private void InitCellSpecs(SpreaderToolbox.Models.DiaryModels.DiaryModel diaryModel)
        {
            // The Metric measurement system gets the WORKING_WIDTH_M glyph, and any other system
            // gets WORKING_WIDTH_M_FT.
            var workingWidthIcon = (diaryModel.MeasurementSystem == Unit_Conversion.Enums.MeasurementSystem.Metric) ? MySpreaderIcons.WORKING_WIDTH_M : MySpreaderIcons.WORKING_WIDTH_M_FT;
            // First row holds three cells: machine profile name, working width formatted with the
            // UI culture, and spread volume.
            this.CellSpecs = new List<Row<CellSpecGridItemViewModel>>
            {
                 new Row<CellSpecGridItemViewModel>(
                    new CellSpecGridItemViewModel(
                        diaryModel.MachineProfile.Name,
                        MySpreaderIcons.EQUIPMENT.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE)
                    ),
                    new CellSpecGridItemViewModel(
                        diaryModel.CurrentSpreadSetting.WorkingWidth.ToString(System.Globalization.CultureInfo.CurrentUICulture),
                        workingWidthIcon.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE)
                    ),
                    new CellSpecGridItemViewModel(
                        diaryModel.SpreadVolume.ToString(),
                            MySpreaderIcons.SPREAD_RATE.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE)
                    )
                    )
            };
            // Second row, appended to the list just built, shows the last use in the UI culture's
            // general short date and short time pattern ("g").
            this.CellSpecs.Add(
                new Row<CellSpecGridItemViewModel>(
                    new CellSpecGridItemViewModel(
                           diaryModel.LastUsed.ToString("g", System.Globalization.CultureInfo.CurrentUICulture),
                            MySpreaderIcons.SPREAD_HISTORY.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE)
                    )
                ));
        }

        private async Task LoadImage(string imagePath)
        {
            // Passes an EASYMIX icon-font source along with the path. Because of
            // ConfigureAwait(false), the assignment after the await need not run on the calling
            // thread.
            var image = await imageFactory.LoadMaterialImageAsync(imagePath, MySpreaderIcons.EASYMIX.ToIconFont("myspreader_iconfont", Colors.Primary, 38d)).ConfigureAwait(false);
            this.Image = image;
        }
    }
}
