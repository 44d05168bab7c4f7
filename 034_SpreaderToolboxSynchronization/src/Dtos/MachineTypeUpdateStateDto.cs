/*
 * Read-only key and boolean pair, mapped to the JSON fields "key" and "value".
 */
using Newtonsoft.Json;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public class MachineTypeUpdateStateDto
	{
		[JsonProperty("key")]
		public string Key { get; }

		[JsonProperty("value")]
		public bool Value { get; }

		public MachineTypeUpdateStateDto(string key, bool value)
		{
			Key = key;
			Value = value;
		}
	}
}
