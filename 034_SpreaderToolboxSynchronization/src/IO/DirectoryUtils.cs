using System.IO;

namespace SpreaderToolbox.Synchronization.IO
{
	/// <summary>
	/// Utilities for interacting with directories.
	/// </summary>
	public static class DirectoryUtils
	{
		/// <summary>
		/// Create a specific directory if it doesn't exist (yet).
		/// </summary>
		/// <param name="path">Path to the directory.</param>
		public static void EnsureExists(string path)
		{
			// Directory.CreateDirectory also creates missing parent directories and does nothing
			// when the directory already exists.
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
	}
}
