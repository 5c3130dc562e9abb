using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ObreNex.Helpers
{
    public static class PermissionsHelper
    {
        /// <summary>Asks for the location permission (Bluetooth scanning and the battery's position need it).</summary>
        public static async Task<bool> CheckLocationPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            // Asks the user only when not already granted; a denial or restriction returns false.
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            return status == PermissionStatus.Granted;
        }
    }
}
