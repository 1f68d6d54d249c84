// Stand-in for Xamarin.FFImageLoading.Forms (FFImageLoading.Forms.CachedImage): an image view holding its source, placeholder and transformations; nothing is loaded or drawn.
using System.Collections.Generic;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        /// <summary>
        /// Only Source is a BindableProperty here, whereas the library also makes Aspect,
        /// LoadingPlaceholder, Transformations, CacheType and the downsample settings bindable.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect { get; set; }

        public CacheType? CacheType { get; set; }

        public double DownsampleWidth { get; set; }

        public double DownsampleHeight { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public ImageSource LoadingPlaceholder { get; set; }

        public List<ITransformation> Transformations { get; set; }
    }
}
