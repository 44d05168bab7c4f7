/*
 * Forwards exceptions, with optional key-value details, to App Center crash tracking, but only
 * when the stored report permission flag is true.
 */
using SpreaderToolbox.Core.Services;
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;

namespace SpreaderToolbox.Services.System;

public class CrashReportService : ICrashReportService
{
	private readonly IPropertyService _propertyService;

	private bool _canSend;

	public CrashReportService(IPropertyService propertyService)
	{
		_propertyService = propertyService;
		// The permission is read once here, so a later change to the stored flag only affects
		// instances created afterwards.
		LoadProperties();
	}

	public void SendCrashReport(Exception e, Dictionary<string, string> infos = null)
	{
		if (_canSend)
		{
			Crashes.TrackError(e, infos);
		}
	}

	private void LoadProperties()
	{
		_canSend = _propertyService.LoadBoolValue("report_permission");
	}
}
