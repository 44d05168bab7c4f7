/*
 * Connects a reference-circle painter to a Skia canvas view: the view assigns Surface and calls
 * PaintSurface, which hands the drawing to the painter, while zoom commands and painter content
 * changes invalidate Surface to force a repaint. IsLoading mirrors the painter's IsEmpty. Content
 * changes reach the view only between RegisterEvents and UnregisterEvents.
 */
using SpreaderToolbox.ArgusXTOnline.Drawing;
using SpreaderToolbox.ArgusXTOnline.Drawing.Services;
using SkiaSharp;
using Xamarin.Forms;
using SpreaderToolbox.ArgusXTOnline.Drawing.Skia;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels
{
    public class ArgusXTCanvasPainterViewModel : Prism.Mvvm.BindableBase, ICanvasPainter
    {
        private readonly IReferenceCirclePainter _circlePainter;

        public bool UseHardwareAcceleratedView => true;

        /// <summary>
        /// Surface used for invalidating.
        /// </summary>
        public ISurfaceAdapter Surface { get; set; }
        public System.Windows.Input.ICommand ZoomCommand { get; }

        public ArgusXTCanvasPainterViewModel(IReferenceCirclePainter circlePainter)
        {
            _circlePainter = circlePainter;
            _circlePainter.ZoomLevel = 0;
            ZoomCommand = new Command<bool>(DoZoom);
        }

        public bool IsLoading => _circlePainter.IsEmpty;

        private void DoZoom(bool zoomIn)
        {
            _circlePainter.ZoomLevel += zoomIn ? 1 : -1;
            Surface?.InvalidateSurface();
        }

        private void OnGraphContentChanged(object sender, System.EventArgs args)
        {
            Surface?.InvalidateSurface();
            // IsLoading is computed from the painter rather than stored, so its change has to be
            // announced by hand.
            RaisePropertyChanged(nameof(IsLoading));
        }

        public void PaintSurface(SKSurface surface, SKSizeI size)
        {
            _circlePainter.PaintSurface(surface, size);
            RaisePropertyChanged(nameof(IsLoading));
        }

        public void RegisterEvents()
        {
            // Detaching first means a second RegisterEvents call does not attach the handler
            // twice.
            UnregisterEvents();
            _circlePainter.ContentChanged += OnGraphContentChanged;
        }

        public void UnregisterEvents()
        {
            _circlePainter.ContentChanged -= OnGraphContentChanged;
        }
    }
}
