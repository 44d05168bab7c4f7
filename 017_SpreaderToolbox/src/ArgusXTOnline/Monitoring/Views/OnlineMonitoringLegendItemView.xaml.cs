/*
 * Shows a legend entry that hosts a Skia drawing surface and paints a bound diagram element into
 * it. Setting DrawDelegate rebuilds the canvas: any previous surface adapter is removed from
 * CanvasContainer and disposed, and a new one wrapping the view is added. When PaintSurface is
 * called, it sizes the drawing from the container's layout size times the display density, centres
 * and scales the canvas in Prepare, and passes a PaintingContext to the element's Draw.
 * ResourceDictionaryDiagramStyle must be bound before painting.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SpreaderToolbox.ArgusXTOnline.Drawing.Skia;
using SpreaderToolbox.ArgusXTOnline.Drawing;
using SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineMonitoringLegendItemView : StackLayout, ICanvasPainter
    {
        /// <summary>
        /// Shared by all instances and read once, by the first constructor; while it is null, the
        /// paint code falls back to a density of 1.
        /// </summary>
        private static double? _density;

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(OnlineMonitoringLegendItemView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
            );

        public static readonly BindableProperty ResourceDictionaryDiagramStyleProperty = BindableProperty.Create(
            "ResourceDictionaryDiagramStyle",
            typeof(ResourceDictionaryDiagramStyle),
            typeof(OnlineMonitoringLegendItemView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
            );

        /// <summary>
        /// Changing this property calls UpdateCanvas, so each newly bound element gets a fresh
        /// surface, and null removes the surface.
        /// </summary>
        public static readonly BindableProperty DrawDelegateProperty = BindableProperty.Create(
            "DrawDelegate",
            typeof(IDiagramElement),
            typeof(OnlineMonitoringLegendItemView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: DrawDelegatePropertyChanged
            );

        public static readonly BindableProperty ZoomProperty = BindableProperty.Create(
            "Zoom",
            typeof(float),
            typeof(OnlineMonitoringLegendItemView),
            defaultValue: 1f,
            defaultBindingMode: BindingMode.OneWay
            );

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ResourceDictionaryDiagramStyle ResourceDictionaryDiagramStyle
        {
            get { return (ResourceDictionaryDiagramStyle)GetValue(ResourceDictionaryDiagramStyleProperty); }
            set { SetValue(ResourceDictionaryDiagramStyleProperty, value); }
        }

        public IDiagramElement DrawDelegate
        {
            get { return (IDiagramElement)GetValue(DrawDelegateProperty); }
            set { SetValue(DrawDelegateProperty, value); }
        }

        private static void DrawDelegatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is OnlineMonitoringLegendItemView view)
            {
                (view as OnlineMonitoringLegendItemView).UpdateCanvas();
            }
        }

        public float Zoom
        {
            get { return (float)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public OnlineMonitoringLegendItemView() : base()
        {
            
            // Only the first instance queries the display; later instances reuse the cached value.
            if (!_density.HasValue) _density = DeviceDisplay.MainDisplayInfo.Density;

            InitializeComponent();
        }

        private void UpdateCanvas()
        {
            // With no element to draw, any existing surface is torn down and no new one is
            // created.
            if (DrawDelegate == null)
            {
                RemoveCanvas();
                return;
            }
            InitializeCanvas();
        }

        private void InitializeCanvas()
        {
            // Removing first keeps at most one surface view in CanvasContainer and disposes the
            // adapter it replaces.
            RemoveCanvas();

            if (UseHardwareAcceleratedView)
            {
                Surface = new GLSurfaceAdapter(new CustomGLView(), this);
            }
            else
            {
                Surface = new CanvasSurfaceAdapter(new SKCanvasView(), this);
            }
            CanvasContainer.Children.Add(Surface.View);
        }

        public void RemoveCanvas()
        {
            // Returns early when no surface exists, so repeated calls do nothing.
            if (Surface == null) return;
            
            CanvasContainer.Children.Remove(Surface.View);
            // The view is detached from the layout before its adapter is disposed, and the
            // reference is cleared so UpdateCanvas can build a new one.
            Surface.Dispose();
            Surface = null;
        }

        #region ICanvasPainter - Implementation

        public bool UseHardwareAcceleratedView => true;
        public ISurfaceAdapter Surface { get; set; }

        public void PaintSurface(SKSurface surface, SKSizeI size)
        {
            // Fails before any drawing if the style binding is missing, since the PaintingContext
            // needs it.
            if (ResourceDictionaryDiagramStyle == null)
                throw new ArgumentException("You have to set the binding of ResourceDictionaryDiagramStyle!");

            if (surface != null)
            {
                SKCanvas canvas = surface.Canvas;

                // The pixel size comes from the container's layout size times the cached density,
                // e.g. 100 by 40 at density 2 gives 200 by 80.
                int width = (int)(_density.GetValueOrDefault(1) * CanvasContainer.Width);
                int height = (int)(_density.GetValueOrDefault(1) * CanvasContainer.Height);

                PaintingContext context = Prepare(canvas, new SKSizeI(width, height));
                DrawDelegate.Draw(canvas, context);
            }
        }

        private PaintingContext Prepare(SKCanvas canvas, SKSizeI size)
        {
            // Moves the origin to the canvas centre and scales so that 10/Zoom diagram units span
            // the larger side. For 200 by 80 and Zoom 1, the origin is (100, 40) and the factor is
            // max(200, 80) / 10 = 20. With Zoom 2 the factor becomes 40.
            float scaleX = size.Width * 0.5f;
            float scaleY = size.Height * 0.5f;
            float localZoom = Zoom;
            // A zero zoom is treated as 1, which avoids dividing 10 by zero.
            if (Math.Abs(localZoom) < float.Epsilon) localZoom = 1.0f;
            float actualZoomFactor = 10.0f / localZoom;
            float factor = MathF.Max(size.Width / actualZoomFactor, size.Height / actualZoomFactor);

            canvas.Translate(scaleX, scaleY);
            canvas.Scale(factor, factor);
            
            // Zoom ist 1, da ich es schon im Canvas vorberechne.
            return new PaintingContext(
                ResourceDictionaryDiagramStyle,
                1.0f,
                factor
                );
        }

        #endregion
    }
}
