namespace SpreaderToolbox.Synchronization.Entities
{
	/// <summary>
	/// A country that is supported by the downloaded spread tables
	/// </summary>
	public class SpreadTableSupportedCountry
	{
		/// <summary>
		/// Country code
		/// </summary>
		public string CountryCode { get; set; } = string.Empty;
	}
}
