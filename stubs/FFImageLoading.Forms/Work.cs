// Stand-in for Xamarin.FFImageLoading (FFImageLoading.Work.ITransformation, FFImageLoading.Cache.CacheType).
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        /// <summary>
        /// Only None exists here, whereas the library also has Memory, Disk and All.
        /// </summary>
        None
    }
}
