// Stand-in for Xamarin.FFImageLoading.Transformations (CircleTransformation): marks an image as cut to a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// This stub cuts nothing, unlike FFImageLoading, which crops the image to a circle.
    /// </summary>
    public class CircleTransformation : ITransformation
    {
    }
}
