using System;
using System.Runtime.CompilerServices;
using Zenvabex.Util;

namespace Zenvabex.API.J1939
{
	/// <summary>
	/// A J1939 message object to bundle the J1939 information.
	/// </summary>
	public class J1939Message : IEquatable<J1939Message>
	{
		private byte[] data;

		/// <summary>
		/// The data payload.
		/// </summary>
		/// <exception cref="ArgumentNullException">This exception is thrown if data is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">This exception is thrown if length of data is being greater than 1785. </exception>
		public byte[] Data
		{
		    // May return null until Data is first assigned, since the constructor never sets it.
		    get { return data; }
		    set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value), "Data can not be NULL!");
				}

				// The limit is 1785 bytes, the maximum the ISO-TP over J1939 layer carries.
				if (value.Length > 1785)
				{
					throw new ArgumentOutOfRangeException(nameof(value), "The length of Data can not be greater then 8");
				}

				data = value;
			}
		}

		private byte dest;
		private uint identifier;
		private ushort pgn;
		private byte prio;
		private byte src;

		/// <summary>
		/// Defaults to true in the constructor.
		/// </summary>
		public bool IsDataPadded { get; set; }

		public J1939Message()
		{
			IsDataPadded = true;
		}

		/// <summary>
		/// The destination ECU address.
		/// </summary>
		public byte Dest
		{
		    get { return dest; }
		    set
			{
				if (dest != value)
				{
				    dest = value;
				    // Each field setter rebuilds the 29-bit identifier from all four parts so
				    // Identifier stays consistent with Prio, Pgn, Dest and Src.
				    identifier = Utils.Gen29BitCanId(prio, pgn, dest, src);
				}
			}
		}

		/// <summary>
		/// The J1939 identifier.
		/// </summary>
		public uint Identifier
		{
		    get { return identifier; }
		    set
			{
				if (identifier != value)
				{
				    identifier = value;
				    // Setting Identifier writes the backing fields directly, not the property
				    // setters, so it does not trigger a rebuild in return.
				    Utils.Split29BitCanId(identifier, out this.prio, out this.pgn, out this.dest, out this.src);
				}
			}
		}

		/// <summary>
		/// The PGN (Parameter Group Number).
		/// </summary>
		public ushort Pgn
		{
		    get { return pgn; }
		    set
			{
				if (pgn != value)
				{
				    pgn = value;
				    identifier = Utils.Gen29BitCanId(prio, pgn, dest, src);
				}
			}
		}

	    /// <summary>
		/// The J1939 message prio.
		/// </summary>
		public byte Prio
		{
		    get { return prio; }
		    set
			{
				if (prio != value)
				{
				    prio = value;
				    identifier = Utils.Gen29BitCanId(prio, pgn, dest, src);
				}
			}
		}

		/// <summary>
		/// The sender ECU address.
		/// </summary>
		public byte Src
		{
		    get { return src; }
		    set
			{
				if (src != value)
				{
				    src = value;
				    identifier = Utils.Gen29BitCanId(prio, pgn, dest, src);
				}
			}
		}

		/// <summary>
		/// The timestamp if the J1939 message.
		/// </summary>
		public TimeSpan Timestamp { get; set; }

		public static bool operator !=(J1939Message first, J1939Message second)
		{
			// Reference-null checks go through object casts so they do not recurse into this
			// operator.
			if ((object)first == null && (object)second != null || (object)first != null && (object)second == null)
			{
				return true;
			}

			if ((object)first == null && (object)second == null)
			{
				return false;
			}

			return !first.Equals(second);
		}

		public static bool operator ==(J1939Message first, J1939Message second)
		{
			if ((object)first == null && (object)second != null || (object)first != null && (object)second == null)
			{
				return false;
			}

			if ((object)first == null && (object)second == null)
			{
				return true;
			}

			return first.Equals(second);
		}

		public override bool Equals(object obj)
		{
			J1939Message m = obj as J1939Message;
			return ((object)m != null) && Equals(m);
		}

		public bool Equals(J1939Message other)
		{
			// Two messages are equal when identifiers match and payloads hold the same bytes, or
			// both payloads are null; the timestamp and padding flag are ignored.
			return identifier == other.identifier && ((data != null && other.data != null && ArrayEquals(data, other.data)) || (data == null && other.data == null));
		}

		/// <summary>
		/// XOR of the identifier and every byte; equal messages get equal hashes, but reordered
		/// payloads collide.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 1;
			hash ^= Identifier.GetHashCode();

			// Enumerates Data directly, so hashing a message whose payload was never set throws.
			foreach (byte b in Data)
			{
				hash ^= b.GetHashCode();
			}

			return hash;
		}

		public override string ToString()
		{
			// Prints priority and PGN back to back, then source, destination and the payload bytes
			// as dash-separated hex.
			return $"{Prio:X2}{Pgn:X2} {Src:X2}-->{Dest:X2}: {System.BitConverter.ToString(Data)}";
		}

		/// <summary>
		/// Compares lengths first, then element by element, returning on the first mismatch.
		/// </summary>
		private static bool ArrayEquals(byte[] first, byte[] second)
		{
			int len = first.Length;
			if (len != second.Length)
			{
				return false;
			}

			for (int i = 0; i < len; ++i)
			{
				if (first[i] != second[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
