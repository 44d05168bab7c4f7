/*
 * Reduces spreader monitoring samples to one synthetic sample. It holds the chosen percentile
 * (median by default) of timestamp, throwing width and throwing angle, each taken on its own with
 * equal weights. Its start and stop times come from the earliest and latest samples.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.BasicCalculation.Public;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpreaderToolbox.Models.Intern.ArgusXt
{
	public static class XtHelper
	{
		public static SpreaderMonitoringValue CalcPercentile(this IEnumerable<SpreaderMonitoringValue> monitoringValues, double percentile = 0.5)
		{
			// Null or empty input gives null, and a single sample is returned unchanged.
			if (monitoringValues?.Any() != true)
			{
				return null;
			}

			if (monitoringValues.Count() == 1)
			{
				return monitoringValues.FirstOrDefault();
			}

			// Sorting by timestamp makes the first and last elements the earliest and latest
			// samples.
			var sortedMonitoringValues = monitoringValues.OrderBy(x => x.meanTimestamp).ToList();

			// Timestamps become OLE Automation dates to get a numeric percentile, then are
			// converted back; .Value needs every field set.
			var timestamp = sortedMonitoringValues.Percentile(v => v.meanTimestamp.Value.ToOADate(), w => 1, new[] { percentile })[percentile];
			var throwingWidth = sortedMonitoringValues.Percentile(v => v.normalizedThrowingWidthSk.Value, w => 1, new[] { percentile })[percentile];
			var throwingAngle = sortedMonitoringValues.Percentile(v => v.normalizedThrowingAngleSk.Value, w => 1, new[] { percentile })[percentile];

			return new SpreaderMonitoringValue
			{
				meanTimestamp = DateTime.FromOADate(timestamp),
				normalizedThrowingWidthSk = throwingWidth,
				normalizedThrowingAngleSk = throwingAngle,
				startedAt = sortedMonitoringValues.FirstOrDefault().startedAt,
				stoppedAt = sortedMonitoringValues.LastOrDefault().stoppedAt
			};
		}
	}
}
