/*
 * Groups the contents of an app data update. It carries create, update and delete sets for
 * material tests (obsolete) and spread settings. It also carries plain lists of material-test
 * usages, app filter elements, slider position factors and translations. Any of these lists can be
 * null when a sender leaves it unset.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.System;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync
{
    public class AppDataUpdateDeliveryPayload
    {
        [global::System.Obsolete]
        public CollectionUpdateObject<MaterialTest> materialTests { get; set; }
        public CollectionUpdateObject<SpreadSetting> spreadSettings { get; set; }

        public List<UsedWith> materialTestUses { get; set; }
        public List<AppFilterElement> appFilterElements { get; set; }

        public List<SliderPositionFactor> sliderPositionFactors { get; set; }

        public List<Translation> translations { get; set; }
    }
}
