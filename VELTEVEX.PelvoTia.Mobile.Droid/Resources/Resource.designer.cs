// Made by Resources/make_resource.py with aapt from the files in Resources/; do not edit.
namespace VELTEVEX.PelvoTia.Mobile.Droid
{
    public partial class Resource
    {
        public partial class Attr
        {
        }
        public partial class Drawable
        {
            public const int check = 0x7f020000;
            public const int cover = 0x7f020001;
            public const int icon = 0x7f020002;
            public const int icon_facebook = 0x7f020003;
            public const int icon_facebook_selected = 0x7f020004;
            public const int icon_twitter = 0x7f020005;
            public const int icon_twitter_selected = 0x7f020006;
            public const int icon_youtube = 0x7f020007;
            public const int icon_youtube_selected = 0x7f020008;
            public const int info = 0x7f020009;
            public const int needle = 0x7f02000a;
            public const int needle_cover = 0x7f02000b;
            public const int stop = 0x7f02000c;
            public const int warning = 0x7f02000d;
        }
        public partial class Id
        {
            public const int notification_image = 0x7f040000;
            public const int notification_text = 0x7f040002;
            public const int notification_title = 0x7f040001;
        }
        public partial class Layout
        {
            public const int AlertMessageBar = 0x7f030000;
        }
    }
}
