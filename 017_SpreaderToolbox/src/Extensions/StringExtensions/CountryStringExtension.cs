/*
 * Returns the given country code, with "ca" placed first for "us" only. For example, "us" gives
 * ["ca","us"], and any other value gives a one-item list. The match is case-sensitive.
 */
using System.Collections.Generic;

namespace SpreaderToolbox.Extensions.StringExtensions
{
	public static class CountryStringExtension
	{
		public static List<string> GetNeighborsForCountry(this string country)
		{
			List<string> countries = new List<string>();

			if (country == "us") countries.Add("ca");

			countries.Add(country);

			return countries;
		}
	}
}
