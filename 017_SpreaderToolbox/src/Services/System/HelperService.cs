/*
 * Holds a static helper that picks the spread setting currently in force for a diary.
 */
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Helper;
using SpreaderToolbox.Synchronization;
using Xamarin.Essentials;
using DevicePlatform = Xamarin.Essentials.DevicePlatform;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.AppCenter.Crashes;

using SpreaderToolbox.Services.System;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies;
namespace SpreaderToolbox.Services.System
{
    public class HelperService
    {   
        public static SpreadSetting GetActualSpreadSetting(Diary d)
        {
            // The latest mobile test kit test wins. If it or its SpreadSetting is null, or the
            // diary has no such tests, the diary's initial setting is used; a null diary yields
            // null.
            if (d?.mobileTestKitTests != null && d.mobileTestKitTests.Count > 0)
                return d?.mobileTestKitTests?.Last()?.SpreadSetting ?? d?.initialSpreadSetting;

            return d?.initialSpreadSetting;
        }        
    }
}
