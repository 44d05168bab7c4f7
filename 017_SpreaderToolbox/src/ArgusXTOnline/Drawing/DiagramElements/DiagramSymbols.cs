using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
/// The tram lines as dots, the latest one larger and in its own colour. Without positions (as in the
/// legend) one latest tram line is drawn at the origin.
/// </summary>
public sealed class DrawTramLines : IDiagramElement
{
    private readonly IReadOnlyList<SKPoint> _tramLines;

    public DrawTramLines(params SKPoint[] tramLines) => _tramLines = tramLines.Length > 0 ? tramLines : new[] { SKPoint.Empty };

    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        using var tramLine = context.Fill(StyleKey.TramLine);
        using var latestTramLine = context.Fill(StyleKey.LatestTramLine);
        foreach (var point in _tramLines.Take(_tramLines.Count - 1))
            canvas.DrawCircle(point, context.Pixels(StyleKey.RadiusTramLine), tramLine);
        canvas.DrawCircle(_tramLines[^1], context.Pixels(StyleKey.RadiusLatestTramLine), latestTramLine);
    }
}

/// <summary>
/// Where the machine spreads now: filled while spreading, a grey ring otherwise.
/// </summary>
public sealed class DrawWorkingModeIndicator : IDiagramElement
{
    private readonly SKPoint _position;
    private readonly bool _spreading;

    public DrawWorkingModeIndicator(SKPoint position = default, bool spreading = true)
    {
        _position = position;
        _spreading = spreading;
    }

    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        var radius = context.Pixels(StyleKey.RadiusWorkingModeIndicator);
        if (_spreading)
        {
            using var fill = context.Fill(StyleKey.WorkingModeIndicatorSpreadingFillColor);
            using var outline = context.Stroke(StyleKey.WorkingModeIndicatorSpreadingOutline);
            canvas.DrawCircle(_position, radius, fill);
            canvas.DrawCircle(_position, radius, outline);
        }
        else
        {
            using var outline = context.Stroke(StyleKey.WorkingModeIndicatorNotSpreading);
            canvas.DrawCircle(_position, radius, outline);
        }
    }
}

/// <summary>
/// Spread quality references as dashed circles of the reference radius, coloured by their quality.
/// </summary>
public sealed class DrawSpreadQualityReferences : IDiagramElement
{
    private readonly DistributionQuality _quality;
    private readonly float _radius;
    private readonly IReadOnlyList<SKPoint> _positions;

    public DrawSpreadQualityReferences(DistributionQuality quality, float radius, params SKPoint[] positions)
    {
        _quality = quality;
        _radius = radius;
        _positions = positions.Length > 0 ? positions : new[] { SKPoint.Empty };
    }

    public static string ColorKeyFor(DistributionQuality quality) => quality switch
    {
        DistributionQuality.Excelent or DistributionQuality.Good => StyleKey.QualityReferenceGood,
        DistributionQuality.Poor => StyleKey.QualityReferencePoor,
        _ => StyleKey.QualityReferenceBad
    };

    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        using var paint = context.DashedStroke(ColorKeyFor(_quality), StyleKey.QualityDashLength, StyleKey.QualityDashWidth);
        foreach (var position in _positions)
            canvas.DrawCircle(position, _radius, paint);
    }
}

/// <summary>
/// The tolerance range around the PT1 filter value.
/// </summary>
public sealed class DrawPT1Filter : IDiagramElement
{
    private readonly float _radius;
    private readonly SKPoint _position;

    public DrawPT1Filter(float radius, SKPoint position = default)
    {
        _radius = radius;
        _position = position;
    }

    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        using var paint = context.Stroke(StyleKey.PT1Filter);
        canvas.DrawCircle(_position, _radius, paint);
    }
}

/// <summary>
/// The median of the last four tram lines, the midpoint of the diagram.
/// </summary>
public sealed class DrawMidpoint : IDiagramElement
{
    private readonly SKPoint _position;

    public DrawMidpoint(SKPoint position = default) => _position = position;

    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        using var paint = context.DashedStroke(StyleKey.Midpoint, StyleKey.MidpointDashLength, StyleKey.MidpointDashSpacing);
        paint.StrokeWidth = context.Pixels(StyleKey.MidpointDashWidth);
        canvas.DrawCircle(_position, context.Pixels(StyleKey.RadiusMidpoint), paint);
    }
}
