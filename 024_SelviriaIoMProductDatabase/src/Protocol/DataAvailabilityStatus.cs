namespace Selviria.IoM.ProductDatabase.Protocol {
	/// <summary>
	/// Information for the client, if new data is available on the server.
	/// </summary>
	/// <remarks>
	/// <para>
	/// From the IoM Product DB Specification:
	/// <quote>
	/// Trigger the client to read new data if data is "New_Data_Available" or "Updated_Data_Available".
	/// </quote>
	/// </para>
	/// </remarks>
	public enum DataAvailabilityStatus : byte {
		/// <summary>
		/// Zero is new data, not "no data"; both 0x00 and 0x02 mean the client should read.
		/// </summary>
		NEW_DATA_AVAILABLE = 0x00,
		NO_DATA_AVAILABLE = 0x01,
		UPDATED_DATA_AVAILABLE = 0x02,
	}
}
