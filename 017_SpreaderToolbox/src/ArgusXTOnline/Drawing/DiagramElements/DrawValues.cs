using System.Linq;
using SkiaSharp;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.Drawing.Skia;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

/// <summary>
/// The whole reference circle: the spread quality references within their radius, the tolerance
/// range around the PT1 filter value, the tram lines, the midpoint and the working mode indicator,
/// in throwing angle equivalent units.
/// </summary>
public sealed class DrawValues : IDiagramElement
{
    private readonly IDiagramElement[] _elements;

    public DrawValues(SKPoint midpoint, SKPoint workingModeIndicator, ReferenceAggregation values, OnlineMonitoringSettings settings)
    {
        var references = values.SpreadQualityReferences
            .Where(r => r.normalizedThrowingAngleSk != null && r.normalizedThrowingWidthSk != null)
            .GroupBy(r => r.distributionQuality)
            .Select(g => (IDiagramElement)new DrawSpreadQualityReferences(g.Key, settings.RadiusEvaluationReferences,
                g.Select(r => MonitoringVector.FromReference(r).ToThrowingAngleEquivalent().ToPoint()).ToArray()));
        var tramLines = values.Tramlines
            .Where(t => t.normalizedThrowingAngleSk != null && t.normalizedThrowingWidthSk != null)
            .Select(t => MonitoringVector.FromValues(t).ToThrowingAngleEquivalent().ToPoint())
            .ToArray();

        _elements = new IDiagramElement[] { new CleanCanvas() }
            .Concat(references)
            .Append(new DrawPT1Filter(settings.DeviationDwellingTime, values.PT1Value.ToThrowingAngleEquivalent().ToPoint()))
            .Concat(tramLines.Length > 0 ? new IDiagramElement[] { new DrawTramLines(tramLines) } : new IDiagramElement[0])
            .Append(new DrawMidpoint(midpoint))
            .Append(new DrawWorkingModeIndicator(workingModeIndicator, values.WorkingMode == MachineWorkingMode.SPREADING))
            .ToArray();
    }

    public void Draw(SKCanvas canvas, PaintingContext context)
    {
        foreach (var element in _elements)
            element.Draw(canvas, context);
    }
}
