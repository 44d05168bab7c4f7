// Stands in for Szechuan.Memory's IByteWriter and IByteReader (package not served). The code only names them
// as parameter types of its message serializers and calls none of their members.
namespace Szechuan.Memory
{
	public interface IByteWriter
	{
	}

	public interface IByteReader
	{
	}
}
