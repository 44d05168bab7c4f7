/*
 * Builds an AutoMapper mapper that turns stored diary, machine profile, material favorite and
 * spread setting records into the app's model types. CreateMapper gathers the four extension
 * methods below into a single configuration, and each of them adds one source-to-target map with
 * its own member rules. The returned mapper can therefore convert any of these four source types.
 * The diary map flattens values from the diary's material favorite, machine profile and spread
 * settings into one model, with fallbacks where those values are empty or missing.
 */
using AutoMapper;
using SpreaderToolbox.Models.DiaryModels;
using System;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ProductDatabase.Models;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Mapping
{
    public static class MapperSetup
    {
        /// <summary>
        /// Each call builds a new configuration and a new mapper from it.
        /// </summary>
        public static IMapper CreateMapper()
        {
            var mapperConfig = new MapperConfiguration(config =>
            {
                config.CreateDiaryModelMap();
                config.CreateMachineProfileModelMap();
                config.CreateMaterialFavoritesMap();
                config.CreateSpreadSettingMap();
            });
            return mapperConfig.CreateMapper();
        }

        public static void CreateDiaryModelMap(this IMapperConfigurationExpression expression)
        {
            // The material name prefers the user's custom name when it is non-empty: a custom name
            // "My mix" over a name "Urea" gives "My mix", while an empty or null custom name gives
            // "Urea". The material fields are all read through materialFavorite.appFilterElement.
            expression.CreateMap<Diary, DiaryModel>()
                .ForMember(target => target.DiaryId, opt => opt.MapFrom(source => source.id))
                .ForMember(target => target.DiaryGuid, opt => opt.MapFrom(source => source.guid))
                .ForMember(target => target.MaterialName, opt => opt.MapFrom(source => !string.IsNullOrEmpty(source.materialFavorite.appFilterElement.customname) ? source.materialFavorite.appFilterElement.customname : source.materialFavorite.appFilterElement.name))
                .ForMember(target => target.MaterialSearchName, opt => opt.MapFrom(source => source.materialFavorite.appFilterElement.searchName))
                .ForMember(target => target.MaterialType, opt => opt.MapFrom(source => source.materialFavorite.appFilterElement.materialType))
                .ForMember(target => target.MaterialImageName, opt => opt.MapFrom(source => source.materialFavorite.appFilterElement.imageName))
                .ForMember(target => target.CreatedAt, opt => opt.MapFrom(source => source.createdAt))
                .ForMember(target => target.LastUsed, opt => opt.MapFrom(source => source.lastUsage))
                .ForMember(target => target.MeasurementSystem, opt => opt.MapFrom((source, target) =>
                {
                    // The unit type is compared with the enum name "Metric" while ignoring case,
                    // so "metric" or "METRIC" gives Metric. Any other text, a null unit type or a
                    // missing machine profile gives Imperial.
                    if (string.Equals(source.machineProfile?.unitType, MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return MeasurementSystem.Metric;
                    }
                    else 
                    {
                        return MeasurementSystem.Imperial;
                    }
                }))
                .ForMember(target => target.IsArgusXtActivated, opt => opt.MapFrom((source, target) =>
                {
                    // A missing machine profile, spreader or configuration gives null.
                    return source.machineProfile?.spreader?.configuration?.argusXt;
                }))
                .ForMember(target => target.TestDescription, opt => opt.MapFrom((source, target) =>
                {
                    return source.testDescription;
                }))
                .ForMember(target => target.SpreadVolume, opt => opt.MapFrom((source, target) =>
                {
                    // The rate is taken from the current settings' manual slider first, then from
                    // the diary's stored volume, and is 0 when both are null. For example, a null
                    // slider rate with a stored volume of 150 gives 150.
                    var currentSettings = source.GetCurrentSpreadSettings();
                    return currentSettings.manualSliderPosition?.applicationRate ?? source.spreadVolumne ?? 0;
                }))
                .ForMember(target => target.InitialSpreadSetting, opt => opt.MapFrom(source => source.initialSpreadSetting))
                .ForMember(target => target.CurrentSpreadSetting, opt => opt.MapFrom(source => source.GetCurrentSpreadSettings()))
                .ForMember(target => target.MachineProfile, opt => opt.MapFrom((source, target) =>
                {
                    return source.machineProfile;
                }));

        }

        public static void CreateMachineProfileModelMap(this IMapperConfigurationExpression expression)
        {
            // Only Id and Name have explicit rules here; the model's other members are left to
            // AutoMapper's matching by member name.
            expression.CreateMap<Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile, MachineProfileModel>()
                .ForMember(target => target.Id, opt => opt.MapFrom(source => source.id))
                .ForMember(target => target.Name, opt => opt.MapFrom((source, target) =>
                {
                    // An unnamed spreader is shown by its machine type instead; a missing spreader
                    // gives null.
                    return string.IsNullOrEmpty(source.spreader?.name) ? source.spreader?.machineType : source.spreader.name;
                }));
        }

        public static void CreateMaterialFavoritesMap(this IMapperConfigurationExpression expression)
        {
            expression.CreateMap<Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies.MaterialFavorite, MaterialFavoriteModel>()
                .ForMember(target => target.IsInvalid, opt => opt.MapFrom(source => source.isInvalid))
                .ForMember(target => target.MaterialName, opt => opt.MapFrom((source, target) =>
                {
                    // This uses the same rule as the diary map's MaterialName, so a favorite shows
                    // the same name as a diary built from it.
                    return !string.IsNullOrEmpty(source.appFilterElement.customname) ? source.appFilterElement.customname : source.appFilterElement.name;
                }))
                .ForMember(target => target.MaterialType, opt => opt.MapFrom(source => source.appFilterElement.materialType))
                .ForMember(target => target.SampleType, opt => opt.MapFrom(source => source.appFilterElement.sampleType))
                .ForMember(target => target.Country, opt => opt.MapFrom(source => source.appFilterElement.country))
                .ForMember(target => target.HasStar, opt => opt.MapFrom(source => source.hasStar));
        }

        public static void CreateSpreadSettingMap(this IMapperConfigurationExpression expression)
        {
            // A missing working width becomes 0 rather than null. The disc name and the
            // application rate are read from the nested disc and manual slider position objects.
            expression.CreateMap<Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSetting, SpreadSettingModel>()
                .ForMember(target => target.WorkingWidth, opt => opt.MapFrom(source => source.workingWidth ?? 0))
                .ForMember(target => target.DiscName, opt => opt.MapFrom(source => source.disc.name))
                .ForMember(target => target.SpreadVolume, opt => opt.MapFrom(source => source.manualSliderPosition.applicationRate));

        }
    }

}
