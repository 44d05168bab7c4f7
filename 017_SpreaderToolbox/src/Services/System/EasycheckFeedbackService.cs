/*
 * Posts feedback as JSON to the easycheck feedback endpoint, whose address the base REST service
 * builds from the endpoint path given in the constructor. SendFeedback first calls the file
 * service's image sync. It then stamps the device platform and major OS version onto the feedback
 * and posts it with a client created with credentials. Exceptions raised in these steps are not
 * passed to the caller but sent as a crash report tagged with the method's location.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Rest;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Xamarin.Essentials;

namespace SpreaderToolbox.Services.System
{
	public class EasycheckFeedbackService : BaseRestService<Feedback>, IEasycheckFeedbackService
	{
		private readonly IReportService _reportService;
		private readonly IFileService _fileService;
		public EasycheckFeedbackService(IReportService reportService, IFileService fileService, IApiEndpointConfiguration configuration, IApiFactory apiFactory, ILoggerFactory loggerFactory) : base(configuration.ForEndpoint("toolbox/api/easycheck/feedback"), apiFactory, loggerFactory)
		{
			_reportService = reportService;
			_fileService = fileService;
		}

		public async Task SendFeedback(Feedback feedback)
		{
			try
			{
				_fileService.SyncEasyImage();
				feedback.DeviceType = DeviceInfo.Platform.ToString();
				// Only the major part of the OS version is sent, e.g. 14 for version 14.2.
				feedback.OsVersion = DeviceInfo.Version.Major;
				// A new client is created for each call and disposed once the post has finished.
				using (HttpClient client = await CreateClientWithCredentials())
				{
					// The api-version header goes into this client's defaults, so it is sent with
					// the post below.
					client.DefaultRequestHeaders.Add("api-version", new List<string>() { "2.0" });
					var content = new StringContent(JsonConvert.SerializeObject(feedback), Encoding.UTF8, "application/json");
					
					var response = await client.PostAsync(BaseUrl, content);
					ErrorIfnotSuccesState(response);
				}
			}
			catch (Exception e)
			{
				_reportService.SendCrashReport(e, new Dictionary<string, string> { { "location", nameof(EasycheckFeedbackService) + "." + nameof(SendFeedback) } });
			}
		}
	}
}
