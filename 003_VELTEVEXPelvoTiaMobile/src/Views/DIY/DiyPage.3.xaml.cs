using MvvmHelpers;
using VELTEVEX.Connect.Mobile.Services.Impl;
using VELTEVEX.PelvoTia.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
    public partial class DiyPage : BasePage
    {
        private static DataTemplate CreateVideoItemTemplate()
        {
            // The factory runs once per realized cell, so every row gets its own grid, web view
            // and label; none are shared across rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0, 10, 0, 0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(100) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // A dynamic resource follows later changes to "secondaryColor", where a static
                // lookup would keep the first value.
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "secondaryColor");

                var video = new DiyVideoWebView();
                video.SetBinding(DiyVideoWebView.VideoHtmlProperty, "Html");
                // Both the HTML and the URL are bound, so the web view may receive either source.
                video.SetBinding(DiyVideoWebView.YouTubeVideoUrlProperty, "VideoUrl");
                video.SetValue(DiyVideoWebView.DisplayInListProperty, true);
                // The video takes column 0 and the title column 1. The two star columns split the
                // width evenly.
                grid.Children.Add(video, 0, 0);

                // The negative left margin pulls the title 10 units into the video's column.
                var title = new Label
                {
                    Margin = new Thickness(-10, 10, 20, 10)
                };
                title.SetDynamicResource(Label.TextColorProperty, "mainTextColor");
                title.FontSize = 14;
                title.LineBreakMode = LineBreakMode.WordWrap;
                title.HorizontalOptions = LayoutOptions.CenterAndExpand;
                title.SetBinding(Label.TextProperty, "Title");
                grid.Children.Add(title, 1, 0);

                return new ViewCell { View = grid };
            });
        }
    }
}
