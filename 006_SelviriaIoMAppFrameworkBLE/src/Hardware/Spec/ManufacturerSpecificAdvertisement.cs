/*
 * Describes the manufacturer-specific data of a BLE advertisement: a company id, a device id and
 * an optional coupling flag, parsed from raw record bytes by Create. Equality can include or
 * ignore the coupling, and With builds a copy that changes only the fields given.
 */
using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec {
	public readonly struct ManufacturerSpecificAdvertisement {
		public ManufacturerSpecificAdvertisement(int companyId, int deviceId, CouplingFlag coupling) {
			CompanyId = companyId;
			DeviceId = deviceId;
			Coupling = coupling;
		}

		/// <summary>
		/// Each null argument keeps the current value, so With(deviceId: 5) copies the company and
		/// the coupling unchanged.
		/// </summary>
		public ManufacturerSpecificAdvertisement With(int? companyId = null, int? deviceId = null, CouplingFlag? coupling = null) {
			return new ManufacturerSpecificAdvertisement(
				companyId ?? CompanyId,
				deviceId ?? DeviceId,
				coupling ?? Coupling
			);
		}

		public int CompanyId { get; }

		public int DeviceId { get; }

		public CouplingFlag Coupling { get; }
		
		[Obsolete("Use " + nameof(CouplingFlag) + " instead")]
		public bool? CouplingEnabled => Coupling switch {
			CouplingFlag.DISABLED => false,
			CouplingFlag.ENABLED => true,
			_ => null
		};

		public static ManufacturerSpecificAdvertisement Create(byte[] recordData) {
			if (recordData.Length < 4) {
				throw new ArgumentOutOfRangeException(nameof(recordData), recordData, "Given record data is too short. Expected at least 4 bytes");
			}

			// BitConverter uses host byte order; on a little-endian host, bytes 44 01 give 324.
			ushort companyId = BitConverter.ToUInt16(recordData, 0);
			ushort deviceId = BitConverter.ToUInt16(recordData, 2);

			// The optional fifth byte is the coupling; when it is absent the value is -1, which is
			// UNSPECIFIED. Other byte values are cast as they are, so 2 yields an unnamed
			// CouplingFlag.
			int coupling = recordData.Length > 4 ? recordData[4] : -1;

			return new ManufacturerSpecificAdvertisement(companyId, deviceId, (CouplingFlag) coupling);
		}
		
		public static readonly ManufacturerSpecificAdvertisement LINTECH_CAN2BT = new ManufacturerSpecificAdvertisement(companyId: 324, deviceId: 65282, CouplingFlag.UNSPECIFIED);

		/// <summary>
		/// Default equality, also used by ==, != and Equals(object), includes the coupling. A
		/// parsed ENABLED record therefore differs from LINTECH_CAN2BT, whose coupling is
		/// UNSPECIFIED; use IGNORING_COUPLING to match it.
		/// </summary>
		public bool Equals(ManufacturerSpecificAdvertisement other) {
			return Equals(other, Comparison.FULL);
		}

		public bool Equals(ManufacturerSpecificAdvertisement other, Comparison comparison) {
			switch (comparison) {
				case Comparison.FULL:
					return CompanyId == other.CompanyId && DeviceId == other.DeviceId && Coupling == other.Coupling;
				case Comparison.IGNORING_COUPLING:
					return CompanyId == other.CompanyId && DeviceId == other.DeviceId;
				default:
					// Reached only with a cast value outside the two named members.
					throw new ArgumentOutOfRangeException(nameof(comparison), comparison, $"Unknown comparison value of {comparison}");
			}
		}

		public override bool Equals(object obj) {
			return obj is ManufacturerSpecificAdvertisement other && Equals(other);
		}

		public static bool operator ==(ManufacturerSpecificAdvertisement a, ManufacturerSpecificAdvertisement b) {
			return a.Equals(b);
		}
		
		public static bool operator !=(ManufacturerSpecificAdvertisement a, ManufacturerSpecificAdvertisement b) {
			return !a.Equals(b);
		}

		/// <summary>
		/// Hashes all three fields, which is consistent with FULL equality but not with
		/// IGNORING_COUPLING.
		/// </summary>
		public override int GetHashCode() {
			return HashCode.Combine(CompanyId, DeviceId, Coupling);
		}
		
		public enum CouplingFlag {
			UNSPECIFIED = -1,
			DISABLED = 0x0, 
			ENABLED = 0x1, 
		}
		
		public enum Comparison : byte {
			/// <summary>
			/// Performs an exact match
			/// </summary>
			FULL = 0, 
			/// <summary>
			/// Ignores the coupling value if it's present in the other object
			/// </summary>
			IGNORING_COUPLING
		}
	}
}
