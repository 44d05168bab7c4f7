namespace Selviria.IoM.ProductDatabase.Protocol {
	/// <summary>
	/// Only ACTIVE makes a product count as active.
	/// </summary>
	public enum ProductStatus : byte {
		INACTIVE = 0x00,
		ACTIVE = 0x01,
	}
}
