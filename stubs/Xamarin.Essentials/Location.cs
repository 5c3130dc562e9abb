// Stand-in for Xamarin.Essentials' permissions and geolocation: the console phone grants the location permission,
// and its last known position is the one in OBRENEX_LOCATION ("lat,lon"), by default the one below.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        /// <summary>
        /// Xamarin.Essentials asks the platform and can report Denied; this stub always reports
        /// Granted.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Xamarin.Essentials can return null here; this stub never does.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var parts = (Environment.GetEnvironmentVariable("OBRENEX_LOCATION") ?? "59.3326,18.0649").Split(',');
            return Task.FromResult(new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }
}
