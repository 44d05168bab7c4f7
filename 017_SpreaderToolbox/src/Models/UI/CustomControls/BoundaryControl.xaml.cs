/*
 * Shows one boundary spread setting for a machine profile, either as read-only labels or as
 * editable entries, and writes entry edits back into that setting. A change to any of the four
 * bindable properties runs OnPropertyChanged. It sets the header, hides the whole control when
 * data is missing, and resets the value rows. It then hands off to SetValueForReadOnly or
 * SetValueForEdit, according to EditMode. Those two pick rows by machine type and by which
 * sub-settings (tsSystem, limiter, hydro, boundaryDisc) are present and configured, and a later
 * block overwrites rows an earlier one filled. The TextChanged handlers parse entry text and,
 * routed by the stored profile, write it into the sub-setting objects.
 */
using BoundarySpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoundaryControl : ContentView
    {
        /// <summary>
        /// OneWay, so the control only receives this value from its binding. The entry handlers
        /// change fields of the object it refers to in place. That raises no property change, so an
        /// edit does not re-render the control.
        /// </summary>
        public static readonly BindableProperty BoundarySettingProperty = BindableProperty.Create(nameof(BoundarySetting), typeof(BoundarySpreadSetting), typeof(BoundaryControl), default(BoundarySpreadSetting), BindingMode.OneWay, null, OnPropertyChanged);

        /// <summary>
        /// Pairs of boundary type and hint text. SetUserHints keeps the pairs whose key equals the
        /// current BoundaryType. A null list hides the whole control. Assigning a new list
        /// re-renders it, but adding items to the same list raises no change.
        /// </summary>
        public static readonly BindableProperty UserHintsProperty = BindableProperty.Create(nameof(UserHints), typeof(List<KeyValuePair<string, string>>), typeof(BoundaryControl), default(List<KeyValuePair<string, string>>), BindingMode.TwoWay, null, OnPropertyChanged);
        /// <summary>
        /// Chooses SetValueForEdit or SetValueForReadOnly. Because it also registers
        /// OnPropertyChanged, toggling it re-renders the control at once.
        /// </summary>
        public static readonly BindableProperty EditModeProperty = BindableProperty.Create(nameof(EditMode), typeof(bool), typeof(BoundaryControl), false, BindingMode.TwoWay, null, OnPropertyChanged);

        /// <summary>
        /// Supplies spreader.settingsMachineType and the configuration flags that decide which rows
        /// appear. A null profile, spreader or configuration hides the control. Each render copies
        /// it into the profile field for the entry handlers.
        /// </summary>
        public static readonly BindableProperty MachineProfileProperty = BindableProperty.Create(nameof(MachineProfile), typeof(MachineProfile), typeof(BoundaryControl), default(MachineProfile), BindingMode.TwoWay, null, OnPropertyChanged);

        /// <summary>
        /// This control's profile as of its last OnPropertyChanged. The entry handlers route their
        /// writes by it.
        /// </summary>
        private MachineProfile profile;

        // True while SetValueForEdit fills the entries, so the handlers do not write shown values back.
        private bool isRendering;

        public BoundarySpreadSetting BoundarySetting
        {
            get => (BoundarySpreadSetting)GetValue(BoundarySettingProperty);
            set => SetValue(BoundarySettingProperty, value);
        }

        public List<KeyValuePair<string, string>> UserHints
        {
            get => (List<KeyValuePair<string, string>>)GetValue(UserHintsProperty);
            set => SetValue(UserHintsProperty, value);
        }

        /// <summary>
        /// Reads BoundarySetting.type with no null check, so callers must first make sure
        /// BoundarySetting is non-null. OnPropertyChanged reads it only inside its BoundarySetting
        /// null check, and the value methods run only after the missing-data check has passed.
        /// </summary>
        public string BoundaryType => BoundarySetting.type;

        public bool EditMode
        {
            get => (bool)GetValue(EditModeProperty);
            set => SetValue(EditModeProperty, value);
        }

        public MachineProfile MachineProfile
        {
            get => (MachineProfile)GetValue(MachineProfileProperty);
            set => SetValue(MachineProfileProperty, value);
        }

        public BoundaryControl()
        {
            // Creates the named XAML elements that OnPropertyChanged checks. While any of them is
            // null, a property change returns without rendering anything.
            InitializeComponent();

            // Set once here, because no render path changes this icon. The quantity reduction and
            // limiter position icons, by contrast, are chosen per configuration on each render.
            DiscSpeedImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibendrehszahl.png");
        }

        /// <summary>
        /// Rebuilds the whole view from the current values of all four properties, whichever one
        /// changed. The oldvalue and newvalue arguments are not used. The order matters: header
        /// first, then the missing-data check, then ResetVisibility, then the value method for the
        /// current EditMode.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = (BoundaryControl) bindable;
            // Returns before touching any element if one of these named elements is not yet
            // available. This way no element is assigned before InitializeComponent has supplied
            // it.
            if (control?.DiscSpeedFrame == null || control.DiscSpeedImg == null ||
                control.DiscSpeedLabel == null || control.HeaderFrame == null ||
                control.HeaderImg == null || control.HeaderLabel == null ||
                control.StackLayout == null || control.LimiterHeightFrame == null ||
                control.LimiterHeightImg == null || control.LimiterHeightLabel == null ||
                control.LimiterPositionFrame == null || control.LimiterPositionImg == null ||
                control.LimiterPositionLabel == null || control.QuantityReductionFrame == null ||
                control.QuantityReductionImg == null || control.QuantityReductionLabel == null ||
                control.TeleskopPositionFrame == null || control.TeleskopPositionImg == null ||
                control.TeleskopPositionLabel == null)
            {
                return;
            }

            // Shown up front. Each later path either hides it again or, in the value methods, sets
            // it from whether any row was filled.
            control.IsVisible = true;

            var boundarySetting = control.BoundarySetting;
            var machineProfile = control.MachineProfile;
            control.profile = machineProfile;
            var userHints = control.UserHints;

            // The header is set even when the control is then hidden for missing data. Types other
            // than the three listed leave the header icon and text from the previous render
            // unchanged.
            if (control.BoundarySetting != null)
            {
                switch (control.BoundaryType)
                {
                    case "randstreuen":
                        control.HeaderImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_modus_randstreuen_breit.png");
                        control.HeaderLabel.Text = Resx.AppResources.Boundary;
                        break;
                    case "grenzstreuen":
                        control.HeaderImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_modus_grenzstreuen_breit.png");
                        control.HeaderLabel.Text = Resx.AppResources.Boundary2;
                        break;
                    case "grenzgrabenstreuen":
                        control.HeaderImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_modus_grabenstreuen_breit.png");
                        control.HeaderLabel.Text = Resx.AppResources.Boundary3;
                        break;
                }
            }

            // Any missing piece hides the control and every value row, including the collapsible
            // StackLayout. The method then returns, so neither value method runs with a null
            // profile, configuration, setting or hint list.
            if (boundarySetting == null || machineProfile?.spreader?.configuration == null ||
                userHints == null)
            {
                control.IsVisible = false;
                control.StackLayout.IsVisible = false;
                control.DiscSpeedFrame.IsVisible = false;
                control.LimiterPositionFrame.IsVisible = false;
                control.LimiterHeightFrame.IsVisible = false;
                control.QuantityReductionFrame.IsVisible = false;
                control.TeleskopPositionFrame.IsVisible = false;
                return;
            }

            // Must run before the value methods. They only switch rows on, so without this reset a
            // row from an earlier render, for example the limiter height row after the machine
            // type changes from ZAV to ZAX, would stay visible.
            ResetVisibility(control);

            if (control.EditMode)
            {
                control.isRendering = true;
                SetValueForEdit(control, machineProfile, boundarySetting);
                control.isRendering = false;
            }
            else
            {
                // This needs no isRendering guard. Read-only mode only writes label text, and that
                // raises none of the entry TextChanged handlers.
                SetValueForReadOnly(control, machineProfile, boundarySetting);
            }
        }

        private static void ResetVisibility(BoundaryControl control)
        {
            control.HeaderFrame.IsVisible = true;
            control.DiscSpeedFrame.IsVisible = false;
            control.LimiterHeightFrame.IsVisible = false;
            control.LimiterPositionFrame.IsVisible = false;
            control.QuantityReductionFrame.IsVisible = false;
            control.TeleskopPositionFrame.IsVisible = false;
        }

        /// <summary>
        /// Returns "type position" when the blade position, with a null system or position counted
        /// as 0, is in ValidTelescopePositions. For example, blade type T and position 3 give "T 3"
        /// if 3 is listed. Any other position gives NoTelescopePositionText.
        /// </summary>
        private static string GetTelescopePositionText(TsSystem system)
        {
            if (Core.Constants.DataConstants.TsSystem.ValidTelescopePositions.Contains(system?.tsBladePosition ??
                                                                                        0))
            {
                return $"{system?.tsBladeType} {system?.tsBladePosition}";
            }

            return Core.Constants.DataConstants.TsSystem.NoTelescopePositionText;
        }

        /// <summary>
        /// Fills labels and hides entries. The machine-type switch handles tsSystem or limiter
        /// first. Then the hydro block (ZAV and unlisted types) and the boundary disc block (ZAX
        /// and unlisted types) may overwrite the disc speed and quantity reduction rows. So on
        /// screen, boundary disc wins over hydro, and hydro wins over limiter. The control ends up
        /// visible only if at least one block filled rows.
        /// </summary>
        private static void SetValueForReadOnly(BoundaryControl control, MachineProfile machineProfile,
            BoundarySpreadSetting boundarySetting)
        {
            var show = false;
            var machineType = machineProfile.spreader.settingsMachineType;

            switch (machineType)
            {
                // ZATS depends only on tsSystem. Both later blocks exclude ZATS, so this branch
                // alone decides what ZATS shows, and a null tsSystem leaves the control hidden.
                case "ZATS":
                    if (boundarySetting.tsSystem != null)
                    {
                        show = true;
                        control.DiscSpeedFrame.IsVisible = true;
                        control.QuantityReductionFrame.IsVisible = true;
                        control.TeleskopPositionFrame.IsVisible = true;
                        control.DiscSpeedLabel.Text = $"{boundarySetting.tsSystem?.discSpeed}";
                        control.QuantityReductionLabel.Text = $"{boundarySetting.tsSystem?.quantityReduction}";
                        control.TeleskopPositionLabel.Text =
                            GetTelescopePositionText(boundarySetting.tsSystem);
                        control.QuantityReductionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                        control.TeleskopPositionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_teleskopschaufel_position.png");
                        control.SetUserHints(control, control.BoundaryType);
                        control.DiscSpeedLabel.IsVisible = true;
                        control.QuantityReductionLabel.IsVisible = true;
                        control.TeleskopPositionLabel.IsVisible = true;
                        control.DiscSpeedEntry.IsVisible = false;
                        control.QuantityReductionEntry.IsVisible = false;
                        control.TeleskopPositionEntry.IsVisible = false;
                    }
                    break;
                // ZAV needs both a limiter setting and the limiter configuration flag. It is the
                // only branch with the limiter height row.
                case "ZAV":
                    if (boundarySetting.limiter != null && machineProfile.spreader.configuration.limiter == true)
                    {
                        show = true;
                        // The disc speed row appears only when the limiter has a disc speed. If a
                        // later block runs, it replaces this result with its own null check.
                        control.DiscSpeedFrame.IsVisible = boundarySetting.limiter?.discSpeed != null;
                        control.QuantityReductionFrame.IsVisible = true;
                        control.LimiterPositionFrame.IsVisible = true;
                        control.LimiterHeightFrame.IsVisible = true;
                        control.DiscSpeedLabel.Text = $"{boundarySetting.limiter?.discSpeed}";

                        // The configuration flag picks the field: quantityReduction for electronic
                        // slider control, or quantityReductionSlider for a mechanical one, each
                        // with its matching icon.
                        if (machineProfile.spreader.configuration.electronicSliderControl == true)
                        {
                            control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                            control.QuantityReductionLabel.Text = $"{boundarySetting.limiter?.quantityReduction}";
                        }
                        else
                        {
                            control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                            // A mechanical slider value other than zero gets a leading minus. For
                            // example, 3 shows as "-3" and 0 shows as "0". A null value is not
                            // equal to 0, so it shows as a lone "-".
                            control.QuantityReductionLabel.Text = boundarySetting.limiter?.quantityReductionSlider == 0 ? $"{boundarySetting.limiter?.quantityReductionSlider}" : $"-{boundarySetting.limiter?.quantityReductionSlider}";
                        }

                        control.LimiterPositionLabel.Text = $"{boundarySetting.limiter?.limiterPosition ?? ""}";
                        control.LimiterHeightLabel.Text = $"{boundarySetting.limiter?.limiterHeight}";
                        control.LimiterPositionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_limiter_position_x.png");
                        control.LimiterHeightImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_limiter_position_y.png");
                        control.DiscSpeedLabel.IsVisible = true;
                        control.QuantityReductionLabel.IsVisible = true;
                        control.LimiterPositionLabel.IsVisible = true;
                        control.LimiterHeightLabel.IsVisible = true;
                        control.DiscSpeedEntry.IsVisible = false;
                        control.QuantityReductionEntry.IsVisible = false;
                        control.LimiterPositionEntry.IsVisible = false;
                        control.LimiterHeightEntry.IsVisible = false;
                        control.SetUserHints(control, control.BoundaryType);
                    }
                    break;
                // ZAX and any unlisted machine type share this branch. It matches ZAV but has no
                // limiter height row.
                case "ZAX":
                default:
                    if (boundarySetting.limiter != null && machineProfile.spreader.configuration.limiter == true)
                    {
                        show = true;
                        control.DiscSpeedFrame.IsVisible = boundarySetting.limiter?.discSpeed != null;
                        control.LimiterPositionFrame.IsVisible = true;
                        control.QuantityReductionFrame.IsVisible = true;
                        control.DiscSpeedLabel.Text = $"{boundarySetting.limiter?.discSpeed}";
                        if (machineProfile.spreader.configuration.electronicSliderControl == true)
                        {
                            control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                            control.QuantityReductionLabel.Text = $"{boundarySetting.limiter?.quantityReduction}";
                        }
                        else
                        {
                            control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                            control.QuantityReductionLabel.Text = boundarySetting.limiter?.quantityReductionSlider == 0 ? $"{boundarySetting.limiter?.quantityReductionSlider}" : $"-{boundarySetting.limiter?.quantityReductionSlider}";
                        }
                        control.LimiterPositionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_limiter_position_x.png");
                        control.LimiterPositionLabel.Text = $"{boundarySetting.limiter?.limiterPosition ?? ""}";
                        control.DiscSpeedLabel.IsVisible = true;
                        control.LimiterPositionLabel.IsVisible = true;
                        control.QuantityReductionLabel.IsVisible = true;
                        control.DiscSpeedEntry.IsVisible = false;
                        control.LimiterPositionEntry.IsVisible = false;
                        control.QuantityReductionEntry.IsVisible = false;
                        control.SetUserHints(control, control.BoundaryType);
                    }
                    break;
            }

            // Runs for ZAV and unlisted types after the switch. When hydro is present and
            // configured, it overwrites the disc speed and quantity reduction rows the limiter
            // branch may have filled. The limiter position and height rows keep the limiter
            // values.
            if (machineType != "ZATS" && machineType != "ZAX" &&
                boundarySetting.hydro != null &&
                machineProfile.spreader.configuration.hydro == true)
            {
                show = true;
                control.DiscSpeedFrame.IsVisible = boundarySetting.hydro?.discSpeed != null;
                control.QuantityReductionFrame.IsVisible = true;
                control.DiscSpeedLabel.Text = $"{boundarySetting.hydro?.discSpeed}";

                if (machineProfile.spreader.configuration.electronicSliderControl == true)
                {
                    control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                    control.QuantityReductionLabel.Text = $"{boundarySetting.hydro?.quantityReduction}";
                }
                else
                {
                    control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                    // Same sign rule as the limiter: 0 shows as "0", 5 shows as "-5".
                    control.QuantityReductionLabel.Text = boundarySetting.hydro?.quantityReductionSlider == 0 ? $"{boundarySetting.hydro?.quantityReductionSlider}" : $"-{boundarySetting.hydro?.quantityReductionSlider}";
                }

                control.DiscSpeedLabel.IsVisible = true;
                control.QuantityReductionLabel.IsVisible = true;
                control.DiscSpeedEntry.IsVisible = false;
                control.QuantityReductionEntry.IsVisible = false;
                control.SetUserHints(control, control.BoundaryType);
            }

            // Runs for ZAX and unlisted types, last. It overwrites disc speed and quantity
            // reduction, and reuses the limiter position row, with a different icon, for the disc
            // description. For ZAX with both limiter and boundary disc configured, only boundary
            // disc values remain visible.
            if (machineType != "ZATS" && machineType != "ZAV" &&
                boundarySetting.boundaryDisc != null &&
                machineProfile.spreader.configuration.borderSpreadDisc == true)
            {
                show = true;
                control.DiscSpeedFrame.IsVisible = boundarySetting.boundaryDisc?.discSpeed != null;
                control.LimiterPositionFrame.IsVisible = true;
                control.QuantityReductionFrame.IsVisible = true;
                control.DiscSpeedLabel.Text = $"{boundarySetting.boundaryDisc?.discSpeed}";
                if (machineProfile.spreader.configuration.electronicSliderControl == true)
                {
                    control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                    control.QuantityReductionLabel.Text = $"{boundarySetting.boundaryDisc?.quantityReduction}";
                }
                else
                {
                    control.QuantityReductionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                    control.QuantityReductionLabel.Text = boundarySetting.boundaryDisc?.quantityReductionSlider == 0 ? $"{boundarySetting.boundaryDisc?.quantityReductionSlider}" : $"-{boundarySetting.boundaryDisc?.quantityReductionSlider}";
                }
                control.LimiterPositionImg.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schaufelposition.png");
                // The slash appears only when vnShort and vnLong are both non-empty. For example,
                // name S1, vnShort A and vnLong B give "S1 A / B ". With vnLong empty, it gives
                // "S1 A" followed by spaces.
                control.LimiterPositionLabel.Text = $"{boundarySetting.boundaryDisc?.disc?.name} {boundarySetting.boundaryDisc?.vnShort} {(string.IsNullOrEmpty(boundarySetting.boundaryDisc?.vnShort) == false && string.IsNullOrEmpty(boundarySetting.boundaryDisc?.vnLong) == false ? "/" : "")} {boundarySetting.boundaryDisc?.vnLong} ";
                control.DiscSpeedLabel.IsVisible = true;
                control.LimiterPositionLabel.IsVisible = true;
                control.QuantityReductionLabel.IsVisible = true;
                control.DiscSpeedEntry.IsVisible = false;
                control.LimiterPositionEntry.IsVisible = false;
                control.QuantityReductionEntry.IsVisible = false;
                control.SetUserHints(control, control.BoundaryType);
            }

            // Overrides the visibility set in OnPropertyChanged. When no block matched, for
            // example ZAV with the limiter flag off and no hydro, the whole control is hidden even
            // though the header was set.
            control.IsVisible = show;
        }

        /// <summary>
        /// Same branch structure and overwrite order as SetValueForReadOnly, but it fills entries
        /// and hides labels for the editable rows. The caller sets isRendering around this call, so
        /// the Text assignments here do not write back into the setting.
        /// </summary>
        private static void SetValueForEdit(BoundaryControl control, MachineProfile machineProfile,
            BoundarySpreadSetting boundarySetting)
        {
            var show = false;
            var machineType = machineProfile.spreader.settingsMachineType;

            switch (machineType)
            {
                case "ZATS":
                    if (boundarySetting.tsSystem != null)
                    {
                        show = true;
                        control.DiscSpeedFrame.IsVisible = true;
                        control.QuantityReductionFrame.IsVisible = true;
                        control.TeleskopPositionFrame.IsVisible = true;
                        // Setting an entry's Text raises its TextChanged handler; the disc speed and
                        // quantity reduction handlers do not write while the entries are filled here.
                        control.DiscSpeedEntry.Text = $"{boundarySetting.tsSystem?.discSpeed}";
                        control.QuantityReductionEntry.Text = $"{boundarySetting.tsSystem?.quantityReduction}";
                        control.TeleskopPositionEntry.Text =
                            GetTelescopePositionText(boundarySetting.tsSystem);
                        control.QuantityReductionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                        control.TeleskopPositionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_teleskopschaufel_position.png");
                        control.SetUserHints(control, control.BoundaryType);
                        control.DiscSpeedLabel.IsVisible = false;
                        control.QuantityReductionLabel.IsVisible = false;
                        // ZATS writes the telescope text into the entry but shows the label row
                        // and hides the entry. The disc speed and quantity reduction rows are the
                        // only editable ones for this type.
                        control.TeleskopPositionLabel.IsVisible = true;
                        control.DiscSpeedEntry.IsVisible = true;
                        control.QuantityReductionEntry.IsVisible = true;
                        control.TeleskopPositionEntry.IsVisible = false;
                    }
                    break;
                case "ZAV":
                    if (boundarySetting.limiter != null && machineProfile.spreader.configuration.limiter == true)
                    {
                        show = true;
                        control.DiscSpeedFrame.IsVisible = boundarySetting.limiter?.discSpeed != null;
                        control.QuantityReductionFrame.IsVisible = true;
                        control.LimiterPositionFrame.IsVisible = true;
                        control.LimiterHeightFrame.IsVisible = true;
                        // An empty string here would blank the entry for the null disc speed, so
                        // the entry is only filled when there is a value to
                        // show.
                        if (control.DiscSpeedFrame.IsVisible)
                        {
                            control.DiscSpeedEntry.Text = $"{boundarySetting.limiter?.discSpeed}";
                        }

                        if (machineProfile.spreader.configuration.electronicSliderControl == true)
                        {
                            control.QuantityReductionImg.Source =
                                ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                            control.QuantityReductionEntry.Text = $"{boundarySetting.limiter?.quantityReduction}";
                        }
                        else
                        {
                            control.QuantityReductionImg.Source =
                                ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                            // Mechanical slider values always get a leading minus in edit mode,
                            // even zero. 3 becomes "-3" and 0 becomes "-0".
                            control.QuantityReductionEntry.Text =
                                $"-{boundarySetting.limiter?.quantityReductionSlider}";
                        }

                        // Limiter position is plain text. The LimiterPositonEntry handler later
                        // stores whatever is typed, without parsing.
                        control.LimiterPositionEntry.Text = $"{boundarySetting.limiter?.limiterPosition ?? ""}";
                        // If the limiter height is null, this gives an empty entry. Once the user
                        // edits it, the height handler stores 0 for text that does not parse.
                        control.LimiterHeightEntry.Text = $"{boundarySetting.limiter?.limiterHeight}";
                        control.LimiterPositionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_limiter_position_x.png");
                        control.LimiterHeightImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_limiter_position_y.png");
                        control.DiscSpeedLabel.IsVisible = false;
                        control.QuantityReductionLabel.IsVisible = false;
                        control.LimiterPositionLabel.IsVisible = false;
                        control.LimiterHeightLabel.IsVisible = false;
                        control.DiscSpeedEntry.IsVisible = true;
                        control.QuantityReductionEntry.IsVisible = true;
                        control.LimiterPositionEntry.IsVisible = true;
                        control.LimiterHeightEntry.IsVisible = true;
                        control.SetUserHints(control, control.BoundaryType);
                    }
                    break;
                case "ZAX":
                default:
                    // Same as the ZAV branch without the limiter height entry. The disc speed
                    // entry is filled only when a value exists, so a null disc speed leaves the
                    // row hidden and the entry untouched.
                    if (boundarySetting.limiter != null && machineProfile.spreader.configuration.limiter == true)
                    {
                        show = true;
                        control.DiscSpeedFrame.IsVisible = boundarySetting.limiter?.discSpeed != null;
                        control.LimiterPositionFrame.IsVisible = true;
                        control.QuantityReductionFrame.IsVisible = true;
                        if (control.DiscSpeedFrame.IsVisible)
                        {
                            control.DiscSpeedEntry.Text = $"{boundarySetting.limiter?.discSpeed}";
                        }

                        if (machineProfile.spreader.configuration.electronicSliderControl == true)
                        {
                            control.QuantityReductionImg.Source =
                                ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                            control.QuantityReductionEntry.Text = $"{boundarySetting.limiter?.quantityReduction}";
                        }
                        else
                        {
                            control.QuantityReductionImg.Source =
                                ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                            control.QuantityReductionEntry.Text =
                                $"-{boundarySetting.limiter?.quantityReductionSlider}";
                        }

                        control.LimiterPositionEntry.Text = $"{boundarySetting.limiter?.limiterPosition ?? ""}";
                        control.LimiterPositionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_limiter_position_x.png");
                        control.DiscSpeedLabel.IsVisible = false;
                        control.LimiterPositionLabel.IsVisible = false;
                        control.QuantityReductionLabel.IsVisible = false;
                        control.DiscSpeedEntry.IsVisible = true;
                        control.LimiterPositionEntry.IsVisible = true;
                        control.QuantityReductionEntry.IsVisible = true;
                        control.SetUserHints(control, control.BoundaryType);
                    }
                    break;
            }

            // Combines the same two conditions as the read-only hydro block, split into nested
            // ifs. If either fails, the limiter rows from the switch stay as they are.
            if (machineType != "ZATS" && machineType != "ZAX" && boundarySetting.hydro != null)
            {
                if (machineProfile.spreader.configuration.hydro == true)
                {
                    show = true;
                    control.DiscSpeedFrame.IsVisible = boundarySetting.hydro?.discSpeed != null;
                    control.QuantityReductionFrame.IsVisible = true;
                    if (control.DiscSpeedFrame.IsVisible)
                    {
                        control.DiscSpeedEntry.Text = $"{boundarySetting.hydro?.discSpeed}";
                    }

                    if (machineProfile.spreader.configuration.electronicSliderControl == true)
                    {
                        control.QuantityReductionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                        control.QuantityReductionEntry.Text = $"{boundarySetting.hydro?.quantityReduction}";
                    }
                    else
                    {
                        control.QuantityReductionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                        // A stored slider value of 4 appears as "-4". If the user leaves that
                        // text, or types another negative number, the handler stores the parsed
                        // negative value.
                        control.QuantityReductionEntry.Text =
                            $"-{boundarySetting.hydro?.quantityReductionSlider}";
                    }

                    control.DiscSpeedLabel.IsVisible = false;
                    control.QuantityReductionLabel.IsVisible = false;
                    control.DiscSpeedEntry.IsVisible = true;
                    control.QuantityReductionEntry.IsVisible = true;
                    control.SetUserHints(control, control.BoundaryType);
                }
            }

            // As in read-only mode, this runs last for ZAX and unlisted types. Its disc speed and
            // quantity reduction entries replace those filled by the limiter branch.
            if (machineType != "ZATS" && machineType != "ZAV" && boundarySetting.boundaryDisc != null)
            {
                if (machineProfile.spreader.configuration.borderSpreadDisc == true)
                {
                    show = true;
                    control.DiscSpeedFrame.IsVisible = boundarySetting.boundaryDisc?.discSpeed != null;
                    control.QuantityReductionFrame.IsVisible = true;
                    control.LimiterPositionFrame.IsVisible = true;
                    if (control.DiscSpeedFrame.IsVisible)
                    {
                        control.DiscSpeedEntry.Text = $"{boundarySetting.boundaryDisc?.discSpeed}";
                    }

                    if (machineProfile.spreader.configuration.electronicSliderControl == true)
                    {
                        control.QuantityReductionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_elektrisch.png");
                        control.QuantityReductionEntry.Text = $"{boundarySetting.boundaryDisc?.quantityReduction}";
                    }
                    else
                    {
                        control.QuantityReductionImg.Source =
                            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");
                        control.QuantityReductionEntry.Text =
                            $"-{boundarySetting.boundaryDisc?.quantityReductionSlider}";
                    }

                    control.LimiterPositionImg.Source =
                        ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schaufelposition.png");
                    // The disc description goes into the label, and the limiter position entry is
                    // hidden. So even in edit mode this row is display only, and the
                    // LimiterPositonEntry handler cannot change the boundary disc from here.
                    control.LimiterPositionLabel.Text = $"{boundarySetting.boundaryDisc?.disc?.name} {boundarySetting.boundaryDisc?.vnShort} {(string.IsNullOrEmpty(boundarySetting.boundaryDisc?.vnShort) == false && string.IsNullOrEmpty(boundarySetting.boundaryDisc?.vnLong) == false ? "/" : "")} {boundarySetting.boundaryDisc?.vnLong} ";
                    control.DiscSpeedLabel.IsVisible = false;
                    control.LimiterPositionLabel.IsVisible = true;
                    control.QuantityReductionLabel.IsVisible = false;
                    control.DiscSpeedEntry.IsVisible = true;
                    control.LimiterPositionEntry.IsVisible = false;
                    control.QuantityReductionEntry.IsVisible = true;
                    control.SetUserHints(control, control.BoundaryType);
                }
            }

            // True only if a branch filled rows. Otherwise the control is hidden even in edit
            // mode.
            control.IsVisible = show;
        }

        /// <summary>
        /// Callers pass the control itself. The list is read from the instance, and the result is
        /// written to the control's hint label and frame. Each branch that fills rows calls it with
        /// the same type, so one render may repeat it with identical results.
        /// </summary>
        private void SetUserHints(BoundaryControl control, string type)
        {
            // Key.Equals is an ordinal, case-sensitive comparison. A hint keyed "Randstreuen"
            // therefore does not match the type "randstreuen".
            var hints = UserHints.Where(x => x.Key.Equals(type));
            if (hints != null && hints.Any())
            {
                // Hints [("randstreuen","a"), ("grenzstreuen","b"), ("randstreuen","c")] for type
                // "randstreuen" give "a;c", in list order.
                var text = string.Join(";",
                    hints.Select(x => x.Value));
                if (control?.UserHintsLabel != null)
                {
                    control.UserHintsLabel.Text = text;
                }

                if (control?.UserHintsFrame != null)
                {
                    control.UserHintsFrame.IsVisible = true;
                    control.UserHintsFrame.Important = true;
                }
            }
            else
            {
                // With no matching hint, only the frame is hidden. The label keeps its earlier
                // text, which is replaced the next time hints match.
                if (control?.UserHintsFrame != null) control.UserHintsFrame.IsVisible = false;
            }
        }

        /// <summary>
        /// Flips StackLayout on each tap, regardless of EditMode. It is not tied to the render
        /// path, which hides StackLayout when data is missing.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // tap auf den Inhalt des Frames anzeigen / verbergen
            StackLayout.IsVisible = !StackLayout.IsVisible;
        }

        /// <summary>
        /// Parses the disc speed entry as an int and stores it in the sub-setting picked by the
        /// profile saved at the last render. It writes only while isRendering is false, that is,
        /// for user edits.
        /// </summary>
        private void DiscSpeedEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as CustomEntry;

            // A sender of any other type throws NullReferenceException before any parsing or
            // writing.
            if (sender is not CustomEntry)
            {
                throw new NullReferenceException();
            }

            // Checked after the type test. During the edit render the TextChanged raised by the
            // DiscSpeedEntry.Text assignments returns here without writing.
            if (isRendering)
            {
                return;
            }

            // Text that does not parse becomes 0 rather than null. For example, "120" stores 120,
            // while "" or "12a" store 0. Clearing the entry therefore writes a disc speed of 0.
            int? value = null;

            if (int.TryParse(entry.Text, out var intValue))
            {
                value = intValue;
            }
            else
            {
                value = 0;
            }

            // The first matching case wins. For ZAX and ZAV a present, configured border disc or
            // hydro setting takes precedence over the limiter, as on screen, and with neither
            // configured the value is dropped. The sub-setting chosen must be non-null.
            switch (profile.spreader.settingsMachineType)
            {
                case "ZATS":
                    BoundarySetting.tsSystem.discSpeed = value;
                    break;
                // Example: ZAX with limiter and borderSpreadDisc both true. If boundaryDisc
                // exists, this guard fails and the next case writes boundaryDisc.discSpeed. If
                // boundaryDisc is null, the limiter receives the value.
                case "ZAX" when profile.spreader.configuration.limiter == true &&
                                !(profile.spreader.configuration.borderSpreadDisc == true && BoundarySetting.boundaryDisc != null):
                    BoundarySetting.limiter.discSpeed = value;
                    break;
                // Reached for ZAX only when the limiter case above did not match and
                // borderSpreadDisc is set.
                case "ZAX" when profile.spreader.configuration.borderSpreadDisc == true:
                    BoundarySetting.boundaryDisc.discSpeed = value;
                    break;
                case "ZAX":
                    break;
                // The hydro counterpart of the ZAX case: hydro replaces the limiter only when its
                // flag is set and the setting exists, matching the order in which the render
                // overwrites rows.
                case "ZAV" when profile.spreader.configuration.limiter == true &&
                                !(profile.spreader.configuration.hydro == true && BoundarySetting.hydro != null):
                    BoundarySetting.limiter.discSpeed = value;
                    break;
                case "ZAV" when profile.spreader.configuration.hydro == true:
                    BoundarySetting.hydro.discSpeed = value;
                    break;
                case "ZAV":
                    break;
                // Unlisted types use the priority border disc, then hydro, then limiter, as on
                // screen.
                default:
                    {
                        if (profile.spreader.configuration.borderSpreadDisc == true && BoundarySetting.boundaryDisc != null)
                            BoundarySetting.boundaryDisc.discSpeed = value;
                        else if (profile.spreader.configuration.hydro == true && BoundarySetting.hydro != null)
                            BoundarySetting.hydro.discSpeed = value;
                        else if (profile.spreader.configuration.limiter == true)
                            BoundarySetting.limiter.discSpeed = value;
                        break;
                    }
            }
        }

        /// <summary>
        /// Parses the quantity reduction entry as a double. It routes the value by machine type and
        /// sub-setting, and writes quantityReduction for electronic slider control or
        /// quantityReductionSlider otherwise. A null text or an active render returns before
        /// anything is parsed.
        /// </summary>
        private void QuantityReductionEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as CustomEntry;

            if (sender is not CustomEntry)
            {
                throw new NullReferenceException();
            }

            var textValue = entry.Text;
            if (textValue == null || isRendering)
            {
                return;
            }

            // Drops one leading minus when there are two. The edit render prefixes "-" to the
            // stored slider value, so a stored -2 appears as "--2". That text parses back to -2
            // here instead of failing and becoming 0.
            if (textValue.StartsWith("--"))
            {
                textValue = textValue.Substring(1);
            }

            // double.TryParse without a format provider uses the current culture, so the decimal
            // separator follows the device locale. Text that does not parse, such as "" or "-",
            // stores 0.
            if (!double.TryParse(textValue, out var doubleValue))
            {
                doubleValue = 0;
            }

            switch (profile.spreader.settingsMachineType)
            {
                case "ZATS":
                    BoundarySetting.tsSystem.quantityReduction = doubleValue;
                    break;
                // ZAX cases are checked in order. With limiter configured and no present,
                // configured border disc, an electronic slider writes quantityReduction here, and
                // otherwise the next case writes quantityReductionSlider.
                case "ZAX"
                    when profile.spreader.configuration.limiter == true && profile.spreader.configuration
                        .electronicSliderControl == true &&
                         !(profile.spreader.configuration.borderSpreadDisc == true && BoundarySetting.boundaryDisc != null):
                    BoundarySetting.limiter.quantityReduction = doubleValue;
                    break;
                case "ZAX"
                    when profile.spreader.configuration.limiter == true &&
                         !(profile.spreader.configuration.borderSpreadDisc == true && BoundarySetting.boundaryDisc != null):
                    BoundarySetting.limiter.quantityReductionSlider = doubleValue;
                    break;
                // Reached when the limiter cases did not match and borderSpreadDisc is set. The
                // slider flag then picks the boundary disc field.
                case "ZAX"
                    when profile.spreader.configuration.borderSpreadDisc == true:
                    if (profile.spreader.configuration.electronicSliderControl == true)
                    {
                        BoundarySetting.boundaryDisc.quantityReduction = doubleValue;
                    }
                    else
                    {
                        BoundarySetting.boundaryDisc.quantityReductionSlider = doubleValue;
                    }
                    break;
                case "ZAX":
                    break;
                // ZAV mirrors ZAX, with hydro in place of the border disc. A present, configured
                // hydro takes precedence over the limiter, and with neither available the value is
                // dropped by the bare ZAV case.
                case "ZAV" when profile.spreader.configuration.limiter == true &&
                                profile.spreader.configuration.electronicSliderControl == true &&
                                !(profile.spreader.configuration.hydro == true && BoundarySetting.hydro != null):
                    BoundarySetting.limiter.quantityReduction = doubleValue;
                    break;
                case "ZAV" when profile.spreader.configuration.limiter == true &&
                                !(profile.spreader.configuration.hydro == true && BoundarySetting.hydro != null):
                    BoundarySetting.limiter.quantityReductionSlider = doubleValue;
                    break;
                case "ZAV" when profile.spreader.configuration.hydro == true:
                    if (profile.spreader.configuration.electronicSliderControl == true)
                    {
                        BoundarySetting.hydro.quantityReduction = doubleValue;
                    }
                    else
                    {
                        BoundarySetting.hydro.quantityReductionSlider = doubleValue;
                    }
                    break;
                case "ZAV":
                    break;
                // Unlisted types: border disc, then hydro, then limiter, as on screen.
                default:
                    {
                        if (profile.spreader.configuration.borderSpreadDisc == true && BoundarySetting.boundaryDisc != null)
                        {
                            if (profile.spreader.configuration.electronicSliderControl == true)
                            {
                                BoundarySetting.boundaryDisc.quantityReduction = doubleValue;
                            }
                            else
                            {
                                BoundarySetting.boundaryDisc.quantityReductionSlider = doubleValue;
                            }
                        }
                        else if (profile.spreader.configuration.hydro == true && BoundarySetting.hydro != null)
                        {
                            if (profile.spreader.configuration.electronicSliderControl == true)
                            {
                                BoundarySetting.hydro.quantityReduction = doubleValue;
                            }
                            else
                            {
                                BoundarySetting.hydro.quantityReductionSlider = doubleValue;
                            }
                        }
                        else if (profile.spreader.configuration.limiter == true)
                        {
                            if (profile.spreader.configuration.electronicSliderControl == true)
                            {
                                BoundarySetting.limiter.quantityReduction = doubleValue;
                            }
                            else
                            {
                                BoundarySetting.limiter.quantityReductionSlider = doubleValue;
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Stores the raw entry text as limiterPosition, unparsed, whenever a limiter setting
        /// exists. This does not depend on the machine type or on the configuration flags.
        /// </summary>
        private void LimiterPositonEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as CustomEntry;
            if (entry == null)
            {
                throw new NullReferenceException();
            }
            // Null-conditional on BoundarySetting, so an edit that arrives while no setting is
            // bound is ignored. The isRendering check keeps the render's own Text assignment from
            // writing back.
            if (BoundarySetting?.limiter != null && !isRendering)
            {
                BoundarySetting.limiter.limiterPosition = entry.Text;
            }
        }

        /// <summary>
        /// Parses the limiter height as an int, with text that does not parse becoming 0. It stores
        /// the value only for user edits when a limiter setting exists.
        /// </summary>
        private void LimiterHeightEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as CustomEntry;

            if (sender is not CustomEntry)
            {
                throw new NullReferenceException();
            }
            int? value = null;

            // Parsing happens before the render and null checks, but its result is discarded
            // unless both pass. For example, "35" stores 35, and an empty entry stores 0.
            if (int.TryParse(entry.Text, out var intValue))
            {
                value = intValue;
            }
            else
            {
                value = 0;
            }

            if (BoundarySetting?.limiter != null && !isRendering)
            {
                BoundarySetting.limiter.limiterHeight = value;
            }
        }

        private void TeleskopPositionEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
