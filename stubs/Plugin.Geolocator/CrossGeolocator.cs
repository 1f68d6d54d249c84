// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator): the device position comes from a setting, the environment variable GEOLOCATOR_POSITION="lat,lon" (read on each call); without it, geolocation is not available.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// Position holds only latitude and longitude, unlike the plugin's class.
    /// </summary>
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation
    {
        public const string PositionVariable = "GEOLOCATOR_POSITION";

        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationAvailable => CurrentSetting() != null;

        public bool IsGeolocationEnabled => CurrentSetting() != null;

        public Task<Position> GetPositionAsync(TimeSpan timeout)
        {
            // The timeout and DesiredAccuracy are ignored. The result is null unless the variable
            // has two numbers, such as "51.5, -0.12".
            return Task.FromResult(CurrentSetting());
        }

        Position CurrentSetting()
        {
            var text = Environment.GetEnvironmentVariable(PositionVariable);
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var parts = text.Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                return new Position(lat, lon);
            return null;
        }
    }

    public static class CrossGeolocator
    {
        static readonly GeolocatorImplementation current = new GeolocatorImplementation();

        public static GeolocatorImplementation Current => current;
    }
}
