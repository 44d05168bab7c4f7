/*
 * A painter sits at the end of a dataflow as a sink for ReferenceAggregationArgs and renders onto
 * a Skia surface of a given pixel size. It exposes a ContentChanged event, a readable and writable
 * ZoomLevel, and an IsEmpty flag.
 */
using System;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SkiaSharp;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Services
{
    public interface IReferenceCirclePainter : ISink<ReferenceAggregationArgs>
    {
        void PaintSurface(SKSurface surface, SKSizeI size);

        event EventHandler ContentChanged;
        
        int ZoomLevel { set; get; }

        bool IsEmpty { get; }
    }
}
