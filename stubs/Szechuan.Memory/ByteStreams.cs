// Stands in for Szechuan.Memory's IByteWriter and IByteReader (package not served): the members the product
// database messages (024) call to write and read their fields, little-endian, over a block of memory.
using System;
using System.Buffers.Binary;

namespace Szechuan.Memory
{
	public interface IByteWriter
	{
		void WriteByte(byte value);

		void WriteUInt16(ushort value);

		void WriteBytes(ReadOnlySpan<byte> value);
	}

	public interface IByteReader
	{
		int Remaining { get; }

		byte ReadByte();

		ushort ReadUInt16();

		/// <summary>
		/// The bytes up to the end, as a slice of the memory read from.
		/// </summary>
		ReadOnlyMemory<byte> ReadToEnd();
	}

	/// <summary>
	/// Writes into the given memory; writing past its end throws.
	/// </summary>
	public sealed class ByteWriter : IByteWriter
	{
		private readonly Memory<byte> memory;
		private int position;

		public ByteWriter(Memory<byte> memory) => this.memory = memory;

		public void WriteByte(byte value) => Next(1)[0] = value;

		public void WriteUInt16(ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(Next(2), value);

		public void WriteBytes(ReadOnlySpan<byte> value) => value.CopyTo(Next(value.Length));

		private Span<byte> Next(int count)
		{
			var span = memory.Span.Slice(position, count);
			position += count;
			return span;
		}
	}

	/// <summary>
	/// Reads from the given memory; reading past its end throws.
	/// </summary>
	public sealed class ByteReader : IByteReader
	{
		private readonly ReadOnlyMemory<byte> memory;
		private int position;

		public ByteReader(ReadOnlyMemory<byte> memory) => this.memory = memory;

		public int Remaining => memory.Length - position;

		public byte ReadByte() => Next(1).Span[0];

		public ushort ReadUInt16() => BinaryPrimitives.ReadUInt16LittleEndian(Next(2).Span);

		public ReadOnlyMemory<byte> ReadToEnd() => Next(Remaining);

		private ReadOnlyMemory<byte> Next(int count)
		{
			var slice = memory.Slice(position, count);
			position += count;
			return slice;
		}
	}
}
