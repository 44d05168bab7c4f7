/*
 * Maps a machine type code to the terminals that can operate it, for display as selectable items.
 * Each item carries a terminal name, a shared checkmark icon and a flag saying whether that
 * terminal supports the calibration aid. Only the ten listed codes are known, and any other code
 * throws.
 */
using System.Collections.Generic;
using Selviria.IoM.UIFramework;
using SpreaderToolbox.Models.UI;
using Xamarin.Forms;

namespace SpreaderToolbox.Sources;

public class TerminalTypeItemSources
{
    /// <summary>
    /// Returns a new list on every call, so callers may add, remove or reorder items without
    /// affecting later calls. For example, "ZAM" yields four items, and only the first, EasySet,
    /// has CanCalibrationAid false.
    /// </summary>
    public static List<TerminalTypeItem> GetAvailableTerminals(string machineType)
    {
        // Matching uses exact, case-sensitive string equality, so "zam" or " ZAM" falls through to
        // the discard arm and throws SwitchExpressionException carrying the code. A null
        // machineType also reaches that arm. ZGB and ZGBU give the same single AmaTron+/3 item.
        // ZATS, ZGTS and ZGTX each give only ISOBus.
        return machineType switch
        {
            "ZAX" => new List<TerminalTypeItem>
            {
                new() { Name = "EasySet 2", Icon = IconFontSource, CanCalibrationAid = true },
            },
            "ZGB" => new List<TerminalTypeItem>
            {
                new() { Name = "AmaTron+/3", Icon = IconFontSource, CanCalibrationAid = true },
            },
            "ZGBU" => new List<TerminalTypeItem>
            {
                new() { Name = "AmaTron+/3", Icon = IconFontSource, CanCalibrationAid = true },
            },
            "ZAM" => new List<TerminalTypeItem>
            {
                new() { Name = "EasySet", Icon = IconFontSource, CanCalibrationAid = false },
                new() { Name = "EasySet 2", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "Amados+", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "AmaTron+/3", Icon = IconFontSource, CanCalibrationAid = true }
            },
            "ZAMU" => new List<TerminalTypeItem>
            {
                new() { Name = "Amados+", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "AmaTron+/3", Icon = IconFontSource, CanCalibrationAid = true },
            },
            "ZAV" => new List<TerminalTypeItem>
            {
                new() { Name = "EasySet", Icon = IconFontSource, CanCalibrationAid = false },
                new() { Name = "EasySet 2", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "Amados+", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "AmaTron+/3", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "AmaSpread+", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "AmaSpread 2", Icon = IconFontSource, CanCalibrationAid = true },
                new() { Name = "ISOBus", Icon = IconFontSource, CanCalibrationAid = true }
            },
            "ZATS" => new List<TerminalTypeItem>
            {
                new() { Name = "ISOBus", Icon = IconFontSource, CanCalibrationAid = true }
            },
            "ZGTS" => new List<TerminalTypeItem>
            {
                new() { Name = "ISOBus", Icon = IconFontSource, CanCalibrationAid = true }
            },
            "ZGTX" => new List<TerminalTypeItem>
            {
                new() { Name = "ISOBus", Icon = IconFontSource, CanCalibrationAid = true }
            },
            _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(machineType)
        };
    }

    /// <summary>
    /// Expression-bodied property, so every access creates a new FontImageSource, and each
    /// TerminalTypeItem gets its own icon instance. It draws the UIFramework checked glyph at size
    /// 24 in the primary colour.
    /// </summary>
    private static ImageSource IconFontSource => new FontImageSource
    {
        Glyph = Icons.CHECKED,
        FontFamily = "UIFrameworkIcons",
        Color = Selviria.IoM.UIFramework.Colors.Primary,
        Size = 24
    };
}
