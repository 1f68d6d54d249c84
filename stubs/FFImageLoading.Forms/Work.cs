// Stand-in for Xamarin.FFImageLoading (FFImageLoading.Work.ITransformation, FFImageLoading.Cache.CacheType).
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
