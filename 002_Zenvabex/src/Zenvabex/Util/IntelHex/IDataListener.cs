/*
 * Receives decoded Intel HEX data as chunks of address and bytes, followed by an end-of-file call.
 */
namespace Zenvabex.Util.IntelHex
{
    public interface IDataListener
    {
        void Data(uint address, byte[] data);

        void Eof();
    }
}
