/*
 * Given the running app version, returns the latest version info with its upgrade flags.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    public interface IApplicationService
    {
        Task<LatestAppInfoDto> GetUpdateAppInfoAsync(System.Version version);
    }
}
