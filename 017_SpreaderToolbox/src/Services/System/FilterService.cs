/*
 * Filters a list of material tests for the search window, either by a text match or by nutrient
 * values within a tolerance. Each hit then becomes one (country relation, material test) pair per
 * country relation, and the pairs are regrouped by country. ExecuteSearch picks the path from the
 * mode string, and both paths run CreateOutputValue and then SortByCulture. The constructor starts
 * a background task that reads whether a language filter is on and, if so, which country value to
 * keep; CreateOutputValue reads those two fields. Any exception on the search path is logged and
 * turns into an empty result list.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.Services.System
{
    /// <summary>
    /// provides some filter methods for the search window
    /// </summary>
    public class FilterService : IFilterService
    {
        private readonly ILogger _logger;
        /// <summary>
        /// False until the background task in the constructor has loaded the stored flag; while it
        /// is false, CreateOutputValue keeps every country relation.
        /// </summary>
        private bool languageFilterActive;
        /// <summary>
        /// Country value compared, ignoring case, with each CountryRelation.country; it is only
        /// loaded when the flag is set.
        /// </summary>
        private string languageFilter;
        public FilterService(ILoggerFactory loggerFactory, IPropertyService propertyService)
        {
            _logger = loggerFactory.CreateLogger<FilterService>(this);
            // Runs off the calling thread so construction does not wait on the property store; the
            // task is discarded, so its result and any error in it are not observed here.
            _ = global::System.Threading.Tasks.Task.Run(async () => {
                languageFilterActive = propertyService.LoadBoolValue("language_filter_active");
                if (languageFilterActive)
                {
                    languageFilter = propertyService.LoadLanguageFilter();
                   
                }
            });
        }

        /// <summary>
        /// main method for starting the search method
        /// 
        /// calls the NameSeach and NutrientSearch method
        /// </summary>
        public List<KeyValuePair<CountryRelation, MaterialTest>> ExecuteSearch<T>(T userInput, List<MaterialTest> materialTestList, string mode) where T : class
        {
            // Because the whole switch is wrapped, any exception here ends as a logged error and
            // an empty list rather than reaching the caller. That covers an unknown mode, a null
            // list, or an input of the wrong type, which the as-casts turn into null and which may
            // then throw.
            try
            {
                switch (mode)
                {
                    // "name" expects a string and "nutrient" expects a Nutrient; the mode must
                    // match exactly, including case.
                    case "name":
                        return NameSearch(userInput as string, materialTestList);
                    case "nutrient":
                        return NutrientSearch(userInput as Nutrient, materialTestList);
                    default:
                        throw new Exception("Invalid Searchtype Input");
                }
            }
            catch (Exception e)
            {
                _logger.LogError($"Error occured inside ExecuteSearch : {e} with Message : {e.Message} and Stacktrace : {e.StackTrace}");
                return new List<KeyValuePair<CountryRelation, MaterialTest>>();
            }
        }

        /// <summary>
        /// searchmethod for name search
        /// collects all materialtest objects 
        /// filters out all materialtest objects in their materialtype, name and countryorigin variable contains the input value 
        /// </summary>
        private List<KeyValuePair<CountryRelation, MaterialTest>> NameSearch(string input, List<MaterialTest> materialTestList)
        {
            // A test matches when its material's countryOrigin or materialType contains the input,
            // or any country relation name does; string.Contains is ordinal and case-sensitive.
            // For example, "NPK" matches materialType "NPK 15-15-15" but "npk" does not. A null
            // link anywhere in the supplyRow-material chain makes that test fail the comparison
            // instead of throwing, because "== true" and "> 0" are false for null.
            var matches = materialTestList.Where(mt => mt.supplyRow?.material?.countryOrigin?.Contains(input) == true
                                              || mt.supplyRow?.material?.materialType?.Contains(input) == true
                                              || mt.supplyRow?.material?.countryRelations?.Where(cr => cr.name.Contains(input)).ToList().Count > 0).ToList();

            // Matches are expanded into per-country pairs first, because the grouping step works
            // on CountryRelation.country.
            return this.SortByCulture(this.CreateOutputValue(matches));
        }

        /// <summary>
        /// evaluates if all values are available and then moves on to remove every material(materialtest) which nutrientelements does not match the values after checking each nutrient value
        /// </summary>
        private List<KeyValuePair<CountryRelation, MaterialTest>> NutrientSearch(Nutrient input, List<MaterialTest> materialTestList)
        {
            // All six nutrient fields follow one rule: a null field in the input sets no
            // constraint; otherwise the material must have that field and lie within 0.9 of it.
            // Example: input n = 10 with p2o5 = null keeps a material with n = 10.5 whatever its
            // p2o5, but drops one with n = 11 or with no n. A null input makes the lambda throw,
            // which ExecuteSearch turns into an empty list.
            return this.SortByCulture(this.CreateOutputValue(materialTestList.Where(m => (input.n == null || m?.supplyRow?.material?.nutrient?.n != null && this.CheckNutrientPart((double) input.n, (double) m.supplyRow.material.nutrient.n))
                                                                        && (input.p2o5 == null || m?.supplyRow?.material?.nutrient?.p2o5 != null && this.CheckNutrientPart((double) input.p2o5, (double) m.supplyRow.material.nutrient.p2o5))
                                                                        && (input.k == null || m?.supplyRow?.material?.nutrient?.k != null && this.CheckNutrientPart((double) input.k, (double) m.supplyRow.material.nutrient.k))
                                                                        && (input.mgo == null || m?.supplyRow?.material?.nutrient?.mgo != null && this.CheckNutrientPart((double) input.mgo, (double) m.supplyRow.material.nutrient.mgo))
                                                                        && (input.s == null || m?.supplyRow?.material?.nutrient?.s != null && this.CheckNutrientPart((double) input.s, (double) m.supplyRow.material.nutrient.s))
                                                                        && (input.cao == null || m?.supplyRow?.material?.nutrient?.cao != null && this.CheckNutrientPart((double) input.cao, (double) m.supplyRow.material.nutrient.cao))).ToList()));
        }

        /// <summary>
        /// validation method for nutrientsearch. Checks if the searched nutrient values matches with the suitable material nutrient values in the database
        /// </summary>
        private bool CheckNutrientPart(double p1, double p2)
        {
            // Inclusive band of 0.9 on either side of the searched value, so p1 = 20 accepts p2
            // from about 19.1 to 20.9.
            return p1 + 0.9 >= p2 && p1 - 0.9 <= p2;
        }

        /// <summary>
        /// Groups the materialtest query results by the country of their countryrelation,
        /// in the order in which the countries first appear in the results.
        /// </summary>        
        private List<KeyValuePair<CountryRelation, MaterialTest>> SortByCulture(List<KeyValuePair<CountryRelation, MaterialTest>> matches)
        {
            List<KeyValuePair<CountryRelation, MaterialTest>> sortedList = new List<KeyValuePair<CountryRelation, MaterialTest>>();
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            string[] countryArrayIndexPosition;
            // Countries in the order they first appear; this order decides the order of the groups
            // in the returned list.
            var distinctCountryList = matches.Select((m) => { return m.Key.country; }).Distinct().ToList();
            var twoLetterIsoLanguageCode = currentCulture.TwoLetterISOLanguageName.ToLower();
            countryArrayIndexPosition = new string[distinctCountryList.Count];
            var indexListMatching = new string[distinctCountryList.Count, matches.Count];
            //Pos for global Language :     
            byte globalArraySize = 0;
            if (distinctCountryList.Contains("_en"))
                globalArraySize = 2;
            else if (distinctCountryList.Contains($"_{twoLetterIsoLanguageCode}"))
            {
                globalArraySize = 1;
            }
            for (int i = 0; i < distinctCountryList.Count; i++)
            {
                if (distinctCountryList[i].ToLower().Contains(twoLetterIsoLanguageCode))
                {
                    countryArrayIndexPosition[0] = distinctCountryList[i];
                }
                else if (distinctCountryList[i].ToLower().Contains("en") && !twoLetterIsoLanguageCode.Contains("en") && countryArrayIndexPosition.Length > 1)
                {
                    countryArrayIndexPosition[1] = distinctCountryList[i];
                }
                else if (globalArraySize < countryArrayIndexPosition.Length)
                {
                    countryArrayIndexPosition[globalArraySize] = distinctCountryList[i];
                    globalArraySize++;
                }
            }
            // Times only the grouping loop, and the elapsed milliseconds are written at error
            // level.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // For each country, collects every match whose country is a substring of it, keeping
            // the original order within a group. Matches in country order _de, _at, _de come back
            // as both _de pairs followed by the _at pair.
            foreach (var currentCountry in distinctCountryList)
            {
                foreach (var match in matches)
                {
                    if (currentCountry.Contains(match.Key.country))
                    {
                        sortedList.Add(match);
                    }
                }
            }
            stopwatch.Stop();
            _logger.LogError($"Time elapsed for searching : {stopwatch.ElapsedMilliseconds}");
            return sortedList;
        }

        /// <summary>
        /// created the KeyValuePair(CountryRelation, MaterialTest) object
        /// KeyValuePair contains every materialtest and its countryrelation. This is needed to access the suitable database entry for the selected materialtest that is supposed to be added to the diary
        /// </summary>
        private List<KeyValuePair<CountryRelation, MaterialTest>> CreateOutputValue(List<MaterialTest> materialTests)
        {
            List<KeyValuePair<CountryRelation, MaterialTest>> outputList = new List<KeyValuePair<CountryRelation, MaterialTest>>();
            // Each test adds one pair per country relation that passes the language filter, so a
            // test can appear several times or not at all; tests without country relations are
            // dropped. Example: relations _de and _at give one pair with an active _de filter, and
            // two pairs with the filter off.
            foreach (MaterialTest mt in materialTests)
            {
                if (mt.supplyRow?.material?.countryRelations?.Count > 0)
                {
                    foreach (CountryRelation cr in mt.supplyRow?.material?.countryRelations)
                    {
                        if (languageFilterActive)
                        {
                            // Exact match apart from letter case; relations for other countries
                            // are left out.
                            if (languageFilter.Equals(cr.country, StringComparison.OrdinalIgnoreCase))
                            {
                                outputList.Add(new KeyValuePair<CountryRelation, MaterialTest>(cr, mt));
                            }
                        }
                        else
                        {
                            outputList.Add(new KeyValuePair<CountryRelation, MaterialTest>(cr, mt));
                        }
                    }
                }
            }
            return outputList;
        }
    }
}
