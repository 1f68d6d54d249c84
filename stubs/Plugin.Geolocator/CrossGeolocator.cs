// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator): the device position comes from a setting, the environment variable GEOLOCATOR_POSITION="lat,lon" (read on each call) or GeolocatorImplementation.FixedPosition; with neither, geolocation is not available.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Timestamp = DateTimeOffset.UtcNow;
            Latitude = latitude;
            Longitude = longitude;
        }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error)
            : base("A geolocation error occured: " + error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        public const string PositionVariable = "GEOLOCATOR_POSITION";

        /// <summary>The position given when GEOLOCATOR_POSITION is not set; null for none.</summary>
        public Position FixedPosition { get; set; }

        public double DesiredAccuracy { get; set; } = 100;

        public bool IsGeolocationAvailable => CurrentSetting() != null;

        public bool IsGeolocationEnabled => CurrentSetting() != null;

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (timeout.HasValue && timeout.Value <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeout), "Timeout must be positive");
            if (token.HasValue && token.Value.IsCancellationRequested)
                return Task.FromCanceled<Position>(token.Value);
            var setting = CurrentSetting();
            if (setting == null)
                throw new GeolocationException(GeolocationError.PositionUnavailable);
            return Task.FromResult(new Position(setting.Latitude, setting.Longitude));
        }

        Position CurrentSetting()
        {
            var text = Environment.GetEnvironmentVariable(PositionVariable);
            if (string.IsNullOrWhiteSpace(text))
                return FixedPosition;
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

        public static bool IsSupported => true;

        public static GeolocatorImplementation Current => current;
    }
}
