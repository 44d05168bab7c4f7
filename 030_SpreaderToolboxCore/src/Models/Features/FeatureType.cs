namespace SpreaderToolbox.Core.Models.Features
{
    /// <summary>
    /// The features pages are marked with (<c>[Feature(FeatureType.X)]</c>); None for a page
    /// without a mark.
    /// </summary>
    public enum FeatureType
    {
        /// <summary>
        /// First member, so its value is 0 and default(FeatureType) is None; values follow
        /// declaration order, so inserting a member renumbers every later one.
        /// </summary>
        None,
        ArgusVariabelRotationSpeedOnly,
        AusbringerAuswertung_Diary,
        BLUETOOTH_VERSION,
        Bluetooth,
        BrandAndDiary,
        CalibrationAid,
        Database,
        Development,
        Diagram,
        Diary,
        DiaryList,
        DiaryOverview,
        DropPosition,
        EasyMix,
        EasyMixToolbox,
        EasyMixViewPage,
        Easycheck,
        EasycheckPhoto,
        ExpertFeatures,
        FieldChecklist,
        Free,
        FullAccess,
        MachineProfile,
        MachineProfiles,
        Material,
        Material17Search,
        NewVersion,
        Optimization,
        ProfileSelection,
        Profiles,
        QRCode,
        Required,
        SpreadDiary,
        SpreadDiscSelectionManual,
        SpreadTableSettings,
        UseMachineProfileDatabase,
        viewMachineProfiles,
    }
}
