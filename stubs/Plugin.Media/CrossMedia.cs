// Stand-in for Xam.Plugin.Media (Plugin.Media): picking or taking a photo gives the image file named by the environment variable MEDIA_PHOTO (read on each call) or MediaImplementation.PhotoPath; with neither, the user cancels (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        readonly Func<Stream> streamGetter;
        bool isDisposed;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        /// <summary>A new stream over the file on each call.</summary>
        public Stream GetStream()
        {
            if (isDisposed)
                throw new ObjectDisposedException(null);
            return streamGetter();
        }

        public void Dispose()
        {
            isDisposed = true;
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public class MediaImplementation : IMedia
    {
        public const string PhotoVariable = "MEDIA_PHOTO";

        /// <summary>The photo file given when MEDIA_PHOTO is not set; null for none.</summary>
        public string PhotoPath { get; set; }

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult(CurrentPhoto());
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            return Task.FromResult(CurrentPhoto());
        }

        MediaFile CurrentPhoto()
        {
            var path = Environment.GetEnvironmentVariable(PhotoVariable);
            if (string.IsNullOrWhiteSpace(path))
                path = PhotoPath;
            if (string.IsNullOrWhiteSpace(path))
                return null;
            path = Path.GetFullPath(path);
            if (!File.Exists(path))
                throw new FileNotFoundException("Photo file not found", path);
            return new MediaFile(path, () => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }
    }

    public static class CrossMedia
    {
        static readonly MediaImplementation current = new MediaImplementation();

        public static bool IsSupported => true;

        public static MediaImplementation Current => current;
    }
}
