/*
 * Maps a SpreadingReferenceType to its localized display text from AppResources. Any type without
 * a case, including unknown values, yields an empty string.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.Extensions
{
	public static class SpreadingReferenceTypeExtensions
	{
		public static string Translate(this SpreadingReferenceType type)
		{
			switch (type)
			{
				case SpreadingReferenceType.InitialDiaryReference:
					return AppResources.ArgusXt_HistoryElementReferenceTypeInitial;

				case SpreadingReferenceType.EasyCheck:
					return AppResources.Easycheck;

				case SpreadingReferenceType.MobileTestRig:
					return AppResources.MobileTestKit;

				default:
					return string.Empty;
			}
		}
	}
}
