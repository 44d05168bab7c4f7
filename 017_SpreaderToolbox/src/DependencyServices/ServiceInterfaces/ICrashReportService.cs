/*
 * Sends an exception with optional string key-value details.
 */
using System;
using System.Collections.Generic;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
	public interface ICrashReportService
	{
		void SendCrashReport(Exception e, Dictionary<string, string> infos = null);
	}
}
