using System;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Models.DiaryModels
{
    /// <summary>
    /// A diary as the lists show it (mapped from the stored diary by MapperSetup).
    /// </summary>
    public class DiaryModel
    {
        public string DiaryId { get; set; }

        public string DiaryGuid { get; set; }

        public string MaterialName { get; set; }

        public string MaterialSearchName { get; set; }

        public string MaterialType { get; set; }

        public string MaterialImageName { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DateTime LastUsed { get; set; }

        public MeasurementSystem MeasurementSystem { get; set; }

        public bool? IsArgusXtActivated { get; set; }

        public string TestDescription { get; set; }

        public double SpreadVolume { get; set; }

        public SpreadSettingModel InitialSpreadSetting { get; set; }

        public SpreadSettingModel CurrentSpreadSetting { get; set; }

        public MachineProfileModel MachineProfile { get; set; }
    }

    public class SpreadSettingModel
    {
        public double WorkingWidth { get; set; }

        public string DiscName { get; set; }

        public double? SpreadVolume { get; set; }
    }

    public class MachineProfileModel
    {
        public string Id { get; set; }

        /// <summary>
        /// The spreader's name, or its machine type when it has none.
        /// </summary>
        public string Name { get; set; }
    }

    public class MaterialFavoriteModel
    {
        public bool? IsInvalid { get; set; }

        public string MaterialName { get; set; }

        public string MaterialType { get; set; }

        public string SampleType { get; set; }

        public string Country { get; set; }

        public bool? HasStar { get; set; }
    }
}
