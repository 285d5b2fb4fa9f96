// Stands in for FFImageLoading.Forms (CachedImage): the image view the pages use, as a plain
// Xamarin.Forms Image (Source, Aspect) that also carries DownsampleToViewSize. No cache of its own.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        /// <summary>Decode the picture at the view's size; kept for the pages, a phone-only saving.</summary>
        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }
    }
}
