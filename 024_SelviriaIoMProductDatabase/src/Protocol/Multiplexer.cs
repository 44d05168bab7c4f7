namespace Selviria.IoM.ProductDatabase.Protocol {
	/// <summary>
	/// Multiplexer Field to distinguish between messages.
	/// </summary>
	internal enum Multiplexer : byte {
		/// <summary>
		/// GetNumberOfDatabases  
		/// Indicates the request for the number of available product databases
		/// </summary>
		GET_NUMBER_OF_DATABASES = 0x01,

		/// <summary>
		/// NumberOfDatabases  
		/// Reply on GET_NUMBER_OF_DATABASES
		/// </summary>
		NUMBER_OF_DATABASES = 0x02,

		/// <summary>
		/// GetDatabaseInformation  
		/// Request information for a specific product database
		/// </summary>
		GET_DATABASE_INFORMATION = 0x03,

		/// <summary>
		/// DatabaseInformation  
		/// Reply to GET_DATABASE_INFORMATION
		/// </summary>
		DATABASE_INFORMATION = 0x04,

		/// <summary>
		/// GetProductInformation  
		/// Request information for a specific product
		/// </summary>
		GET_PRODUCT_INFORMATION = 0x05,

		/// <summary>
		/// ProductInformation  
		/// Reply to GET_PRODUCT_INFORMATION
		/// </summary>
		PRODUCT_INFORMATION = 0x06,

		/// <summary>
		/// GetProductValue  
		/// Request one specific product value
		/// </summary>
		GET_PRODUCT_VALUE = 0x07,

		/// <summary>
		/// GetAllProductValues  
		/// Request all product values for one product
		/// </summary>
		GET_ALL_PRODUCT_VALUES = 0x08,

		/// <summary>
		/// InsertProductValue  
		/// Push a new product value or set the value of an existing product
		/// </summary>
		PRODUCT_VALUE = 0x09,

		/// <summary>
		/// DeleteProduct  
		/// Request to delete a product
		/// </summary>
		DELETE_PRODUCT = 0x0B,

		/// <summary>
		/// SetActiveProductIDs  
		/// Set the active product IDs
		/// </summary>
		SET_ACTIVE_PRODUCT_ID = 0x0C,

		/// <summary>
		/// Acknowledgement  
		/// Acknowledge the last request
		/// </summary>
		ACKNOWLEDGEMENT = 0xFE,

		/// <summary>
		/// StatusClient  
		/// Push the current client status
		/// </summary>
		STATUS_CLIENT = 0xFC,

		/// <summary>
		/// StatusServer  
		/// Push the current status of the product database server
		/// </summary>
		STATUS_SERVER = 0xF5,
	}
}
