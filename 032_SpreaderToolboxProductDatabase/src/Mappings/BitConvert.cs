/*
 * Turns a primitive value into the raw bytes of a product property by dispatching on the generic
 * type to the matching BitConverter overload. Byte order is whatever BitConverter uses on the
 * running platform.
 */
using System;

namespace SpreaderToolbox.ProductDatabase.Mappings
{
    public static class BitConvert
    {
        public static byte[] GetBytes<T>(T value)
            where T : struct, IConvertible
        {
            Type type = typeof(T);
            if (type == typeof(int))
            {
                return BitConverter.GetBytes(value.ToInt32(null));
            }
            else if (type == typeof(uint))
            {
                return BitConverter.GetBytes(value.ToUInt32(null));
            }
            else if (type == typeof(short))
            {
                return BitConverter.GetBytes(value.ToInt16(null));
            }

            else if (type == typeof(ushort))
            {
                return BitConverter.GetBytes(value.ToUInt16(null));
            }

            else if (type == typeof(sbyte))
            {
                // sbyte and byte are widened to short, so they take two bytes, not one. On a
                // little-endian machine, (byte)5 gives {5, 0} and (sbyte)-1 gives {0xFF, 0xFF}.
                return BitConverter.GetBytes((short)value.ToSByte(null));
            }

            else if (type == typeof(byte))
            {
                return BitConverter.GetBytes((short)value.ToByte(null));
            }
            else if (type == typeof(float))
            {
                return BitConverter.GetBytes(value.ToSingle(null));
            }
            else if (type == typeof(double))
            {
                return BitConverter.GetBytes(value.ToDouble(null));
            }
            else if (type == typeof(bool))
            {
                // bool produces a single byte.
                return BitConverter.GetBytes(value.ToBoolean(null));
            }
            else if (type == typeof(long))
            {
                return BitConverter.GetBytes(value.ToInt64(null));
            }
            else if (type == typeof(ulong))
            {
                return BitConverter.GetBytes(value.ToUInt64(null));
            }
            else
            {
                // Any other IConvertible struct, such as decimal or char, ends here.
                throw new FormatException("Can't GetBytes for input of unsupported type " + type.FullName);
            }
        }
    }
}
