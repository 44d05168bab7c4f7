/*
 * A Grid that hosts a Skia drawing surface for a bound view model, which also serves as the canvas
 * painter. Setting ViewModel stores it as the painter, republishes its zoom command and rebuilds
 * the surface. Clearing ViewModel tears the surface down. The painter's hardware-acceleration flag
 * chooses between a GL-backed adapter and a plain canvas adapter, and the painter is handed that
 * adapter as its Surface.
 */
using SpreaderToolbox.ArgusXTOnline.Drawing;
using SpreaderToolbox.ArgusXTOnline.Drawing.Skia;
using SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Views.CustomViews;
using SkiaSharp.Views.Forms;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArgusXTCanvasPainterView : Grid {

        public static readonly BindableProperty InfoButtonClickedCommandProperty =
            BindableProperty.Create(
                nameof(InfoButtonClickedCommand),
                typeof(ICommand),
                typeof(ArgusXTCanvasPainterView),
                defaultBindingMode: BindingMode.OneWay);

        private ICanvasPainter _canvasPainter;

        private ISurfaceAdapter _surfaceAdapter;

        public ArgusXTCanvasPainterView() {
            InitializeComponent();

            InfoImageButton.Source = NamedResource.Icon("ic_system_info");
            PlusIcon.Source = NamedResource.Icon("ic_system_add_white");
            MinusIcon.Source = NamedResource.Icon("ic_system_close_white");
        }

        public ICommand InfoButtonClickedCommand {
            get => (ICommand)GetValue(InfoButtonClickedCommandProperty);
            set => SetValue(InfoButtonClickedCommandProperty, value);
        }

        /// <summary>
        /// A plain property rather than a bindable one, so OnViewModelSet has to announce its
        /// changes itself.
        /// </summary>
        public ICommand ZoomCommand { get; private set; }

        public static readonly BindableProperty ViewModelProperty =
          BindableProperty.Create(
              nameof(ViewModel),
              typeof(ArgusXTCanvasPainterViewModel),
              typeof(ArgusXTCanvasPainterView),
              defaultBindingMode: BindingMode.TwoWay,
              propertyChanged: ViewModelPropertyChanged);

        public ArgusXTCanvasPainterViewModel ViewModel {
            get => (ArgusXTCanvasPainterViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        /// <summary>
        /// The `as` cast turns any value that is not this view model type into null, which sends it
        /// down the removal path.
        /// </summary>
        private static void ViewModelPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            ((ArgusXTCanvasPainterView)bindable).OnViewModelSet(newValue as ArgusXTCanvasPainterViewModel);
        }

        private void OnViewModelSet(ArgusXTCanvasPainterViewModel viewModel) {
            if (viewModel is not null) {
                _canvasPainter = viewModel;
                ZoomCommand = viewModel.ZoomCommand;

                InitializeCanvas();
            } else {
                _canvasPainter = null;
                ZoomCommand = null;

                RemoveCanvas();
            }

            // This runs on both branches so bindings to ZoomCommand refresh whether the command
            // was set or cleared.
            OnPropertyChanged(nameof(ZoomCommand));
        }

        private void InitializeCanvas() {
            // Removing the old surface first means setting the view model again never leaves two
            // surfaces in the container.
            RemoveCanvas();

            if (_canvasPainter.UseHardwareAcceleratedView) {
                _surfaceAdapter = new GLSurfaceAdapter(new CustomGLView(), _canvasPainter);
            } else {
                _surfaceAdapter = new CanvasSurfaceAdapter(new SKCanvasView(), _canvasPainter);
            }

            _canvasPainter.Surface = _surfaceAdapter;
            CanvasContainer.Children.Add(_surfaceAdapter.View);
        }

        private void RemoveCanvas() {
            if (_surfaceAdapter is null) {
                return;
            }

            // The view is detached before its adapter is disposed. The field is then cleared, so a
            // repeated call returns early.
            CanvasContainer.Children.Remove(_surfaceAdapter.View);
            _surfaceAdapter.Dispose();
            _surfaceAdapter = null;
        }
    }
}
