/*
 * Code-behind for a Xamarin.Forms page that, once its binding context becomes a
 * TrichterPageViewModel, binds four XAML-declared CustomNumericEntry controls (entry1 to entry4)
 * to that view model in code. All four entries get the same set of bindings except two: the
 * numeric value (wert1 to wert4) and the first label (option1Text to option4Text of
 * manualSpreading). The shared bindings cover visibility, recommendation and optimization texts,
 * and three adjustable settings (drop position, disc speed, argus angle), each with a source,
 * min/max bounds and a current-versus-previous pair for comparison. The constructor loads the XAML
 * first and then subscribes the handler, and the handler does all the binding work.
 */
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SpreaderToolbox.Models.UI.CustomControls;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.ViewModels.OptimizationFolder;
using SpreaderToolbox.ViewModels;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace SpreaderToolbox.Views.OptimizationFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(Core.Models.Features.FeatureType.DropPosition)]
    public partial class TrichterPage : BaseContentPage
    {
        /// <summary>
        /// Creates the XAML controls, then hooks the binding-context handler, so the entries exist
        /// before any binding is applied to them.
        /// </summary>
        public TrichterPage()
        {
            // Instantiates entry1 to entry4 from the XAML; the handler dereferences these fields
            // directly, so it must not run before this call. Any binding context assigned while
            // the XAML loads is set before the subscription below and so does not reach the
            // handler.
            InitializeComponent();
            // From here on, every later BindingContext assignment re-runs the handler.
            BindingContextChanged += TrichterPage_BindingContextChanged;
        }

        /// <summary>
        /// Rebinds all four entries whenever the page's context changes; contexts of any other
        /// type, including null, leave the existing bindings untouched.
        /// </summary>
        private void TrichterPage_BindingContextChanged(object sender, EventArgs e)
        {
            // Exact type comparison: a null context yields null and fails, and a subclass of
            // TrichterPageViewModel also fails, so only that exact type triggers the binding.
            if (BindingContext?.GetType() == typeof(TrichterPageViewModel))
            {
                // Cannot be null here because the type check above already matched.
                var bcViewModel = BindingContext as TrichterPageViewModel;

                // Assigning the view model explicitly makes every path below resolve against it,
                // whatever context the XAML gave the entry. Calling SetBinding again for a
                // property replaces its earlier binding, so a second view model does not stack
                // bindings.
                entry1.BindingContext = bcViewModel;
                // All four entries bind visibility to the same isEasycheck flag, so they are shown
                // or hidden together.
                entry1.SetBinding(CustomNumericEntry.IsVisibleProperty, new Binding("isEasycheck"));

                // The recommendation text comes from the same empfText for every entry; the
                // numeric value on the next line is what distinguishes entry1.
                entry1.SetBinding(CustomNumericEntry.TextProperty, new Binding("empfText"));
                entry1.SetBinding(CustomNumericEntry.NumericValueProperty, new Binding("wert1"));
                // One of only two per-entry bindings; it reads from manualSpreading, while the
                // drop, speed and argus bindings below all read from normalSpreading.
                entry1.SetBinding(CustomNumericEntry.FirstLabelTextProperty, new Binding("SpreadSetting.manualSpreading.option1Text"));
                entry1.SetBinding(CustomNumericEntry.OptimizationTextProperty, new Binding("optimizationText"));
                // showZATS drives this flag and, further down, ShowArgus as well, so both parts of
                // the control toggle together.
                entry1.SetBinding(CustomNumericEntry.ShowZAtsProperty, new Binding("showZATS"));
                entry1.SetBinding(CustomNumericEntry.DropPointTextProperty, new Binding("dropPointtext"));
                // The source binding names where the current drop point comes from; the value
                // itself and its bounds follow.
                entry1.SetBinding(CustomNumericEntry.DropPositionSourceProperty, new Binding("dropPointSource"));
                // Dotted paths are resolved step by step, so replacing SpreadSetting or
                // normalSpreading on the view model updates these targets when the view model
                // raises change notifications.
                entry1.SetBinding(CustomNumericEntry.DropPositionProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                // Min and max are bound separately from the value, so the allowed range can change
                // at run time independently of the drop point.
                entry1.SetBinding(CustomNumericEntry.DropPositionMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDropPoint"));
                entry1.SetBinding(CustomNumericEntry.DropPositionMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDropPoint"));
                // Same path as DropPosition, so the first comparison value always equals the
                // displayed drop point; the second value comes from PreviousSpreadSetting, giving
                // the control the before and after values of the same field.
                entry1.SetBinding(CustomNumericEntry.FirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry1.SetBinding(CustomNumericEntry.SecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.dropPoint"));
                // Disc-speed block mirrors the drop-position block: label text, source, value,
                // then min and max.
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedTextProperty, new Binding("rotSpeed"));
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedSourceProperty, new Binding("rotSpeedSource"));
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDiscSpeed"));
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDiscSpeed"));
                // One command on the view model serves all four entries and every one of their
                // sub-values.
                entry1.SetBinding(CustomNumericEntry.ValueChangedManuallyCommandProperty, new Binding("textChangedManuallyCommand"));
                // Current and previous disc speed, paired as with the drop point above; the first
                // value repeats the RotationalSpeed path.
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry1.SetBinding(CustomNumericEntry.RotationalSpeedSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.discSpeed"));
                // Reuses showZATS rather than a separate argus flag.
                entry1.SetBinding(CustomNumericEntry.ShowArgusProperty, new Binding("showZATS"));
                entry1.SetBinding(CustomNumericEntry.ArgusSourceProperty, new Binding("argusSource"));
                // Argus angle follows the same value, bounds and comparison pattern as drop point
                // and disc speed.
                entry1.SetBinding(CustomNumericEntry.ArgusProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry1.SetBinding(CustomNumericEntry.ArgusMinValueProperty, new Binding("SpreadSetting.normalSpreading.minArgusAngle"));
                entry1.SetBinding(CustomNumericEntry.ArgusMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxArgusAngle"));
                // As with the other two settings, the first comparison value duplicates the bound
                // ArgusProperty path.
                entry1.SetBinding(CustomNumericEntry.ArgusFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry1.SetBinding(CustomNumericEntry.ArgusSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.argusAngle"));


                // entry2 receives the same bindings as entry1; only the numeric value and first
                // label differ.
                entry2.BindingContext = bcViewModel;
                entry2.SetBinding(CustomNumericEntry.IsVisibleProperty, new Binding("isEasycheck"));

                entry2.SetBinding(CustomNumericEntry.TextProperty, new Binding("empfText"));
                // Per-entry value: wert2.
                entry2.SetBinding(CustomNumericEntry.NumericValueProperty, new Binding("wert2"));
                // Per-entry label: option2Text.
                entry2.SetBinding(CustomNumericEntry.FirstLabelTextProperty, new Binding("SpreadSetting.manualSpreading.option2Text"));
                entry2.SetBinding(CustomNumericEntry.OptimizationTextProperty, new Binding("optimizationText"));
                entry2.SetBinding(CustomNumericEntry.ShowZAtsProperty, new Binding("showZATS"));
                entry2.SetBinding(CustomNumericEntry.DropPointTextProperty, new Binding("dropPointtext"));
                entry2.SetBinding(CustomNumericEntry.DropPositionSourceProperty, new Binding("dropPointSource"));
                // Drop position, speed and argus bindings point at the same normalSpreading fields
                // as entry1, so editing them in one entry shows in all four.
                entry2.SetBinding(CustomNumericEntry.DropPositionProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry2.SetBinding(CustomNumericEntry.DropPositionMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDropPoint"));
                entry2.SetBinding(CustomNumericEntry.DropPositionMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDropPoint"));
                entry2.SetBinding(CustomNumericEntry.FirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry2.SetBinding(CustomNumericEntry.SecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.dropPoint"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedTextProperty, new Binding("rotSpeed"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedSourceProperty, new Binding("rotSpeedSource"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDiscSpeed"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDiscSpeed"));
                // Same shared command as entry1.
                entry2.SetBinding(CustomNumericEntry.ValueChangedManuallyCommandProperty, new Binding("textChangedManuallyCommand"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry2.SetBinding(CustomNumericEntry.RotationalSpeedSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.discSpeed"));
                entry2.SetBinding(CustomNumericEntry.ShowArgusProperty, new Binding("showZATS"));
                entry2.SetBinding(CustomNumericEntry.ArgusSourceProperty, new Binding("argusSource"));
                entry2.SetBinding(CustomNumericEntry.ArgusProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry2.SetBinding(CustomNumericEntry.ArgusMinValueProperty, new Binding("SpreadSetting.normalSpreading.minArgusAngle"));
                entry2.SetBinding(CustomNumericEntry.ArgusMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxArgusAngle"));
                entry2.SetBinding(CustomNumericEntry.ArgusFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry2.SetBinding(CustomNumericEntry.ArgusSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.argusAngle"));

                // entry3 repeats the shared set with wert3 and option3Text.
                entry3.BindingContext = bcViewModel;
                entry3.SetBinding(CustomNumericEntry.IsVisibleProperty, new Binding("isEasycheck"));

                entry3.SetBinding(CustomNumericEntry.TextProperty, new Binding("empfText"));
                // Per-entry value: wert3.
                entry3.SetBinding(CustomNumericEntry.NumericValueProperty, new Binding("wert3"));
                // Per-entry label: option3Text.
                entry3.SetBinding(CustomNumericEntry.FirstLabelTextProperty, new Binding("SpreadSetting.manualSpreading.option3Text"));
                entry3.SetBinding(CustomNumericEntry.OptimizationTextProperty, new Binding("optimizationText"));
                entry3.SetBinding(CustomNumericEntry.ShowZAtsProperty, new Binding("showZATS"));
                entry3.SetBinding(CustomNumericEntry.DropPointTextProperty, new Binding("dropPointtext"));
                entry3.SetBinding(CustomNumericEntry.DropPositionSourceProperty, new Binding("dropPointSource"));
                entry3.SetBinding(CustomNumericEntry.DropPositionProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry3.SetBinding(CustomNumericEntry.DropPositionMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDropPoint"));
                entry3.SetBinding(CustomNumericEntry.DropPositionMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDropPoint"));
                entry3.SetBinding(CustomNumericEntry.FirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry3.SetBinding(CustomNumericEntry.SecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.dropPoint"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedTextProperty, new Binding("rotSpeed"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedSourceProperty, new Binding("rotSpeedSource"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDiscSpeed"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDiscSpeed"));
                // Same shared command again, so manual edits in entry3 reach the same handler as
                // those in the other entries.
                entry3.SetBinding(CustomNumericEntry.ValueChangedManuallyCommandProperty, new Binding("textChangedManuallyCommand"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry3.SetBinding(CustomNumericEntry.RotationalSpeedSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.discSpeed"));
                entry3.SetBinding(CustomNumericEntry.ShowArgusProperty, new Binding("showZATS"));
                entry3.SetBinding(CustomNumericEntry.ArgusSourceProperty, new Binding("argusSource"));
                entry3.SetBinding(CustomNumericEntry.ArgusProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry3.SetBinding(CustomNumericEntry.ArgusMinValueProperty, new Binding("SpreadSetting.normalSpreading.minArgusAngle"));
                entry3.SetBinding(CustomNumericEntry.ArgusMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxArgusAngle"));
                entry3.SetBinding(CustomNumericEntry.ArgusFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry3.SetBinding(CustomNumericEntry.ArgusSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.argusAngle"));

                // entry4 repeats the shared set with wert4 and option4Text; adding or removing a
                // shared binding means changing all four blocks alike.
                entry4.BindingContext = bcViewModel;
                entry4.SetBinding(CustomNumericEntry.IsVisibleProperty, new Binding("isEasycheck"));

                entry4.SetBinding(CustomNumericEntry.TextProperty, new Binding("empfText"));
                // Per-entry value: wert4.
                entry4.SetBinding(CustomNumericEntry.NumericValueProperty, new Binding("wert4"));
                // Per-entry label: option4Text.
                entry4.SetBinding(CustomNumericEntry.FirstLabelTextProperty, new Binding("SpreadSetting.manualSpreading.option4Text"));
                entry4.SetBinding(CustomNumericEntry.OptimizationTextProperty, new Binding("optimizationText"));
                entry4.SetBinding(CustomNumericEntry.ShowZAtsProperty, new Binding("showZATS"));
                entry4.SetBinding(CustomNumericEntry.DropPointTextProperty, new Binding("dropPointtext"));
                entry4.SetBinding(CustomNumericEntry.DropPositionSourceProperty, new Binding("dropPointSource"));
                entry4.SetBinding(CustomNumericEntry.DropPositionProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry4.SetBinding(CustomNumericEntry.DropPositionMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDropPoint"));
                entry4.SetBinding(CustomNumericEntry.DropPositionMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDropPoint"));
                entry4.SetBinding(CustomNumericEntry.FirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.dropPoint"));
                entry4.SetBinding(CustomNumericEntry.SecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.dropPoint"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedTextProperty, new Binding("rotSpeed"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedSourceProperty, new Binding("rotSpeedSource"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedMinValueProperty, new Binding("SpreadSetting.normalSpreading.minDiscSpeed"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxDiscSpeed"));
                // Shared manual-change command, as in the three blocks above.
                entry4.SetBinding(CustomNumericEntry.ValueChangedManuallyCommandProperty, new Binding("textChangedManuallyCommand"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.discSpeed"));
                entry4.SetBinding(CustomNumericEntry.RotationalSpeedSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.discSpeed"));
                // Argus visibility follows showZATS here as in the other entries.
                entry4.SetBinding(CustomNumericEntry.ShowArgusProperty, new Binding("showZATS"));
                entry4.SetBinding(CustomNumericEntry.ArgusSourceProperty, new Binding("argusSource"));
                entry4.SetBinding(CustomNumericEntry.ArgusProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                entry4.SetBinding(CustomNumericEntry.ArgusMinValueProperty, new Binding("SpreadSetting.normalSpreading.minArgusAngle"));
                entry4.SetBinding(CustomNumericEntry.ArgusMaxValueProperty, new Binding("SpreadSetting.normalSpreading.maxArgusAngle"));
                entry4.SetBinding(CustomNumericEntry.ArgusFirstValueToCompareProperty, new Binding("SpreadSetting.normalSpreading.argusAngle"));
                // The last binding; no further setup follows, so the page's behaviour after a
                // context change depends only on the bindings set in the four blocks.
                entry4.SetBinding(CustomNumericEntry.ArgusSecondValueToCompareProperty, new Binding("PreviousSpreadSetting.normalSpreading.argusAngle"));
            }
        }
    }
}
