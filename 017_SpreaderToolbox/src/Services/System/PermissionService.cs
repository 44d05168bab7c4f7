/*
 * Requests camera access. It checks the current status and shows an explanatory alert when the
 * platform says a rationale should be shown. It then requests the permission only if it is not
 * granted yet.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using SpreaderToolbox.Resx;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.Services.System
{
    public class PermissionService : IPermissionService
    {
        private readonly ILogger logger;
		private readonly IPermissions permissions;
		private readonly IPageDialogService pageDialogService;
		
		public PermissionService(ILoggerFactory loggerFactory, IPermissions permissions, IPageDialogService pageDialogService)
        {
	        logger = loggerFactory.CreateLogger(this);
			this.permissions = permissions;
			this.pageDialogService = pageDialogService;
        }

        public async Task<bool> RequestCameraPermission()
        {
	        try
	        {
		        var status = await permissions.CheckStatusAsync<Permissions.Camera>();
		        // The alert is awaited before the request, so the explanation is dismissed before
		        // the system prompt appears.
		        if (permissions.ShouldShowRationale<Permissions.Camera>())
		        {
			        await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.EasycheckExplanation, AppResources.DisplayAlertOk);
		        }
		        if (status != PermissionStatus.Granted)
		        {
			        status =  await permissions.RequestAsync<Permissions.Camera>();
		        }

		        // Any status other than Granted, including a denial after the request, gives
		        // false.
		        return status == PermissionStatus.Granted;
	        }
	        catch (PermissionException e)
	        {
		        // A PermissionException is logged and treated as not granted, so callers only ever
		        // receive a boolean.
		        logger?.LogError(e.Message);
		        return false;
	        }
        }
    }
}
