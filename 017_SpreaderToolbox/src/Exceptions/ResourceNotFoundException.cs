/*
 * Builds its message from a resource name, optionally followed by a language key and a fallback
 * language, quoting each one. For example, name "Title" and key "de" give: Resource "Title" not
 * found for language "de".
 */
using System;

namespace SpreaderToolbox.Exceptions
{
	public class ResourceNotFoundException : Exception
	{
		public ResourceNotFoundException(string resourceName) : base("Resource \"" + resourceName + "\" not found.")
		{
		}

		public ResourceNotFoundException(string resourceName, string languageKey) : base("Resource \"" + resourceName + "\" not found for language \"" + languageKey + "\".")
		{
		}

		public ResourceNotFoundException(string resourceName, string languageKey, string fallback) : base("Resource \"" +
			resourceName + "\" not found for language \"" +
			languageKey + "\". Using \"" + fallback + "\" as fallback language")
		{
		}
	}
}
