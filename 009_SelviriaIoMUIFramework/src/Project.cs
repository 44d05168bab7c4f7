/*
 * Exposes the assembly that contains this library's Project type.
 */
using System.Reflection;

namespace Selviria.IoM.UIFramework
{
	public static class Project
	{
		public static Assembly Assembly { get; } = typeof(Project).Assembly;
	}
}
