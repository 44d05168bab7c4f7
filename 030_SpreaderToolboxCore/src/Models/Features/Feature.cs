namespace SpreaderToolbox.Core.Models.Features
{
    using System.Collections.Generic;

    /// <summary>
    /// A feature with whether this device supports it and whether it needs a logged-in user
    /// (the diaries, the optimisation tools, EasyMix and QR import do).
    /// </summary>
    public class Feature
    {
        private static readonly HashSet<FeatureType> LoginRequired = new()
        {
            FeatureType.Diary, FeatureType.DiaryList, FeatureType.DiaryOverview, FeatureType.SpreadDiary,
            FeatureType.Optimization, FeatureType.Easycheck, FeatureType.EasycheckPhoto, FeatureType.CalibrationAid,
            FeatureType.EasyMix, FeatureType.QRCode, FeatureType.FullAccess,
        };

        public Feature(FeatureType featureType, bool isSupported)
        {
            FeatureType = featureType;
            IsSupported = isSupported;
        }

        public FeatureType FeatureType { get; }

        public bool IsSupported { get; }

        public bool IsLoginRequired => LoginRequired.Contains(FeatureType);
    }
}
