// Stands in for XLabs.Forms and XLabs.Forms.Droid: the application activity base and ImageButton.
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace XLabs.Forms
{
    /// <summary>The activity base class of an XLabs Forms application.</summary>
    public class XFormsApplicationDroid : FormsApplicationActivity { }
}

namespace XLabs.Forms.Controls
{
    /// <summary>A button that also shows an image of its own size.</summary>
    public class ImageButton : Button
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null);
        public static readonly BindableProperty ImageWidthRequestProperty =
            BindableProperty.Create(nameof(ImageWidthRequest), typeof(int), typeof(ImageButton), 0);
        public static readonly BindableProperty ImageHeightRequestProperty =
            BindableProperty.Create(nameof(ImageHeightRequest), typeof(int), typeof(ImageButton), 0);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public int ImageWidthRequest { get => (int)GetValue(ImageWidthRequestProperty); set => SetValue(ImageWidthRequestProperty, value); }
        public int ImageHeightRequest { get => (int)GetValue(ImageHeightRequestProperty); set => SetValue(ImageHeightRequestProperty, value); }
    }
}
