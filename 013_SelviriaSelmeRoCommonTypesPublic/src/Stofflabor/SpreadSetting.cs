/*
 * A data record for a spread setting that JSON can serialize and that names its own storage
 * collection. Its publication timestamps go through a custom date converter. Its equality rests on
 * the inherited id together with spreadSettingId. When either side has no id, equality and hashing
 * fall back to the base class.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using Newtonsoft.Json;
using BoundarySpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class SpreadSetting : GeneralHeader
    {
        /// <summary>
        /// Optional numeric key that collectionId reports as this record's collection id.
        /// </summary>
        public int? spreadSettingId { get; set; }

        /// <summary>
        /// Like publishedPublic and publishedCustomer, this date is read and written through
        /// ESDateTimeConverter instead of the default JSON date handling.
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedAt { get; set; }
        public string spreaderType { get; set; }
        public Disc disc { get; set; }
        public double? workingWidth { get; set; }
        public double? coefficientOfVariation { get; set; }
        public double? coefficientOfVariationBoundary { get; set; }
        public double? amountOverBorder { get; set; }
        public double? calFactor { get; set; }
        public Material material { get; set; }
        public List<string> machineTypes { get; set; }
        public List<DbRef> sources { get; set; }
        public DbRef materialTest { get; set; }
        public NormalSpreading normalSpreading { get; set; }
        public List<BoundarySpreadSetting> boundarySpreadSettings { get; set; }
        public List<string> countriesIncludeOnly { get; set; }
        public List<string> countriesExcluded { get; set; }
        public UsableFor usableFor { get; set; }
        public double? kdMittel { get; set; }
        public double? weight1L { get; set; }
        public double? massAma { get; set; }
        public string image { get; set; }
        public double? referenceThrowingWidth50 { get; set; }
        public double? referenceThrowingAngle50 { get; set; }
        public SliderPositionFunctionDescription sliderPositionFunctionDescription { get; set; }
        public List<string> files { get; set; }
        public List<Rating> rating { get; set; }
        public string token { get; set; }
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedPublic { get; set; }
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedCustomer { get; set; }
        public DbRef spreadSettingExtension { get; set; }
        public Argus argus { get; set; }
        public List<DbRef> publishedVia { get; set; }
        public bool? isPublic { get; set; }
        public List<string> countriesExcludedByDataSheet { get; set; }
        public List<string> countriesIncludedOnlyByDataSheet { get; set; }
        public ManualSliderPosition manualSliderPosition { get; set; }

        /// <summary>
        /// Fixed collection name that this type reports through the base class's override.
        /// </summary>
        public override string collection => "spreadSetting";
        public override int? collectionId => spreadSettingId;

        /// <summary>
        /// A null or any object that is not a SpreadSetting reaches the private overload as null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as SpreadSetting);
        }

        /// <summary>
        /// When id is non-empty, the hash comes only from id. Equal records with ids must share the
        /// same id, so they also get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return string.IsNullOrEmpty(id) ? base.GetHashCode() : id.GetHashCode();
        }

        /// <summary>
        /// If either id is null or empty, including when the argument is null, the base comparison
        /// decides. Otherwise both the id strings and the spreadSettingId values must match. For
        /// example, ids "a" and "a" with spreadSettingIds 5 and 6 are not equal, and ids "a" and
        /// "a" with null and null are equal.
        /// </summary>
        private bool Equals(SpreadSetting spreadSetting)
        {
            return string.IsNullOrEmpty(id) || string.IsNullOrEmpty(spreadSetting?.id)
                ? base.Equals(spreadSetting)
                : spreadSetting?.id.Equals(id) == true
                && spreadSetting.spreadSettingId == spreadSettingId;
        }
    }
}
