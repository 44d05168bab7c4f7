/*
 * Holds one legend entry for the online monitoring diagram: its text, the diagram element that
 * draws it, a style and a zoom factor. Only DrawDelegate raises change notification, and disposing
 * sets it to null so bindings release the element.
 */
using System;
using Prism.Mvvm;
using SpreaderToolbox.ArgusXTOnline.Drawing.DiagramElements;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.ItemViewModels
{
    public class OnlineMonitoringLegendItemViewModel : BindableBase, IDisposable
    {
        private IDiagramElement _drawDelegate;

        public OnlineMonitoringLegendItemViewModel(string text, IDiagramElement drawDelegate, ResourceDictionaryDiagramStyle style, float zoom = 1)
        {
            Text = text;
            DrawDelegate = drawDelegate;
            ResourceDictionaryDiagramStyle = style;

            Zoom = zoom;
        }

        public string Text { get; }
        public IDiagramElement DrawDelegate
        {
            get => _drawDelegate;
            private set => SetProperty(ref _drawDelegate, value);
        }
        public ResourceDictionaryDiagramStyle ResourceDictionaryDiagramStyle { get; }
        public float Zoom { get; }

        /// <summary>
        /// Cleanup happens only when disposing is true; the finalizer passes false and so does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawDelegate = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Once disposed explicitly, the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        ~OnlineMonitoringLegendItemViewModel()
        {
            Dispose(false);
        }
    }
}
