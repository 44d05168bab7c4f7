using System;

namespace Selviria.IoM.ProductDatabase.ObjectModel {
	/// <summary>
	/// One key/value entry of a product; the value is raw bytes.
	/// </summary>
	public interface IProductProperty {
		/// <remarks>
		/// From the IoM Product DB Specification:
		/// <quote>
		/// These elements are identified by their 16-Bit field ID (keyId, e.g. KeyID: 0x0001  →  GPS-latitude).
		/// </quote>
		/// </remarks>
		ushort Key { get; }

		/// <summary>
		/// A byte field containing the specified value in the <see cref="Key"/> property.
		/// </summary>
		ReadOnlyMemory<byte> Value { get; }
	}
}
