namespace Zenvabex.Util.IntelHex
{
	/// <summary>
	/// Intel HEX record types, numbered as in the record's type field.
	/// </summary>
	public enum RecordType
	{
		DATA = 0,
		EOF = 1,
		EXT_SEG = 2,
		START_SEG = 3,
		EXT_LIN = 4,
		START_LIN = 5
	}
}
