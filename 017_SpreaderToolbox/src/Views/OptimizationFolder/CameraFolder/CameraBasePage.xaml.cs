/*
 * Camera page code-behind that links the camera view's events to the page's view model, forwards
 * shutter taps and toggles the flash. The view model's canCapture and cameraLoading flags are the
 * shared state: availability, busy and loading events set them, and canCapture decides whether an
 * incoming photo is stored. The constructor subscribes to the events, OnAppearing opens the camera
 * and builds the focus box, and OnDisappearing switches the flash off.
 */
using Prism.Navigation;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.ViewModels.OptimizationFolder;
using SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CameraFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraBasePage : OrientationPage
    {
        /// <summary>
        /// Holds the last flash state sent to the camera; it starts off, matching the icon set in
        /// the constructor.
        /// </summary>
        private bool flash = false;
        private float CAMERA_BUTTON_CONTAINER_WIDTH = 70;

        public CameraBasePage()
        {
            InitializeComponent();
            this.CameraView.Photo += HandlePictureTaken;
            this.CameraView.AvailabilityChange += HandleCameraAvailability;
            this.CameraView.Loading += HandleLoading;
            this.CameraView.Busy += HandleBusy;
            this.FlashButton.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.flash_off.png");
        }

        protected override void OnAppearing()
        {
            this.CameraView.NotifyOpenCamera(true);
            this.FocusView.CreateBox();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Switches the flash off when the page leaves the screen.
            this.CameraView.NotifyFlash(false);
            base.OnDisappearing();
        }

        private void HandleShutter(object sender, EventArgs e)
        {
            this.CameraView.NotifyShutter();
        }

        private async void HandleFlash(object sender, EventArgs e)
        {
            // The icon and the field change together, and then the new value is sent to the
            // camera.
            if (flash)
            {
                this.FlashButton.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.flash_off.png");
                flash = false;
            }
            else
            {
                this.FlashButton.Source = ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.flash_on.png");
                flash = true;
            }
            this.CameraView.NotifyFlash(flash);
        }

        void HandlePictureTaken(object sender, ValteRel.Models.ImagePayload data)
        {
            // A photo that arrives while canCapture is false is discarded.
            if ((this.BindingContext as CameraBasePageViewModel).canCapture)
            {
                (this.BindingContext as CameraBasePageViewModel).AddPhoto(data);
            }
        }

        void HandleCameraAvailability(object sender, bool available)
        {
            (this.BindingContext as CameraBasePageViewModel).canCapture = available;
            // When the camera becomes available, the loading flag is cleared and the orientation
            // is worked out on the main thread, where Height and Width are read.
            if (available)
            {
                (this.BindingContext as CameraBasePageViewModel).cameraLoading = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A page taller than it is wide counts as portrait; for example, 400 by 800
                    // gives Portait, and 800 by 400 gives LandscapeLeft.
                    Orientation orientation = this.Height > this.Width ? Orientation.Portait : Orientation.LandscapeLeft;
                    HandleOrientationChange(null, orientation);
                });
            }
        }

        void HandleOrientationChange(object sender, Orientation arg)
        {
            
        }

        void HandleBusy(object sender, bool e)
        {
            if (this.BindingContext is CameraBasePageViewModel cameraBasePageViewModel)
            {
                cameraBasePageViewModel.cameraLoading = e;
            }
        }
        /// <summary>
        /// Loading and Busy both write the same flag, so whichever event is raised last sets it.
        /// </summary>
        void HandleLoading(object sender, bool e)
        {
            if (this.BindingContext is CameraBasePageViewModel cameraBasePageViewModel)
            {
                cameraBasePageViewModel.cameraLoading = e;
            }
        }

    }
}
