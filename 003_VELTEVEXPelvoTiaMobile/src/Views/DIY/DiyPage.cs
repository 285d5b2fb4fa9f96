using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Model;
using FFImageLoading.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
    public partial class DiyPage : BasePage
    {
        /// <summary>
        /// Builds one step card without a BindingContext of its own; the "Image", "Name" and
        /// "StepText" paths resolve against whatever step object the card is given or inherits.
        /// </summary>
        private View CreateStepView()
        {
            // Rows: 203-unit picture, title sized to its text, 1-unit divider, text area taking
            // all remaining height, 1-unit divider. Only row 3 is star-sized, so long instructions
            // scroll inside it instead of stretching the card.
            var grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(203) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var image = new CachedImage
            {
                BackgroundColor = (Color)FindResource("secondaryColor"),
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(image, 0);
            image.SetBinding(CachedImage.SourceProperty, "Image");
            grid.Children.Add(image);

            var nameLabel = new Label
            {
                TextColor = (Color)FindResource("mainTextColor"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            var topLine = new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            };
            Grid.SetRow(topLine, 2);
            grid.Children.Add(topLine);

            var stepLabel = new Label { Margin = new Thickness(10, 10, 10, 10) };
            stepLabel.SetBinding(Label.TextProperty, "StepText");

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = stepLabel
            };
            Grid.SetRow(scrollView, 3);
            grid.Children.Add(scrollView);

            var bottomLine = new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            };
            Grid.SetRow(bottomLine, 4);
            grid.Children.Add(bottomLine);

            return grid;
        }

        /// <summary>
        /// Page resources take precedence over application resources. If neither has the key, the
        /// application dictionary's indexer throws instead of returning null.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
