/*
 * Groups three read-only lists for a sync payload: app translations, working-width lookup objects
 * and slider position factors, each mapped to the JSON name given in its attribute.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public class BasicSyncResponseDto
	{
		[JsonProperty("appTranslations")]
		public IReadOnlyList<Translation> AppTranslations { get; }

		[JsonProperty("workingWidthLookupObjects")]
		public IReadOnlyList<WorkingWidthLookupObject> WorkingWidthLookupObjects { get; }

		[JsonProperty("sliderPositionFactors")]
		public IReadOnlyList<SliderPositionFactor> SliderPositionFactors { get; }

		/// <summary>
		/// The properties have no setters, so Newtonsoft.Json has to fill them through this
		/// constructor by matching parameter names; the lists are stored as passed, without copying
		/// or null checks.
		/// </summary>
		public BasicSyncResponseDto(
			IReadOnlyList<Translation> appTranslations,
			IReadOnlyList<WorkingWidthLookupObject> workingWidthLookupObjects,
			IReadOnlyList<SliderPositionFactor> sliderPositionFactors
			)
		{
			AppTranslations = appTranslations;
			WorkingWidthLookupObjects = workingWidthLookupObjects;
			SliderPositionFactors = sliderPositionFactors;
		}
	}
}
