/*
 * Keeps the latest ReferenceAggregation posted to it and raises ContentChanged so a surface
 * adapter can request a repaint. On PaintSurface it either clears the canvas when no aggregation
 * is held, or positions the view around the percentile point and hands the values to DrawValues.
 * Drawing uses degree-based coordinates, which Prepare maps to pixels with a flipped y axis and
 * the current zoom. Post has to be called before anything but an empty canvas is drawn.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Selviria.IoM.AppFramework.Core.Logging;
using SkiaSharp;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.Drawing.Skia;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Services;

using IRule = IDiagramElement;

/// <summary>
/// Painter to draw the basic circle indicating reference threshold and last samples during spreading and mounting.
/// </summary>
/// <remarks>Painting should be done with an implementation of <see cref="ISurfaceAdapter"/>.</remarks>
/// <seealso cref="ReferenceAggregationArgs"/>
public class ReferenceCirclePainter : IReferenceCirclePainter
{
    /// <summary>
    /// Each ZoomLevel step multiplies the zoom by 1.3, so level 2 gives 1.69 and level -1 gives
    /// about 0.77.
    /// </summary>
    private const float ZOOM_SCALE_FACTOR = 1.3f;
    private readonly IOnlineMonitoringService _onlineMonitoringService;
    private readonly TaggedLogger _logger;
    private readonly DiagramElements.IDiagramStyle _styles;
    /// <summary>
    /// Replaced wholesale by Post and read by the painting methods; null means the next paint only
    /// clears.
    /// </summary>
    private ReferenceAggregation? _values;
    private SKPoint _midpointPosition;
    /// <summary>
    /// Keeps its last value whenever CalculateWorkingModeIndicatorPosition returns early.
    /// </summary>
    private SKPoint _workingModeIndicatorPosition;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceCirclePainter"/> class.
    /// </summary>
    /// <param name="onlineMonitoringService">The service to retrieve UI critical information from.</param>
    /// <param name="logger">The logger for info on drawing.</param>
    public ReferenceCirclePainter(IOnlineMonitoringService onlineMonitoringService,
                          IIoMLogger logger)
    {
        _onlineMonitoringService = onlineMonitoringService;
        _logger = logger.WithTag("ArgusXT-online");
        _styles = ResourceDictionaryDiagramStyle.FromAssemblyResourceXaml("SpreaderToolbox.ArgusXTOnline.Drawing.DiagramResources.xaml");
    }

    /// <inheritdoc/>
    public void Post(ReferenceAggregationArgs input)
    {
        // A null args object or a null aggregation both leave IsEmpty true.
        _values = input?.ReferenceAggregation;
        ContentChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc/>
    public event EventHandler? ContentChanged;

    /// <inheritdoc/>
    public int ZoomLevel { get; set; }

    /// <inheritdoc/>
    public bool IsEmpty => _values is null;

    private float Zoom => MathF.Pow(ZOOM_SCALE_FACTOR, ZoomLevel);

    /// <inheritdoc/>
    public void PaintSurface(SKSurface surface, SKSizeI size)
    {
        var canvas = surface.Canvas;
        if (canvas is null)
        {
            // Returns before the stopwatch starts, so nothing is logged for this paint.
            return;
        }

        var sw = Stopwatch.StartNew();
        try
        {
            IRule rule;
            PaintingContext context;
            if (IsEmpty)
            {
                // No transform is applied in the empty case, so zoom and ratio are both 1.
                context = new PaintingContext(_styles, 1f, 1f);
                rule = new DrawEmpty(new CleanCanvas());
            }
            else
            {
                // Both positions must be computed before Prepare, because Prepare translates by
                // _midpointPosition.
                CalculateMidpointPosition();
                CalculateWorkingModeIndicatorPosition();

                context = Prepare(canvas, size);
                rule = new DrawValues(_midpointPosition, _workingModeIndicatorPosition, _values!, _onlineMonitoringService.Settings);
            }

            rule.Draw(canvas, context);
        }
        finally
        {
            // Sits in finally so the duration is logged even when drawing throws.
            _logger.Debug($"Reference canvas drawn in {sw.Elapsed}");
        }
    }

    private PaintingContext Prepare(SKCanvas canvas, SKSizeI size)
    {
        // At zoom 1 the window spans 30 units; at ZoomLevel 2 it shrinks to about 17.8, which
        // enlarges the content.
        var minSize = 30f / Zoom; //-15° to 15° is 30 degree window - zoomed in at 1:1 a mounting/spreading with 10kmh at distance 1m would fit
        // The larger side decides: on a 300×300 surface at zoom 1 the ratio is 10, and a
        // non-square surface crops its shorter side.
        var ratio = MathF.Max(size.Width / minSize, size.Height / minSize);
        canvas.Scale(ratio, -ratio);
        canvas.Translate(0, -minSize);
        // With the negative y scale, the midpoint lands at (15, -15) in scaled units, which is
        // pixel (150, 150) on a 300×300 surface, its center.
        canvas.Translate(-_midpointPosition.X + minSize / 2, -_midpointPosition.Y + minSize / 2);

        return new PaintingContext(_styles, Zoom, ratio);
    }

    private void CalculateMidpointPosition()
    {
        _midpointPosition = _values is not null ? _values.Percentile.ToPoint() : new SKPoint();
    }

    private void CalculateWorkingModeIndicatorPosition()
    {
        // The indicator is only updated while spreading with at least one tram line.
        if (_values is null || _values.WorkingMode != MachineWorkingMode.SPREADING || !_values.Tramlines.Any())
        {
            return;
        }

        var tenSamples = _values.Samples.TakeLastSafe(10).ToList();

        // Averages up to the last ten samples, converts the average to a throwing angle and stores
        // it as a point.
        _workingModeIndicatorPosition = tenSamples.Average().ToThrowingAngleEquivalent().ToPoint();
    }
}
