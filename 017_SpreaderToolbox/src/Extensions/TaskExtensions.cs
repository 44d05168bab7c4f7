/*
 * Attaches a continuation that runs only when the task faults. It resolves the report service from
 * the Prism container and sends a crash report for each inner exception, marking all of them
 * handled so none is rethrown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism;
using Prism.Ioc;
using SpreaderToolbox.Core.Services;

namespace SpreaderToolbox.Extensions
{
	public static class TaskExtensions
	{
		public static void ReportUnhandledCrash(this Task task)
		{
			task.ContinueWith(t =>
			{
				var reportService = PrismApplicationBase.Current.Container.Resolve<IReportService>();

				t.Exception?.Handle(exception =>
				{
					reportService.SendCrashReport(exception, (Dictionary<string, string>)null);
					return true;
				});
			}, TaskContinuationOptions.OnlyOnFaulted);
		}
	}
}
