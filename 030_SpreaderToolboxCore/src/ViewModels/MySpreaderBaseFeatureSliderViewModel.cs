namespace SpreaderToolbox.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.ComponentModel;
    using Selviria.IoM.UIFramework.Extensions;
    using Selviria.IoM.UIFramework.Services;
    using Selviria.IoM.UIFramework.ViewModels.FeatureSlider;
    using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
    using SpreaderToolbox.Core.Interfaces;
    using SpreaderToolbox.Core.Services;
    using SpreaderToolbox.Core.XmlParser;
    using Xamarin.Essentials.Interfaces;
    using Xamarin.Forms;

    /// <summary>
    /// A feature's introduction slider: one slide per page of the feature's XML resource (header,
    /// "-" separated points, an image per slide index); the last slide's button opens the feature.
    /// </summary>
    public abstract class MySpreaderBaseFeatureSliderViewModel : ObservableObject, IFeatureSliderViewModel
    {
        /// <summary>
        /// Share of the display width the slide images take.
        /// </summary>
        private const double IMAGE_WIDTH_SHARE = 0.8;

        private readonly IReportService reportService;
        private readonly IXmlParserService xmlParserService;
        private readonly IDeviceDisplay deviceDisplay;
        private readonly IBulletinParsingService bulletinParsingService;
        private IReadOnlyList<IFeatureSliderItemViewModel> items = Array.Empty<IFeatureSliderItemViewModel>();

        protected MySpreaderBaseFeatureSliderViewModel(IReportService reportService, IXmlParserService xmlParserService,
            INavigationStackService navigationStackService, IDeviceDisplay deviceDisplay, IBulletinParsingService bulletinParsingService)
        {
            this.reportService = reportService;
            this.xmlParserService = xmlParserService;
            NavigationStackService = navigationStackService;
            this.deviceDisplay = deviceDisplay;
            this.bulletinParsingService = bulletinParsingService;
            // Title is read here, so a subclass's override runs before its own constructor body.
            NavigationBarViewModel = new NavigationBarViewModel(Title)
            {
                LeadingImageSource = Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont(),
                LeadingCommand = new Command(() => NavigationStackService.GoBack()),
            };
        }

        protected INavigationStackService NavigationStackService { get; }

        public INavigationBarViewModel NavigationBarViewModel { get; }

        /// <summary>
        /// The embedded XML resource (in the subclass's assembly) the slides are read from.
        /// </summary>
        protected abstract string XmlFilename { get; }

        protected abstract string Title { get; }

        protected abstract string ButtonText { get; }

        public IReadOnlyList<IFeatureSliderItemViewModel> Items
        {
            get => items;
            private set => SetProperty(ref items, value);
        }

        protected abstract ImageSource LoadImage(int index, Size imageSize);

        protected abstract Task GoToFeaturePage();

        public Task Init(CancellationToken cancellationToken = default)
        {
            var display = deviceDisplay.MainDisplayInfo;
            // Pixels divided by density give device-independent units: 1080 px at density 3 is
            // 360, times 0.8 is 288. Zero density gives a 0 by 0 size.
            var width = display.Density > 0 ? display.Width / display.Density * IMAGE_WIDTH_SHARE : 0;
            var imageSize = new Size(width, width);
            // Looked up in the subclass's assembly, so a subclass elsewhere finds its own
            // resource.
            var pages = xmlParserService.ParseContentPageForCurrentLanguage(XmlFilename, GetType().Assembly).Content;
            // The page's position is the image index, so images line up with slides.
            var slides = pages.Select((page, index) => new FeatureSliderItemViewModel(page.Header, LoadImage(index, imageSize),
                bulletinParsingService.Parse(page.Body, '-', BulletinViewModelSign), imageSize)).ToList();
            // A resource with no pages gives an empty slider and no button.
            if (slides.Count > 0)
            {
                slides[^1].ButtonTitle = ButtonText;
                slides[^1].ButtonCommand = new Command(() => GoToFeaturePage());
                slides[^1].IsButtonVisible = true;
            }
            // Replaced in one assignment, so bindings see a single change.
            Items = slides;
            // All work is synchronous; a parse failure throws from the call rather than faulting
            // the task.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The slider stays empty; the failure is reported.
        /// </summary>
        public bool HandleInitFailure(Exception exception)
        {
            reportService.SendCrashReport(exception);
            return true;
        }

        /// <summary>
        /// Bullets in the slide body use the framework's default sign.
        /// </summary>
        private const string BulletinViewModelSign = Selviria.IoM.UIFramework.ViewModels.BulletinViewModel.DEFAULT_SIGN;
    }
}
