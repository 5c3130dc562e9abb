/*
 * Asks the server for the latest released app version on the current platform and compares it with
 * the running version to decide whether an update is offered or required. The comparison uses only
 * the major and minor numbers.
 */
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Mapper;
using ApplicationModels.Models;
using ApplicationModels.Models.Device;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Refit;
using Services.RestClient;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;


namespace Services
{
	public class ApplicationService : RestClientBase, IApplicationService
	{
		private IApplicationManagement _api;
		public ApplicationService(IUserRepository userRepository, IEnvironmentStorage environmentStorage) : base(userRepository, environmentStorage)
		{
			if (!string.IsNullOrEmpty(BaseAddressApiServer))
			{
				_api = RestService.For<IApplicationManagement>(new System.Net.Http.HttpClient()
				{ BaseAddress = new Uri(BaseAddressApiServer), Timeout = TimeSpan.FromSeconds(30) }, ApiSettings);
			}
		}

		public async Task<LatestAppInfoDto> GetUpdateAppInfoAsync(Version version)
		{
			try
			{
				bool mustHave;
				string releasedVersion;

				// Android uses its own endpoint; every other platform falls through to the iOS
				// endpoint.
				if (Device.RuntimePlatform == Device.Android)
				{
					var res = await _api.GetLatestAndroidVersionInfo(AndroidId, CompanyId, GetAccessToken());
					releasedVersion = res.ApkVersion;
					mustHave = res.ForceUpdate;
				}
				else
				{
					var resios = await _api.GetLatestiOSVersionInfo(iOSId, CompanyId, GetAccessToken());
					releasedVersion = resios.ApkVersion;
					mustHave = resios.ForceUpdate;
				}

				// An empty released version gives null, while any exception, including a malformed
				// version string in Version.Parse, gives an empty DTO instead.
				if (string.IsNullOrEmpty(releasedVersion)) return null;
				var rel = Version.Parse(releasedVersion);
				var appInfo = new LatestAppInfoDto();
				appInfo.Version = rel;
				// A higher major version always forces the upgrade, ignoring ForceUpdate: running
				// 2.9, released 3.0 gives HasUpgrade and MustUpgrade both true.
				if (rel.Major > version.Major)
				{
					appInfo.HasUpgrade = true;
					appInfo.MustUpgrade = true;

					return appInfo;
				}

				// With equal majors, only a higher minor counts, and the server's ForceUpdate flag
				// decides MustUpgrade: running 2.3, released 2.5 gives HasUpgrade true. Running
				// 2.3.1 against released 2.3.7, or 2.0 against 1.9, leaves both flags unset.
				if (rel.Major == version.Major)
				{
					if (rel.Minor > version.Minor)
					{
						appInfo.HasUpgrade = true;
						appInfo.MustUpgrade = mustHave;
					}
				}

				return appInfo;
			}
			catch (Exception ae)
			{
				Console.WriteLine(ae);
				return new LatestAppInfoDto();
			}
		}
	}
}
