/*
 * Builds per-component spread data for a mix and derives disc settings from it. Mix components are
 * first copied from filter elements by reflection. CalculateThrowingWidths then turns each
 * complete component into a MixData holding its flow rate, bulk density, diameter, the mix-wide
 * throwing angle and a computed throwing width. CalcOptSettings takes that list and picks a single
 * disc speed. It returns a summary entry followed by one entry per component, each with its own
 * throwing angle and drop point.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using System;
using System.Collections.Generic;
using System.Linq;
using Statistic = Selviria.SelmeRo.BasicCalculation.Public.Statistic;

namespace Selviria.SelmeRo.EasyMix
{
    public static class EasyMixFunctions {

        /// <summary>
        /// A single calculator instance shared by both CalculateThrowingWidths overloads.
        /// </summary>
        private static ThrowingWidthCalculation ThrowingWidthCalculation = new ThrowingWidthCalculation();

        /// <summary>
        /// Copies every public property of the element's runtime type onto a same-named settable
        /// property of a new mix component, then sets Amount; a null element yields null rather
        /// than an empty component.
        /// </summary>
        public static AppFilterMixComponent ToAppFilterMixComponent(this AppFilterElement appFilterElement, double amount)
        {
            var appFilterMixComponent = new AppFilterMixComponent();
            if (appFilterElement != null) {
                //transfer properties
                var appFilterElementObjProps = appFilterElement.GetType().GetProperties();
                foreach (var propInfo in appFilterElementObjProps)
                {
                    // Properties with no counterpart on AppFilterMixComponent, or no setter there,
                    // are skipped; a counterpart of an incompatible type makes SetValue throw.
                    var dest = appFilterMixComponent.GetType().GetProperty(propInfo.Name);
                    if (dest?.SetMethod != null) {
                        dest.SetValue(appFilterMixComponent, propInfo.GetValue(appFilterElement));
                    }
                }

                // Set after the copy so the passed amount wins over any Amount copied from the
                // element.
                appFilterMixComponent.Amount = amount;
                return appFilterMixComponent;
            }
            return null;
        }

        /// <summary>
        /// The throwing angle is averaged once over the whole mix, weighted by Amount, and that one
        /// value goes into every returned entry. A component without acWinkel50 is left out of the
        /// average but can still get an entry.
        /// </summary>
        public static List<MixData> CalculateThrowingWidths(List<AppFilterMixComponent> mixComponents) {
            var saveMixData = new List<MixData>();
            //average Skoft50
            var averageSkoft50 = Statistic.WeightedAverage(mixComponents.Where(v => v?.acWinkel50 != null), v => v.acWinkel50, w => w.Amount);

            // Null components, and those missing kdMittel, weight1L or massAma, are skipped, so
            // the result can be shorter than the input.
            foreach (var mixComponent in mixComponents)
            {
                //find every needed value
                var averageKdMittel = mixComponent?.kdMittel;
                // mixComponent cannot be null past the checks below, because a null component
                // makes these values null and is skipped; a null Amount becomes Percentage 0.
                var averageWeight1L = mixComponent?.weight1L;
                var averageMassAma = mixComponent?.massAma;
                // If the weighted average is null, every iteration continues and the result is
                // empty.
                if (averageSkoft50 is null) { continue; }
                if (averageKdMittel is null) { continue; }
                if (averageWeight1L is null) { continue; }
                if (averageMassAma is null) { continue; }
                //calculate Skw
                double ThrowingWidthSk = ThrowingWidthCalculation.CalcThrowingWidth((double)averageSkoft50, (double)averageKdMittel, (double)averageWeight1L, (double)averageMassAma);
                //save all needed values for further calculations
                saveMixData.Add(new MixData()
                {
                    FlowRate = (double)averageMassAma,
                    BulkDensity = (double)averageWeight1L,
                    Diameter = (double)averageKdMittel,
                    ThrowingAngleSk = (double)averageSkoft50,
                    ThrowingWidthSk = ThrowingWidthSk,
                    Percentage = mixComponent.Amount ?? 0,
                    Name = mixComponent?.name
            });
            }
            return saveMixData;

        }


        /// <summary>
        /// Same steps as the AppFilterMixComponent overload, but values are read through
        /// materialTestObj.materialTestResult, weights come from percentage and the name from the
        /// supply row's material.
        /// </summary>
        [Obsolete]
        public static List<MixData> CalculateThrowingWidths(List<FullMixComponent> mixComponents)
        {
            var saveMixData = new List<MixData>();
            //average Skoft50
            var averageSkoft50 = Statistic.WeightedAverage(mixComponents.Where(v => v?.materialTestObj?.materialTestResult?.acWinkel50 != null), v => v.materialTestObj.materialTestResult.acWinkel50, w => w.percentage);
            

            foreach (var mixComponent in mixComponents)
            {
                //find every needed value
                var averageKdMittel = mixComponent?.materialTestObj?.materialTestResult?.kdMittel;
                var averageWeight1L = mixComponent?.materialTestObj?.materialTestResult?.weight1L;
                var averageMassAma = mixComponent?.materialTestObj?.materialTestResult?.massAma;
                if (averageSkoft50 is null) { continue; }
                if (averageKdMittel is null) { continue; }
                if (averageWeight1L is null) { continue; }
                if (averageMassAma is null) { continue; }
                //calculate Skw
                double ThrowingWidthSk = ThrowingWidthCalculation.CalcThrowingWidth((double)averageSkoft50, (double)averageKdMittel, (double)averageWeight1L, (double)averageMassAma);
                //save all needed values for further calculations
                saveMixData.Add(new MixData()
                {
                    FlowRate = (double)averageMassAma,
                    BulkDensity = (double)averageWeight1L,
                    Diameter = (double)averageKdMittel,
                    ThrowingAngleSk = (double)averageSkoft50,
                    ThrowingWidthSk = ThrowingWidthSk,
                    Percentage= mixComponent.percentage??0,
                    Name = mixComponent.materialTestObj?.supplyRow?.material?.name
                });
            }
            return saveMixData;
        }

        /// <summary>
        /// Returns an empty list when the disc type cannot be parsed; otherwise the first entry is
        /// the "complete" summary and the rest follow mixDatas in order. An empty mixDatas makes
        /// First() throw.
        /// </summary>
        public static List<MixData> CalcOptSettings(List<MixData> mixDatas, Disc disc, double workingWidth)
        {
            var saveMixDatas = new List<MixData>();
            
            // The setting is seeded with the first entry's ThrowingAngleSk, which from
            // CalculateThrowingWidths is the same mix-wide average in every entry, and with the
            // Percentage-weighted 0.5 percentile of the throwing widths.
            var goodSpreadSetting = new GoodSpreadSetting(mixDatas.First().ThrowingAngleSk, Statistic.Percentile(mixDatas, x => x.ThrowingWidthSk, y => y.Percentage, new[] { 0.5 })[0.5]);
            // Strips "Auto" and spaces before a case-insensitive parse, so a type such as "Auto X
            // Y" is tried as "XY".
            if (Enum.TryParse(disc.type.Replace("Auto", "").Replace(" ", ""), true, out Discs discEnum))
            {
                //complete
                var setting = goodSpreadSetting.GetSetting(discEnum, workingWidth);
                // The summary uses the weighted 0.5 percentile of each input field and Percentage
                // 1; its throwing angle and drop point come straight from the setting, not from
                // the per-component formula below.
                saveMixDatas.Add(new MixData()
                {
                    FlowRate =  Statistic.Percentile(mixDatas, x => x.FlowRate, y => y.Percentage, new[] { 0.5 })[0.5],
                    Diameter =  Statistic.Percentile(mixDatas, x => x.Diameter, y => y.Percentage, new[] { 0.5 })[0.5],
                    BulkDensity = Statistic.Percentile(mixDatas, x => x.BulkDensity, y => y.Percentage, new[] { 0.5 })[0.5],
                    Percentage = 1,
                    ThrowingWidthSk = Statistic.Percentile(mixDatas, x => x.ThrowingWidthSk, y => y.Percentage, new[] { 0.5 })[0.5],
                    ThrowingAngleSk = Statistic.Percentile(mixDatas, x => x.ThrowingAngleSk, y => y.Percentage, new[] { 0.5 })[0.5],
                    DiscSpeed = setting.discSpeed,
                    Name = "complete",
                    ThrowingAngle = setting.throwingAngle50,
                    DropPoint = setting.pe
                });
                foreach (var mixData in mixDatas)
                {
                    // Each component's Sk width and angle are converted to the chosen disc at the
                    // one disc speed shared by all entries.
                    var throwingWitdh = SkThrowingWidthCalculation.ToDisc(discEnum, setting.discSpeed, mixData.ThrowingWidthSk);
                    var throwingAngle = SkThrowingAngleCalculation.ToDisc(discEnum, setting.discSpeed, mixData.ThrowingAngleSk);
                    var point = GoodVk.CalcAww(discEnum, throwingWitdh, workingWidth);
                    // The point is clamped to at least 17; e.g. a computed 15 becomes 17, and with
                    // a converted throwing angle of 5 the drop point is 12.
                    point = point < 17 ? 17 : point;
                    // The stored ThrowingAngle receives this clamped point, while the converted
                    // throwing angle only enters through DropPoint.
                    var dropPoint = point - throwingAngle;
                    //Optimized
                    saveMixDatas.Add(new MixData()
                    {
                        FlowRate = mixData.FlowRate,
                        Diameter = mixData.Diameter,
                        BulkDensity = mixData.BulkDensity,
                        Percentage = mixData.Percentage,
                        ThrowingWidthSk = mixData.ThrowingWidthSk,
                        ThrowingAngleSk = mixData.ThrowingAngleSk,
                        DiscSpeed = setting.discSpeed,
                        Name=mixData.Name,
                        ThrowingAngle = point,
                        DropPoint = dropPoint 
                    });
                }
            }
            return saveMixDatas;
                
        }
    }

    /// <summary>
    /// Carries one mix component, or the mix summary, between the calculation steps; DiscSpeed,
    /// ThrowingAngle and DropPoint stay null until CalcOptSettings fills them.
    /// </summary>
    public class MixData
    {
        /// <summary>
        /// Each property is bound to the same camelCase name for Newtonsoft JSON and MongoDB BSON,
        /// so renaming a C# property leaves stored and serialized field names unchanged.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("throwingAngleSk")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("throwingAngleSk")]
        public double ThrowingAngleSk { get; set; }

        [Newtonsoft.Json.JsonProperty("throwingWidthSk")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("throwingWidthSk")]
        public double ThrowingWidthSk { get; set; }

        [Newtonsoft.Json.JsonProperty("diameter")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("diameter")]
        public double Diameter { get; set; }

        [Newtonsoft.Json.JsonProperty("bulkDensity")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("bulkDensity")]
        public double BulkDensity { get; set; }

        [Newtonsoft.Json.JsonProperty("flowRate")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("flowRate")]
        public double FlowRate { get; set; }

        [Newtonsoft.Json.JsonProperty("percentage")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("percentage")]
        public double Percentage { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("discSpeed")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("discSpeed")]
        public double? DiscSpeed { get; set; }

        [Newtonsoft.Json.JsonProperty("throwingAngle")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("throwingAngle")]
        public double? ThrowingAngle { get; set; }

        [Newtonsoft.Json.JsonProperty("dropPoint")]
        [MongoDB.Bson.Serialization.Attributes.BsonElement("dropPoint")]
        public double? DropPoint { get; set; }
    }
}
