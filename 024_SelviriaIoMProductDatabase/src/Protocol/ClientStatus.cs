namespace Selviria.IoM.ProductDatabase.Protocol {
	/// <summary>
	/// Indicating if a client will accept connections.
	/// </summary>
	/// <remarks>
	/// <para>
	/// From the IoM Product DB specification:
	/// <quote>The client needs to provide information about its current status. The client can either be ready for transmission or not ready for transmission.</quote>
	/// </para>
	/// </remarks>
	public enum ClientStatus : byte {
		/// <summary>
		/// The byte value is sent as is, so 0x00 means ready.
		/// </summary>
		READY_FOR_TRANSMISSION = 0x00,
		NOT_READY_FOR_TRANSMISSION = 0x01,
	}
}
