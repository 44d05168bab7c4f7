using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SkiaSharp;
using SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.Drawing.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.Tests.ArgusXTOnline;

public class ReferenceCirclePainterTests
{
    /// <summary>
    /// Renders onto a 200 x 200 offscreen surface and returns its pixels, so tests can ask which
    /// colours were drawn.
    /// </summary>
    private static SKColor[] Paint(IReferenceCirclePainter painter)
    {
        using var surface = SKSurface.Create(new SKImageInfo(200, 200));
        painter.PaintSurface(surface, new SKSizeI(200, 200));
        using var image = surface.Snapshot();
        using var bitmap = SKBitmap.FromImage(image);
        return bitmap.Pixels;
    }

    [Fact]
    public void Paints_the_references_tram_lines_and_working_mode_and_clears_without_values()
    {
        var painter = new ReferenceCirclePainter(new TestMonitoring(), new IoMLogger());
        var lane = new SpreaderMonitoringValue { normalizedThrowingWidthSk = 12, normalizedThrowingAngleSk = 20 };
        var poor = new SpreadQualityReference
        {
            normalizedThrowingWidthSk = 12, normalizedThrowingAngleSk = 20,
            distributionQuality = DistributionQuality.Poor, createdAt = DateTime.Now
        };
        // The lane's vector serves both as the current vector and as the whole history, with one
        // poor reference at the same point and two tram lines.
        var vector = MonitoringVector.FromValues(lane);
        painter.Post(new ReferenceAggregationArgs(new ReferenceAggregation(
            vector.ToThrowingAngleEquivalent(), new[] { poor }, new[] { lane, lane },
            MachineWorkingMode.SPREADING, vector, new[] { vector })));

        var pixels = Paint(painter);

        var style = ResourceDictionaryDiagramStyle.FromAssemblyResourceXaml("SpreaderToolbox.ArgusXTOnline.Drawing.DiagramResources.xaml");
        // Colours must match exactly, so at least one pixel of each element has to keep its full
        // style colour.
        Assert.Contains(style.Color(StyleKey.QualityReferencePoor), pixels);
        Assert.Contains(style.Color(StyleKey.WorkingModeIndicatorSpreadingOutline), pixels);
        Assert.False(painter.IsEmpty);

        // A null aggregation clears the painter: it reports empty and paints every pixel fully
        // transparent.
        painter.Post(new ReferenceAggregationArgs(null));

        Assert.True(painter.IsEmpty);
        Assert.All(Paint(painter), pixel => Assert.Equal(0, pixel.Alpha));
    }
}
