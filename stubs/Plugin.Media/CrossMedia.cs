// Stand-in for Xam.Plugin.Media (Plugin.Media): picking or taking a photo gives the image file named by the environment variable MEDIA_PHOTO (read on each call); without it, the user cancels (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>A new stream over the file on each call.</summary>
        public Stream GetStream()
        {
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}

namespace Plugin.Media
{
    public class MediaImplementation
    {
        public const string PhotoVariable = "MEDIA_PHOTO";

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// This is always true in this stub, while Xam.Plugin.Media reports whether the device has
        /// a camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            return Task.FromResult(CurrentPhoto());
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(CurrentPhoto());
        }

        MediaFile CurrentPhoto()
        {
            var path = Environment.GetEnvironmentVariable(PhotoVariable);
            if (string.IsNullOrWhiteSpace(path))
                return null;
            return new MediaFile(path);
        }
    }

    public static class CrossMedia
    {
        static readonly MediaImplementation current = new MediaImplementation();

        public static MediaImplementation Current => current;
    }
}
