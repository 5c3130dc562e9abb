/*
 * Returns a double progress value for a mower found by serial number.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    public interface IMowerFotaService
    {
        Task<double> GetProgressAsync(string serialNumber);
    }
}
