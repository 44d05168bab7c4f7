/*
 * Static accessors that read and write values on a SpreadSettingPageViewModel for this partial
 * page class, each taking the view model as its only source argument. They come in small groups
 * per path. A getter returns the value paired with a flag: true when every object on the path
 * exists, and default, meaning the type's default value and false, when it does not. A setter
 * walks the same path and silently skips the write if any link is null. Object-returning methods
 * yield each object along the path in order from the view model down to the object that owns the
 * final member.
 */
namespace SpreaderToolbox.Views.DiaryFolder
{
    public partial class SpreadSettingPage : BaseContentPage
    {
        /// <summary>
        /// Writes switchOffPoint on the old snapshot's normalSpreading. Capturing normalSpreading
        /// in a local lets one null check cover the view model, OldSpreadSetting and
        /// normalSpreading together, so a missing link ends the call without an exception.
        /// </summary>
        static void cef(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.OldSpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.switchOffPoint = value; }

        /// <summary>
        /// Path steps for the switchOffPoint group: ceg yields the view model, ceh OldSpreadSetting
        /// and cei normalSpreading, matching the chain that cef walks.
        /// </summary>
        static object ceg(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object ceh(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.OldSpreadSetting;

        /// <summary>
        /// Unlike the getters and setters, ceh and cei use plain member access, so they throw
        /// NullReferenceException if the view model or OldSpreadSetting is null; they must only be
        /// called once the earlier steps are known to be non-null.
        /// </summary>
        static object cei(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.OldSpreadSetting.normalSpreading;

        /// <summary>
        /// Read-only group with no setter. Only the view model itself is checked: a present view
        /// model whose SwitchOffPointUnit is null gives (null, true), while a null view model gives
        /// (null, false), so the flag tells a missing source apart from an empty value.
        /// </summary>
        static (global::System.String, bool) cej(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.SwitchOffPointUnit, true) : default;

        static object cek(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// ArgusVisible is exposed read-only; a null view model yields (false, false), so callers
        /// must look at the flag rather than treat false as a real value.
        /// </summary>
        static (bool, bool) cel(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.ArgusVisible, true) : default;

        static object cem(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// Read-only access to the Xamarin.Forms ImageSource in ArgusSource; cem is its single path
        /// step, the view model.
        /// </summary>
        static (global::Xamarin.Forms.ImageSource, bool) cen(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.ArgusSource, true) : default;

        static object ceo(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// EditModeEnabled is read and written through four separate getter and setter pairs
        /// (cep/ceq, cex/cey, cfs/cft, cga/cgb) with identical bodies; a change to how this
        /// property is reached has to be made in each pair.
        /// </summary>
        static (bool, bool) cep(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.EditModeEnabled, true) : default;

        /// <summary>
        /// The write goes directly to the view model, so any change notification comes from its
        /// property setter; with a null view model the value is dropped.
        /// </summary>
        static void ceq(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.EditModeEnabled = value; }

        static object cer(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// Reads argusAngle from the current SpreadSetting rather than the old snapshot. Example:
        /// if SpreadSetting is null the result is (null, false); if the chain exists but argusAngle
        /// is null the result is (null, true).
        /// </summary>
        static (double?, bool) ces(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.SpreadSetting?.normalSpreading != null ? (__self.SpreadSetting.normalSpreading.argusAngle, true) : default;

        /// <summary>
        /// Mirrors ces: the write lands on the current setting's normalSpreading and is skipped
        /// when SpreadSetting or normalSpreading is missing.
        /// </summary>
        static void cet(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.SpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.argusAngle = value; }

        static object ceu(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// Like the other middle and last path steps, cev and cew do not guard against null links.
        /// </summary>
        static object cev(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting;

        static object cew(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting.normalSpreading;

        static (bool, bool) cex(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.EditModeEnabled, true) : default;

        static void cey(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.EditModeEnabled = value; }

        static object cez(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// cfa, cfb and the path steps cfc to cfe repeat ces, cet and cev to cew exactly, so both
        /// groups reach the same argusAngle field and must stay in step.
        /// </summary>
        static (double?, bool) cfa(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.SpreadSetting?.normalSpreading != null ? (__self.SpreadSetting.normalSpreading.argusAngle, true) : default;

        static void cfb(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.SpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.argusAngle = value; }

        static object cfc(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object cfd(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting;

        static object cfe(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting.normalSpreading;

        /// <summary>
        /// ShowOldArgusAngle has two identical getter and setter pairs, cff/cfg and cgi/cgj.
        /// </summary>
        static (bool, bool) cff(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.ShowOldArgusAngle, true) : default;

        static void cfg(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.ShowOldArgusAngle = value; }

        static object cfh(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// Reads argusAngle from OldSpreadSetting, the second snapshot alongside SpreadSetting, so
        /// the old and current angles are separate values on separate objects.
        /// </summary>
        static (double?, bool) cfi(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.OldSpreadSetting?.normalSpreading != null ? (__self.OldSpreadSetting.normalSpreading.argusAngle, true) : default;

        /// <summary>
        /// A write here changes only the OldSpreadSetting object; SpreadSetting is not touched, so
        /// the two angles can differ after editing.
        /// </summary>
        static void cfj(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.OldSpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.argusAngle = value; }

        static object cfk(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object cfl(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.OldSpreadSetting;

        static object cfm(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.OldSpreadSetting.normalSpreading;

        /// <summary>
        /// IsTs is a plain boolean on the view model, read and written without any path beyond the
        /// view model itself.
        /// </summary>
        static (bool, bool) cfn(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.IsTs, true) : default;

        static void cfo(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.IsTs = value; }

        static object cfp(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// FlightParSource is read-only like ArgusSource; no setter accompanies cfq.
        /// </summary>
        static (global::Xamarin.Forms.ImageSource, bool) cfq(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.FlightParSource, true) : default;

        static object cfr(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static (bool, bool) cfs(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.EditModeEnabled, true) : default;

        static void cft(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.EditModeEnabled = value; }

        static object cfu(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// flightParameter on the current setting is read and written by cfv/cfw and again by
        /// cgd/cge, each followed by its own path steps through SpreadSetting and normalSpreading.
        /// </summary>
        static (double?, bool) cfv(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.SpreadSetting?.normalSpreading != null ? (__self.SpreadSetting.normalSpreading.flightParameter, true) : default;

        static void cfw(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.SpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.flightParameter = value; }

        static object cfx(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object cfy(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting;

        static object cfz(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting.normalSpreading;

        static (bool, bool) cga(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.EditModeEnabled, true) : default;

        static void cgb(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.EditModeEnabled = value; }

        static object cgc(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static (double?, bool) cgd(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.SpreadSetting?.normalSpreading != null ? (__self.SpreadSetting.normalSpreading.flightParameter, true) : default;

        static void cge(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.SpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.flightParameter = value; }

        static object cgf(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object cgg(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting;

        static object cgh(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.SpreadSetting.normalSpreading;

        static (bool, bool) cgi(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.ShowOldArgusAngle, true) : default;

        static void cgj(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.ShowOldArgusAngle = value; }

        static object cgk(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// Old-snapshot counterpart for flightParameter; cgn to cgp walk OldSpreadSetting the same
        /// way ceh and cei do, with the same precondition on non-null links.
        /// </summary>
        static (double?, bool) cgl(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.OldSpreadSetting?.normalSpreading != null ? (__self.OldSpreadSetting.normalSpreading.flightParameter, true) : default;

        static void cgm(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, double? value) { var normalSpreading = __self?.OldSpreadSetting?.normalSpreading; if (normalSpreading != null) normalSpreading.flightParameter = value; }

        static object cgn(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object cgo(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.OldSpreadSetting;

        static object cgp(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.OldSpreadSetting.normalSpreading;

        /// <summary>
        /// StreugutType is a string that can be both read and written; the setter passes null
        /// through unchanged when the view model exists.
        /// </summary>
        static (global::System.String, bool) cgq(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.StreugutType, true) : default;

        static void cgr(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, global::System.String value) { if (__self != null) __self.StreugutType = value; }

        static object cgs(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// The path here runs through Diary and its initialSpreadSetting instead of a spread
        /// setting, and the value is a nullable int. Example: a Diary with no initialSpreadSetting
        /// gives (null, false).
        /// </summary>
        static (int?, bool) cgt(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self?.Diary?.initialSpreadSetting != null ? (__self.Diary.initialSpreadSetting.spreadSettingId, true) : default;

        /// <summary>
        /// Writes spreadSettingId on the diary's initial setting object; a null Diary or
        /// initialSpreadSetting makes the call a no-op.
        /// </summary>
        static void cgu(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, int? value) { var initialSpreadSetting = __self?.Diary?.initialSpreadSetting; if (initialSpreadSetting != null) initialSpreadSetting.spreadSettingId = value; }

        static object cgv(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static object cgw(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.Diary;

        /// <summary>
        /// cgx throws if Diary is null, so it is valid only after cgw has produced a non-null
        /// Diary.
        /// </summary>
        static object cgx(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self.Diary.initialSpreadSetting;

        /// <summary>
        /// BleVisible is read-only; cgz is its sole path step.
        /// </summary>
        static (bool, bool) cgy(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.BleVisible, true) : default;

        static object cgz(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        /// <summary>
        /// IsSync is read and written by cha/chb and again by chd/che with identical bodies.
        /// </summary>
        static (bool, bool) cha(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.IsSync, true) : default;

        static void chb(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.IsSync = value; }

        static object chc(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self;

        static (bool, bool) chd(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self) => __self != null ? (__self.IsSync, true) : default;

        static void che(global::SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel __self, bool value) { if (__self != null) __self.IsSync = value; }
    }
}
