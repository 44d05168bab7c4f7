/*
 * Bindable state for building a mix: drop points, mix data, list items and a spread setting, tied
 * to a master filter element. UpdateOverallPercentage recomputes each item's share of the total
 * amount. It then copies the item amounts back into the master's matching components on a
 * background task that nobody awaits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.EasyMix;
using MongoDB.Bson;
using Prism.Mvvm;
using SpreaderToolbox.Models.UI;

namespace SpreaderToolbox.Models.State
{
    public class EasymixState : BindableBase
    {
        private List<double> _dropPoints;
        private List<MixData> _mixDatas;
        private List<EasyMixListItem> _easyMixListItems;
        private SpreadSetting _spreadSetting;

        private AppFilterElement master;
        
        /// <summary>
        /// Without a master, this builds a new one with a fresh ObjectId, the given country, no
        /// components, the two listed machine types and an empty name. The three lists always start
        /// empty, and spreadSetting starts null.
        /// </summary>
        public EasymixState(AppFilterElement master = null, string country = "")
        {
            if (master != null)
            {
                this.master = master;
            }
            else
            {
                var easymixMaster = new AppFilterElement
                {
                    id = ObjectId.GenerateNewId().ToString(),
                    country = country,
                    appFilterMixComponents = new List<AppFilterMixComponent>(),
                    machineTypes = new List<string>() { "ZATS", "ZGTS" },
                    materialType = "Mischdünger",
                    name = ""
                };
                this.master = easymixMaster;
                
            }
            _mixDatas = new List<MixData>();
            _dropPoints = new List<double>();
            _easyMixListItems = new List<EasyMixListItem>();
        }


        public List<double> dropPoints
        {
            get => _dropPoints;
            set => SetProperty(ref _dropPoints, value);
        }
        
        public List<MixData> mixDatas
        {
            get => _mixDatas;
            set => SetProperty(ref _mixDatas, value);
        }

        public AppFilterElement Master
        {
            get => master;
            set => SetProperty(ref master, value);
        }
        
        public SpreadSetting spreadSetting
        {
            get => _spreadSetting;
            set => SetProperty(ref _spreadSetting, value);
        }
        
        public List<EasyMixListItem> easyMixListItems
        {
            get => _easyMixListItems;
            set => SetProperty(ref _easyMixListItems, value);
        }

        public void UpdateOverallPercentage()
        {
            // Null amounts count as 0 in the sum.
            var sum = easyMixListItems.Select(x => x.Amount.GetValueOrDefault()).Sum();

            foreach (var x in easyMixListItems)
            {
                // Uses nullable arithmetic, so an item with a null Amount gets a null percentage.
                // For example, amounts 30, 10 and null give a sum of 40 and percentages of 75, 25
                // and null.
                var d = x.Amount / sum;
                double dC = 100;
                x.PercentageOverall = d * dC;
            }
            // The task is not awaited, so this method returns before the master's amounts are
            // updated. Code that reads Master right afterwards may still see the old amounts.
            System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var amc in Master.appFilterMixComponents)
                {
                    // Pairs each master component with the first list item that has the same
                    // countryRelId. A component with no match keeps its amount, and a null item
                    // amount is written as 0.
                    var itemOrg = easyMixListItems
                        .Where(x => x.AppFilterElement.countryRelId.Equals(amc.countryRelId)).FirstOrDefault();
                    if (itemOrg != null)
                    {
                        amc.Amount = itemOrg.Amount.GetValueOrDefault();
                    }
                }
            });
        }
    }
}
