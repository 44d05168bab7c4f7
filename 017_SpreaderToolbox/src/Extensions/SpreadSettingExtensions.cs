/*
 * Extension helpers for SpreadSetting. Clone copies a setting by serializing it to JSON and
 * reading it back. ConvertToMetric rewrites the working width, the manual application rate and the
 * switch points in place, using the supplied converter.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unit_Conversion.DependencyServices.ServiceInterfaces;

namespace SpreaderToolbox.Extensions
{
	public static class SpreadSettingExtensions
	{
		/// <summary>
		/// fast deep clone of spread setting
		/// </summary>
		/// <param name="spreadSetting">to clone</param>
		/// <returns></returns>
		public static SpreadSetting Clone(this SpreadSetting spreadSetting)
		{
			// The JSON round trip builds a new object graph, so the clone shares no nested objects
			// with the source. Only members that Json.NET serializes are carried over.
			var clone = JObject.Parse(JObject.FromObject(spreadSetting).ToString(Formatting.None)).ToObject<SpreadSetting>();
			return clone;
		}

		/// <summary>
		/// Converts imperial values from SpreadSetting from DB to metric
		/// </summary>
		public static void ConvertToMetric(this SpreadSetting spreadSetting, IUnitConverterService converterService)
		{
			// A missing value is replaced with 0 before conversion, so these fields are never null
			// afterwards. The nested objects must exist. Calling the method twice converts the
			// values twice.
			spreadSetting.workingWidth = converterService.ConvertFeetToMeters(spreadSetting.workingWidth ?? 0);
			spreadSetting.manualSliderPosition.applicationRate = converterService
				.ConvertPoundsPerAcreToKilogramsPerHectare(spreadSetting.manualSliderPosition.applicationRate ?? 0);
			spreadSetting.normalSpreading.switchOnPoint = converterService.ConvertFeetToMeters(spreadSetting.normalSpreading.switchOnPoint ?? 0);
			spreadSetting.normalSpreading.switchOffPoint = converterService.ConvertFeetToMeters(spreadSetting.normalSpreading.switchOffPoint ?? 0);
		}
	}
}
