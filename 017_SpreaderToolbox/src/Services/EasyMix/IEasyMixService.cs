/*
 * Easymix computation contract in which every method works on an EasymixState passed in by the
 * caller. It covers adding and deleting items, filling item lists and mix components,
 * pre-calculating mix data and extracting drop points. It also builds SpreadSetting results from
 * disc, working width and machine type.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.EasyMix;
using SpreaderToolbox.Models.State;

namespace SpreaderToolbox.Services.EasyMix
{
    public interface IEasyMixService
    {
        /// <summary>
        /// Add and Delete both take a caller-supplied Action callBack along with the changed
        /// element.
        /// </summary>
        void AddEasyMixItem(EasymixState easymixState,
            AppFilterElement appFilterElement, Action callBack);

        void DeleteEasyMixItem(EasymixState easymixState,
            AppFilterElement appFilterElement, Action callBack);

        void FillEasyMixItemList(EasymixState easymixState);
        void FillMixComponent(EasymixState easymixState);
        void PreCalculateMixData(EasymixState easymixState);

        /// <summary>
        /// This one builds a setting from disc, working width, machine type string and application
        /// rate. CreateNormalSpreading instead starts from an existing SpreadSetting and an optimal
        /// MixData.
        /// </summary>
        SpreadSetting CreateInitialSpreadSetting(EasymixState easyMixState,
            Disc disc, double workingWidth, string settingMachineType, double spplicationRate);

        void ExtractDropPoints(EasymixState easymixState, List<MixData> mixDatas);

        void PostInitializeEasymix(EasymixState easymixState, Disc disc,
            double workingWidth);

        public SpreadSetting CreateNormalSpreading(SpreadSetting spreadSetting, 
            EasymixState easyMixState, MixData optimalMixData, Disc disc, double workingWidth, string settingsMachineType);
    }
}
