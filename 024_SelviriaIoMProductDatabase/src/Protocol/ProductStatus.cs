namespace Selviria.IoM.ProductDatabase.Protocol {
	/// <summary>
	/// Only ACTIVE makes a product count as active.
	/// </summary>
	public enum ProductStatus : byte {
		INACTIVE = 0x00,
		ACTIVE = 0x01,
		/// <summary>
		/// Offered by the machine for synchronization with the app.
		/// </summary>
		SynchronizationAvailable = 0x02,
	}
}
