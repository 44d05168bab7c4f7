/*
 * Static accessors that return localized strings from AppResources for the close-app question and
 * the OK and Cancel buttons.
 */
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.Services.System
{
	public class CrossTranslationService
	{
		public static string GetCloseAppAppResource()
		{
			return AppResources.CloseAppQuestion;
		}

		public static string GetOkAppResource()
		{
			return AppResources.DisplayAlertOk;
		}

		public static string GetCancelAppResource()
		{
			return AppResources.Cancel;
		}
	}
}
