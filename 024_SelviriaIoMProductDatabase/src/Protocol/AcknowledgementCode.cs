namespace Selviria.IoM.ProductDatabase.Protocol {
	/// <summary>
	/// Indicating the result of a product database operation. The Ack Code is included in the Status Message 0x10_Acknowledgement.
	/// </summary>
	public enum AcknowledgementCode : byte {
		/// <summary>
		/// No error, command successful.
		/// </summary>
		OK = 0x00,

		/// <summary>
		/// Codes other than OK mean the request failed; UNSPECIFIED covers unexpected errors.
		/// </summary>
		WRONG_MODE = 0x01,

		INVALID_PRODUCTID = 0x02,

		DELETE_NOT_POSSIBLE_PRODUCT_IS_ACTIVE = 0x03,

		WRONG_KEYID = 0x04,

		/// <summary>
		/// Something unexpected happened.
		/// </summary>
		UNSPECIFIED = 0xFF,
	}
}
