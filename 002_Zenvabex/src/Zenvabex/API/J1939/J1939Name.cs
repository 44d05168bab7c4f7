using System;
using Zenvabex.Isobus;

namespace Zenvabex.API.J1939
{
	/// <summary>
	/// Newer protocol specifications for other industries like (Isobus, or the RAUC update format) make use of this
	/// name structure. The old 29bit SA is not derivable fro this. Claimes and queries on the name have to be used
	/// in this case.
	/// </summary>
	public class J1939Name : ISO11783Name, IEquatable<J1939Name>
    {
		/// <summary>
		/// Every device have to have a unique name 
		/// </summary>
		/// <param name="name">The 64bit value considered as the device name.</param>
		public J1939Name(ulong name) : base(name)
		{
			
		}

		/// <summary>
		/// Every device have to have a unique name 
		/// </summary>
		/// <param name="name">The 64bit value considered as the device name.</param>
		public J1939Name(byte[] name) : base(name)
		{
			
		}

		/// <summary>
		/// Create the same name like the given one.
		/// </summary>
		/// <param name="name">The name to copy.</param>
		public J1939Name(J1939Name name) : base(name)
		{
			
		}

		/// <summary>
		/// The vehicle system identifies the vehicle in which a device operates.
		/// </summary>
		public byte VehicleSystem
		{
			get
			{
				// The vehicle system is the upper seven bits of byte 6; for example 0x8B shifts to
				// 0x45.
				return (byte) ((NameBytes[6] >> 1) & 0x7F);
			}
			set
			{
				byte value7b = (byte) (value & 0x7F);
				// The lowest bit of byte 6 is refilled from Reserved so that bit is preserved;
				// input above 7 bits is masked off.
				NameBytes[6] = (byte) ((value7b << 1) | Reserved);
			}
		}

		/// <summary>
		/// The vehicle system instance allows more than one vehicle system of the same type on the vehicle.
		/// </summary>
		public byte VehicleSystemInstance
		{
			get
			{
				// The instance is the low nibble of byte 7.
				return (byte)(NameBytes[7] & 0x0F);
			}
			set
			{
				byte value4b = (byte)(value & 0x0F);
				// Byte 7 is rebuilt from AAC in bit 7, IndustryGroup in bits 4..6 and the 4-bit
				// instance, so the other fields are kept.
				NameBytes[7] = (byte)((AAC << 7) | (IndustryGroup << 4) | value4b);
			}
		}

		/// <summary>
		/// Both-null is checked first so the later Equals call never gets a null receiver.
		/// </summary>
		public static bool operator !=(J1939Name a, J1939Name b)
		{
			if ((object)a == null && (object)b == null)
			{
				return false;
			}

			if ((object)a == null && (object)b != null || (object)a != null && (object)b == null)
			{
				return true;
			}

			return !a.Equals(b);
		}

		public static bool operator ==(J1939Name a, J1939Name b)
		{
			if ((object)a == null && (object)b == null)
			{
				return true;
			}

			if ((object)a == null && (object)b != null || (object)a != null && (object)b == null)
			{
				return false;
			}

			return a.Equals(b);
		}

		public override bool Equals(object obj)
		{
			J1939Name m = obj as J1939Name;
			return ((object)m != null) && Equals(m);
		}

		public bool Equals(J1939Name other)
		{
			// Names compare by their 64-bit value only.
			return Value == other.Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
