using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SkiaSharp;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
/// Diagram style read from a XAML resource dictionary embedded in this assembly: each keyed
/// <c>Color</c> is a colour, each other keyed entry (<c>x:Single</c>, <c>x:Double</c>) a size in pixels.
/// </summary>
public sealed class ResourceDictionaryDiagramStyle : IDiagramStyle
{
    private const string XAML_NAMESPACE = "http://schemas.microsoft.com/winfx/2009/xaml";

    private readonly IReadOnlyDictionary<string, SKColor> _colors;
    private readonly IReadOnlyDictionary<string, float> _sizes;

    private ResourceDictionaryDiagramStyle(IReadOnlyDictionary<string, SKColor> colors, IReadOnlyDictionary<string, float> sizes)
    {
        _colors = colors;
        _sizes = sizes;
    }

    public static ResourceDictionaryDiagramStyle FromAssemblyResourceXaml(string resourceName)
    {
        using var stream = typeof(ResourceDictionaryDiagramStyle).GetTypeInfo().Assembly.GetManifestResourceStream(resourceName)
                           ?? throw new FileNotFoundException($"No resource {resourceName} in this assembly");
        var entries = XDocument.Load(stream).Root!.Elements()
            .Where(e => e.Attribute(XName.Get("Key", XAML_NAMESPACE)) != null)
            .ToArray();
        string KeyOf(XElement e) => e.Attribute(XName.Get("Key", XAML_NAMESPACE))!.Value;

        return new ResourceDictionaryDiagramStyle(
            entries.Where(e => e.Name.LocalName == "Color").ToDictionary(KeyOf, e => SKColor.Parse(e.Value.Trim())),
            entries.Where(e => e.Name.LocalName != "Color").ToDictionary(KeyOf, e => float.Parse(e.Value.Trim(), CultureInfo.InvariantCulture)));
    }

    public SKColor Color(string key) => _colors.TryGetValue(key, out var color) ? color : throw new KeyNotFoundException($"No colour {key} in the diagram style");

    public float Size(string key) => _sizes.TryGetValue(key, out var size) ? size : throw new KeyNotFoundException($"No size {key} in the diagram style");
}
