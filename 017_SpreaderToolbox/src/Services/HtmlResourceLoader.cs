/*
 * Loads a legal text (privacy, imprint, terms or licenses) from embedded HTML resources and wraps
 * it in a web view source. The culture and report services are resolved lazily from the Prism
 * container on first load. The user's primary language is tried first, then the fallback language,
 * with a crash report sent when the fallback is needed. A viewport tag and the embedded stylesheet
 * are added around the HTML, with the stylesheet's text color placeholder replaced by the app's
 * primary font color.
 */
using Selviria.IoM.UIFramework;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Synchronization;
using Xamarin.Forms;
using SpreaderToolbox.Core.Resources;
using Prism;
using Prism.Ioc;

namespace SpreaderToolbox.Services
{
    /// <inheritdoc cref="IHtmlResourceLoader"/>
    public class HtmlResourceLoader : IHtmlResourceLoader
    {
        private const string BASE_FILENNAME = "SpreaderToolbox.Resources.Texte.";

        /// <summary>
        /// The {0} placeholder is filled with a language code by LoadHtmlFileWithFallback.
        /// </summary>
        private const string PRIVACY_FILENAME = "SpreaderToolbox.Resources.Texte.Datenschutz.MR018-B-Datenschutzerklaerung_mySpreader_{0}.html";
        private const string IMPRESS_FILENAME = "SpreaderToolbox.Resources.Texte.Impressum.Impressum_EVROLIX-WERKE_{0}.html";
        private const string TERMS_FILENAME = "SpreaderToolbox.Resources.Texte.Nutzungsbedingungen.MR019-B-Nutzungsbedingungen_mySpreader_{0}.html";
        private const string LICENSES_FILENAME = "SpreaderToolbox.Resources.Texte.ausgabe.html";

		private ICultureInfoService _cultureInfoService;
		private IReportService _reportService;

        /// <inheritdoc />
        public HtmlWebViewSource Load(LegalTextType textType)
        {
            // An unknown text type yields an empty string and therefore an empty web view source.
            var htmlText = textType switch
            {
                LegalTextType.PRIVACY => LoadHtmlFileWithFallback(PRIVACY_FILENAME),
                LegalTextType.IMPRESS => LoadHtmlFileWithFallback(IMPRESS_FILENAME),
                LegalTextType.TERMS => LoadHtmlFileWithFallback(TERMS_FILENAME),
                LegalTextType.LICENSES => LoadHtmlFileWithFallback(LICENSES_FILENAME),
                _ => string.Empty
            };
            if (string.IsNullOrWhiteSpace(htmlText))
                return new HtmlWebViewSource();

            htmlText = InsertCssIntoHtml(htmlText);
            return new HtmlWebViewSource { Html = htmlText };
        }

        private string LoadHtmlFileWithFallback(string filename, string fallback = "en")
        {
            // Resolved on first use instead of injected; later calls reuse the cached instances.
            _cultureInfoService ??= PrismApplicationBase.Current.Container.Resolve<ICultureInfoService>();
            _reportService ??= PrismApplicationBase.Current.Container.Resolve<IReportService>();
			var targetLanguage = _cultureInfoService?.PrimaryLanguage ?? fallback;
			var content = ResourceLoader.ReadEmbeddedResource(string.Format(filename, targetLanguage), null);
			// A missing or blank localized file triggers a second read in the fallback language
			// and a crash report naming both languages; the fallback result is returned even if it
			// is blank too.
			if (string.IsNullOrWhiteSpace(content))
			{
				content = ResourceLoader.ReadEmbeddedResource(string.Format(filename, fallback), null);
				_reportService?.SendCrashReport(new ResourceNotFoundException(filename, targetLanguage, fallback));
			}
			return content;
        }

        private static string InsertCssIntoHtml(string content)
        {
            // The result is the viewport meta tag, then the HTML, then a style block holding the
            // stylesheet.
            var css = "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>\n";
            var stylesheetContent = ResourceLoader.ReadEmbeddedResource("SpreaderToolbox.Resources.Texte.styles.css", null);
            stylesheetContent = stylesheetContent.Replace("TEXT_COLOR", HexColor(Colors.FontPrimary));
            css += $"{content}\n<style>\n{stylesheetContent}\n</style>";
            return css;
        }

        private static string HexColor(Color color)
        {
            // Color channels run from 0 to 1 and are scaled to bytes: R = 1.0 gives 255 (FF), and
            // R = 0.5 gives 127 (7F), since the cast truncates 127.5.
            var red = (uint)(color.R * 255);
            var green = (uint)(color.G * 255);
            var blue = (uint)(color.B * 255);
            return $"#{red:X2}{green:X2}{blue:X2}";
        }
    }
}
