/*
 * Builds and maintains an EasyMix fertiliser blend and derives an initial spread setting from it.
 * The UI item list and Master.appFilterMixComponents are synced in both directions by
 * FillEasyMixItemList and FillMixComponent. PreCalculateMixData must run before
 * CreateInitialSpreadSetting, because that method reads easymixState.mixDatas and the Master
 * averages. After CalcOptSettings, the first MixData is treated as the optimal one and drives the
 * normal spreading. The remaining entries supply drop points and the boundary (TS) settings. All
 * public methods mutate the passed EasymixState in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.BasicCalculation;
using Selviria.SelmeRo.BasicCalculation.Public;
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.EasyMix;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using MongoDB.Bson;
using SpreaderToolbox.Extensions.ListExtensions;
using SpreaderToolbox.Models.State;
using static Selmero.Dotnet.CalibrationFactorCalculation.Data.CalibrationFactorFunctions;

namespace SpreaderToolbox.Services.EasyMix
{
    public class EasyMixService: IEasyMixService
    {
        /// <summary>
        /// These three keys are both the switch cases in GenerateBoundarySpreadSetting and the type
        /// value stored on each boundary setting.
        /// </summary>
        public const string BOUNDARY_RAND = "randstreuen";
        public const string BOUNDARY_GRENZ = "grenzstreuen";
        public const string BOUNDARY_GRABEN = "grenzgrabenstreuen";
        /// <summary>
        /// Widens the 95% throwing width before it goes into the boundary calculation.
        /// </summary>
        private const Double THROWINGWIDTHMULTIPLICATOR = 1.5;

        public void AddEasyMixItem(EasymixState easymixState, AppFilterElement appFilterElement, Action callBack)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasymixState cannot be null");
            }

            if (appFilterElement == null)
            {
                throw new NullReferenceException("AppFilterElement cannot be null");
            }

            // The overall percentage updater is handed to the list so it can be recalculated
            // whenever the item's amount changes. The callback runs only after the item has been
            // added.
            EasyMixListItemListExtension.AddItem(easymixState.easyMixListItems, appFilterElement, easymixState.UpdateOverallPercentage);

            callBack();
        }

        public void DeleteEasyMixItem(EasymixState easymixState, AppFilterElement appFilterElement, Action callBack)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasymixState cannot be null");
            }

            if (appFilterElement == null)
            {
                throw new NullReferenceException("AppFilterElement cannot be null");
            }

            EasyMixListItemListExtension.DeleteItem(easymixState.easyMixListItems, appFilterElement);

            callBack();
        }

        public void FillEasyMixItemList(EasymixState easymixState)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasymixState cannot be null");
            }

            // Replaces the list outright, dropping any unsaved UI edits.
            // Master.appFilterMixComponents must be non-null here, or the loop throws.
            easymixState.easyMixListItems = new List<Models.UI.EasyMixListItem>();

            foreach (var appFilterMixComponent in easymixState.Master.appFilterMixComponents)
            {
                easymixState.easyMixListItems.Add (new Models.UI.EasyMixListItem() { AppFilterElement = appFilterMixComponent, Amount=appFilterMixComponent.Amount, UpdateFullValue = easymixState.UpdateOverallPercentage });
            }

        }

        public void FillMixComponent(EasymixState easymixState)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasymixState cannot be null");
            }

            if(easymixState.Master.appFilterMixComponents == null)
            {
                // Creates the list on first use so that the Clear and Add calls below have a
                // target.
                easymixState.Master.appFilterMixComponents = new List<AppFilterMixComponent>();
            }

            easymixState.Master.appFilterMixComponents.Clear();

            foreach(var easyMixListItem in easymixState.easyMixListItems)
            {
                // An item with no amount is stored as amount 0.
                var FilterMixComponent = EasyMixFunctions.ToAppFilterMixComponent(easyMixListItem.AppFilterElement, easyMixListItem.Amount.GetValueOrDefault());
                easymixState.Master.appFilterMixComponents.Add(FilterMixComponent);
            }

        }


        public void PreCalculateMixData(EasymixState easymixState)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasymixState cannot be null");
            }

            // Stores the per-component results on the state, where CreateInitialSpreadSetting
            // later reads them.
            easymixState.mixDatas = EasyMixFunctions.CalculateThrowingWidths(easymixState.Master.appFilterMixComponents);

            // Null entries add value 0 with weight 0. FlowRate is weighted by percentage, while
            // the averages below are weighted by component amount; for example, amounts 70 and 30
            // weight their values 7:3.
            easymixState.Master.massAma = easymixState.mixDatas.AsEnumerable().WeightedAverage(v => v?.FlowRate??0, w => w?.Percentage??0);
            // Takes the shortest component throwing width. Min throws if mixDatas is empty.
            easymixState.Master.acWeite50 = easymixState.mixDatas.Min(x => x.ThrowingWidthSk);
            // A missing component value defaults to 1 here, unlike the other averages, which
            // default to 0.
            easymixState.Master.calFactor = easymixState.Master.appFilterMixComponents.WeightedAverage(v => v?.calFactor ?? 1, w => w?.Amount ?? 0);
            easymixState.Master.kdMittel = easymixState.Master.appFilterMixComponents.WeightedAverage(v => v?.kdMittel ?? 0, w => w?.Amount ?? 0);
            easymixState.Master.weight1L = easymixState.Master.appFilterMixComponents.WeightedAverage(v => v?.weight1L ?? 0, w => w?.Amount ?? 0);
        }

        public void PostInitializeEasymix(EasymixState easymixState, Disc disc, double workingWidth)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasyMixState cannot be null");
            }

            PreCalculateMixData(easymixState);
            // Only the drop points of the optimised list are kept on the state; the list itself is
            // discarded.
            List<MixData> mixDatas = EasyMixFunctions.CalcOptSettings(easymixState.mixDatas, disc, workingWidth);
            ExtractDropPoints(easymixState, mixDatas);
        }

        public SpreadSetting CreateInitialSpreadSetting(EasymixState easyMixState, Disc disc, double workingWidth, string settingMachineType, double applicationRate)
        {
            if (easyMixState == null)
            {
                throw new NullReferenceException("EasyMixState cannot be null");
            }

            // Uses the mixDatas stored by PreCalculateMixData, which must have run first.
            // ExtractDropPoints also ensures there are at least two entries, so the Skip(1) list
            // passed below is non-empty.
            List<MixData> mixDatas = EasyMixFunctions.CalcOptSettings(easyMixState.mixDatas, disc, workingWidth);
            ExtractDropPoints(easyMixState, mixDatas);

            if (mixDatas ==null || mixDatas.Count == 0)
            {
                throw new NullReferenceException("List of MixData cannot be null");
            }
            
            SpreadSetting spreadSetting = new SpreadSetting();

            spreadSetting.id = ObjectId.GenerateNewId().ToString();

            // Index 0 of the optimised list is the optimal setting; the rest feed the boundary
            // calculation.
            var optimalMixData = mixDatas[0];

            if (optimalMixData == null)
            {
                throw new NullReferenceException("optimalMixData cannot be null");
            }

            spreadSetting = CreateNormalSpreading(spreadSetting, easyMixState, optimalMixData, disc, workingWidth, settingMachineType);

            TsGrenzstreuen tsGrenzstreuen = CalculateTsGrenzstreuen(mixDatas.Skip(1).ToList(), spreadSetting, disc);

            // All three boundary settings reuse the normal spreading drop point, with a null drop
            // point becoming 0.
            spreadSetting.boundarySpreadSettings = new List<Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting>() 
            {
                GenerateBoundarySpreadSetting(tsGrenzstreuen, spreadSetting.normalSpreading.dropPoint.GetValueOrDefault(),BOUNDARY_RAND) ,
                GenerateBoundarySpreadSetting(tsGrenzstreuen, spreadSetting.normalSpreading.dropPoint.GetValueOrDefault(), BOUNDARY_GRENZ),
                GenerateBoundarySpreadSetting(tsGrenzstreuen, spreadSetting.normalSpreading.dropPoint.GetValueOrDefault(), BOUNDARY_GRABEN)
            };

            if(spreadSetting.boundarySpreadSettings.Any(x => x == null))
            {
                throw new NullReferenceException("boundarySpreadSettings Element cannot be null");
            }

            // Replaces the ZaTsFunc-derived factor set in CreateNormalSpreading, so the stored
            // value is the amount-weighted component average.
            spreadSetting.calFactor = easyMixState.Master.calFactor;

            spreadSetting.manualSliderPosition = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.ManualSliderPosition() { applicationRate = applicationRate, workingSpeed = 0, workingWidth = workingWidth };

            return spreadSetting;
        }


        /// <summary>
        /// Collects the drop points of every entry after the first that has a value. If none
        /// qualifies, for example when there is only one MixData, it throws EmptyException and
        /// leaves the state's dropPoints unchanged.
        /// </summary>
        public void ExtractDropPoints(EasymixState easymixState, List<MixData> mixDatas)
        {
            if (easymixState == null)
            {
                throw new NullReferenceException("EasymixState cannot be null");
            }

            if (mixDatas == null || mixDatas.Count == 0)
            {
                throw new NullReferenceException("List of MixData cannot be null");
            }

            List<Double> dropPoints = new List<Double>();

            foreach(var mixData in mixDatas)
            {
                if(mixDatas.IndexOf(mixData) != 0)
                {
                    if (mixData.DropPoint.HasValue)
                    {
                        dropPoints.Add(mixData.DropPoint.Value);
                    }
                }
            }

            if (dropPoints.Count == 0)
            {
                throw new SpreaderToolbox.Exceptions.EmptyException("List of double cannot be empty");
            }

            easymixState.dropPoints = dropPoints;
        }

        public SpreadSetting CreateNormalSpreading(SpreadSetting spreadSetting, EasymixState easyMixState, MixData optimalMixData, Disc disc, double workingWidth, String settingsMachineType)
        {
            Discs discs;
            // Strips "Auto" and spaces before the case-insensitive parse, so "Auto S1" becomes
            // "S1". If parsing fails, discs keeps its default enum value.
            global::System.Enum.TryParse<Discs>(disc.type.Replace("Auto", "").Replace(" ", ""), true, out discs);
            
            spreadSetting.disc = disc;
            spreadSetting.createdAt = DateTime.Now;
            spreadSetting.kdMittel = easyMixState.Master.kdMittel;
            spreadSetting.massAma = easyMixState.Master.massAma;
            spreadSetting.material = new Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Material() { name = easyMixState.Master.name };
            spreadSetting.machineTypes = new List<string>() { settingsMachineType }.Distinct().ToList();
            
            spreadSetting.spreaderType = "easymix";
            spreadSetting.workingWidth = workingWidth;
            spreadSetting.weight1L = easyMixState.Master.weight1L;
            // The drop point is clamped to 0..60 and otherwise truncated: 72.4 becomes 60, -3
            // becomes 0, and 35.7 becomes 35. The argus angle is the throwing angle times 10.
            spreadSetting.normalSpreading = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.NormalSpreading
            {
                discSpeed = optimalMixData.DiscSpeed is null? null:(int)optimalMixData.DiscSpeed,
                dropPoint = optimalMixData.DropPoint is null ? null : (optimalMixData.DropPoint < 0 ? 0 : (optimalMixData.DropPoint > 60 ? 60 : (int)optimalMixData.DropPoint)),
                throwingAngle50 = optimalMixData.ThrowingAngleSk,
                flightParameter = optimalMixData.ThrowingWidthSk,
                flightWidth50 = SkThrowingWidthCalculation.ToDisc(discs, (int)optimalMixData.DiscSpeed.GetValueOrDefault(), optimalMixData.ThrowingWidthSk),
                userHint = new List<string>(),
                argusAngle = optimalMixData.ThrowingAngle * 10
            };

            spreadSetting.referenceThrowingAngle50 = optimalMixData.ThrowingAngleSk;
            spreadSetting.referenceThrowingWidth50 = optimalMixData.ThrowingWidthSk;

            if(spreadSetting.massAma != null)
            {
                // Recomputed from massAma and rounded to two decimals; CreateInitialSpreadSetting
                // later overwrites this value.
                spreadSetting.calFactor = Math.Round(ZaTsFunc(spreadSetting.massAma!.Value), 2);
            }

            // This is a linear formula with a floor of -5. With working width 24 and flight width
            // 12, it gives 2 × 11.343 − 20.756 = 1.93. With width 12 and flight width 12, it gives
            // −9.413, which is raised to −5.
            var switchOffPoint = spreadSetting.workingWidth / spreadSetting.normalSpreading.flightWidth50 * 11.343 + -20.756;
            if(switchOffPoint < -5)
            {
                switchOffPoint = -5;
            }

            // With flight width 12 and working width 24, this gives 17.797 + 2.4665 + 2.4 ≈ 22.66.
            var switchOnPoint = spreadSetting.normalSpreading.flightWidth50 * 1.4831 + 2.4665 + (spreadSetting.workingWidth / 10);

            spreadSetting.normalSpreading.switchOnPoint = switchOnPoint;
            spreadSetting.normalSpreading.switchOffPoint = switchOffPoint;

            return spreadSetting;
        }

        /// <summary>
        /// The 95% throwing width is taken at the widest of the non-optimal entries and then
        /// multiplied by 1.5. The 50% angle is converted from the reference angle to the selected
        /// disc.
        /// </summary>
        public TsGrenzstreuen CalculateTsGrenzstreuen(List<MixData> mixDatas, SpreadSetting spreadSetting, Disc disc)
        {
            Discs discs;
            global::System.Enum.TryParse<Discs>(disc.type.Replace("Auto", "").Replace(" ", ""), true, out discs);

            double acWeite95 = SkThrowingWidthCalculation.ToDisc95(discs, spreadSetting.normalSpreading.discSpeed.GetValueOrDefault(), mixDatas.Max(x => x.ThrowingWidthSk)) * THROWINGWIDTHMULTIPLICATOR;
            double winkel50 = SkThrowingAngleCalculation.ToDisc(discs, spreadSetting.normalSpreading.discSpeed.GetValueOrDefault(), spreadSetting.referenceThrowingAngle50.GetValueOrDefault());

            TsGrenzstreuen tsGrenzstreuen = new TsGrenzstreuen(discs, spreadSetting.normalSpreading.discSpeed.GetValueOrDefault(), spreadSetting.workingWidth.GetValueOrDefault(), winkel50, acWeite95, spreadSetting.kdMittel.GetValueOrDefault());

            // If the edge (rand) setting would need a disc speed of 1000 or more, all three
            // boundary settings are recomputed from a fixed disc speed of 800.
            if (tsGrenzstreuen.randSetting.drehzahl >= 1000)
            {
                tsGrenzstreuen = new TsGrenzstreuen(discs, 800, spreadSetting.workingWidth.GetValueOrDefault(), winkel50, acWeite95, spreadSetting.kdMittel.GetValueOrDefault());
            }

            return tsGrenzstreuen;
        }

        /// <summary>
        /// Copies the TsGrenzstreuen results for the requested boundary type into a TsSystem. Disc
        /// speed and blade position are truncated to int. The quantity reduction is rounded to a
        /// whole number using Math.Round's default to-even rule, so 2.5 becomes 2.
        /// </summary>
        public Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting? GenerateBoundarySpreadSetting(TsGrenzstreuen tsGrenzstreuen ,int dropPoint, String boundarySpreading)
        {
            var boundarySpread = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting();

            switch(boundarySpreading)
            {
                case BOUNDARY_RAND:
                    boundarySpread.type = BOUNDARY_RAND;
                    boundarySpread.tsSystem = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.TsSystem()
                    {                      
                        dropPoint = dropPoint,
                        discSpeed = (int)tsGrenzstreuen.randSetting.drehzahl,
                        tsBladeType = tsGrenzstreuen.randSetting.teleskop,
                        tsBladePosition = (int)tsGrenzstreuen.randSetting.positionTeleskop,
                        quantityReduction = Math.Round(tsGrenzstreuen.randSetting.mengenreduzierung, 0)
                    };

                    return boundarySpread;

                case BOUNDARY_GRENZ:

                    boundarySpread.type = BOUNDARY_GRENZ;
                    boundarySpread.tsSystem = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.TsSystem()
                    {
                        dropPoint = dropPoint,
                        discSpeed = (int)tsGrenzstreuen.grenzSetting.drehzahl,
                        tsBladeType = tsGrenzstreuen.grenzSetting.teleskop,
                        tsBladePosition = (int)tsGrenzstreuen.grenzSetting.positionTeleskop,
                        quantityReduction = Math.Round(tsGrenzstreuen.grenzSetting.mengenreduzierung, 0)
                    };

                    return boundarySpread;

                case BOUNDARY_GRABEN:

                    boundarySpread.type = BOUNDARY_GRABEN;
                    boundarySpread.tsSystem = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.TsSystem()
                    {
                        dropPoint = dropPoint,
                        discSpeed = (int)tsGrenzstreuen.grabenSetting.drehzahl,
                        tsBladeType = tsGrenzstreuen.grabenSetting.teleskop,
                        tsBladePosition = (int)tsGrenzstreuen.grabenSetting.positionTeleskop,
                        quantityReduction = Math.Round(tsGrenzstreuen.grabenSetting.mengenreduzierung, 0)
                    };

                    return boundarySpread;
                default:
                    // Any type other than the three constants yields null.
                    return null;
            }
        }
    }
}
