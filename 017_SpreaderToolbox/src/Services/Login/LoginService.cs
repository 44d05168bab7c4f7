/*
 * Decides whether a login prompt is due and, if so, shows a promotional login dialog. A stored
 * bool property records that the login was dealt with, and IsShowLoginRequired is its negation.
 * SetIsShowLoginRequired writes that flag only while no session exists. ShowPromoIfNecessary reads
 * the flag and loads a localized one-page XML resource. It turns the page body into bulletin items
 * and gives them, with the header, this service and the navigation service, to an overlay dialog.
 */
using System;
using System.Collections.Generic;
using Prism;
using Prism.Ioc;
using SpreaderToolbox.Core.Services;
using Selviria.IoM.UIFramework.Services;
using System.Threading.Tasks;
using System.Reflection;
using SpreaderToolbox.ViewModels.DialogViewModels;
using SpreaderToolbox.Core.XmlParser;
using System.Linq;
using SpreaderToolbox.Core.Constants;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Forms;
using Prism.Unity;

namespace SpreaderToolbox.Services.Login
{
	public class LoginService : ILoginService
	{
		private readonly IPropertyService propertyService;
		private readonly Selviria.IoM.UIFramework.Services.IOverlayService dialogService;
		private readonly IXmlParserService xmlParserService;
		private readonly Selviria.IoM.UIFramework.Services.IBulletinParsingService bulletinParsingService;

		private const string LOGIN_PROMO_FILENAME = "SpreaderToolbox.Resources.login_werbe_dialog.xml";
		private const string BULLETIN_SIGN = "✓";

		/// <summary>
		/// Inverted: a stored true means the login step is no longer required.
		/// </summary>
		public bool IsShowLoginRequired => !propertyService.LoadBoolValue(PropertyConstants.Navigation.Login);

		public LoginService(IPropertyService propertyService, Selviria.IoM.UIFramework.Services.IOverlayService dialogService, IXmlParserService xmlParserService, Selviria.IoM.UIFramework.Services.IBulletinParsingService bulletinParsingService)
		{
			this.propertyService = propertyService;
			this.dialogService = dialogService;
			this.xmlParserService = xmlParserService;
			this.bulletinParsingService = bulletinParsingService;
		}

		public Task SetIsShowLoginRequired(bool required)
		{
			// While a session exists nothing is stored and an already completed task is returned,
			// so the flag can't change when logged in; otherwise required is saved inverted to
			// match IsShowLoginRequired.
			var loggedIn = propertyService.LoadSession() is not null;

			return !loggedIn ? propertyService.StoreBoolValue(PropertyConstants.Navigation.Login, !required) : Task.FromResult(false);
		}

		public async Task ShowPromoIfNecessary()
		{
			if (!IsShowLoginRequired)
			{
				return;
			}

			// Navigation comes from the running Prism application's container rather than by
			// injection; being outside the try, a failed cast here is not wrapped.
			var container = ((PrismApplicationBase)Application.Current).Container;
			var navigation = container.Resolve<IBasicNavigationService>();

			try
			{
				var parsedData = xmlParserService.ParseContentPageForCurrentLanguage(LOGIN_PROMO_FILENAME, GetType().Assembly);

				// Single throws unless the resource holds exactly one page, which then lands in
				// the catch below.
				var page = parsedData.Content.Single();
				IList<Selviria.IoM.UIFramework.ViewModels.BulletinViewModel> items = bulletinParsingService.Parse(page.Body, '-', BULLETIN_SIGN);
				await dialogService.ShowOverlay(new LoginPromoDialogViewModel(this, navigation, page.Header, items));
			}
			catch (Exception ex)
			{
				// Any failure, the dialog included, is rethrown as ArgumentException keeping the
				// original as inner exception.
				throw new ArgumentException("LoginService: Can not " + nameof(ShowPromoIfNecessary) + " because " + ex.Message, ex);
			}
		}

	}
}
