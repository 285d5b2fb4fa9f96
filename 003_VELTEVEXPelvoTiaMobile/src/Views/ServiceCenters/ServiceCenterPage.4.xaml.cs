using Xamarin.Forms;
using VELTEVEX.PelvoTia.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;
using VELTEVEX.PelvoTia.Mobile.Service;
using FFImageLoading.Forms;
using XLabs.Forms.Controls;

namespace VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters
{
    public partial class ServiceCenterPage : BasePage
    {
        private DataTemplate CreateServiceCenterItemTemplate()
        {
            // The factory runs once per created cell, so each row gets its own controls and
            // bindings.
            return new DataTemplate(CreateServiceCenterCell);
        }

        private object CreateServiceCenterCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = (Color)GetTemplateResource("secondaryColor")
            };
            // Name gets two thirds of the width and distance one third, so long names wrap before
            // they push the distance off.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Rows: name and distance in a fixed 60-unit band, address, buttons, then a 1-unit
            // separator line.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var nameLabel = CreateTemplateLabel(FontAttributes.Bold);
            // The name goes through the HTML decode converter because it may hold encoded
            // entities; the other fields are bound as-is.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name", converter: (IValueConverter)GetTemplateResource("DecodeHtmlConverter")));
            nameLabel.HorizontalOptions = LayoutOptions.Start;
            var nameView = new ContentView { Padding = new Thickness(0, 10, 0, 0), Content = nameLabel };
            Grid.SetColumn(nameView, 0);
            Grid.SetRow(nameView, 0);
            grid.Children.Add(nameView);

            var distanceLabel = CreateTemplateLabel(FontAttributes.Bold);
            // "N2" gives two decimals with group separators, e.g. 1234.5 shows as "1,234.50" in an
            // English culture.
            distanceLabel.SetBinding(Label.TextProperty, new Binding("Distance", stringFormat: "{0:N2}"));
            var unitLabel = CreateTemplateLabel(FontAttributes.Bold);
            // The unit is a static translated label next to the number, so the number format never
            // has to include it.
            unitLabel.Text = Translate("ServiceCenterPage_DistanceUnitOfMeasure");
            var distanceStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            distanceStack.Children.Add(distanceLabel);
            distanceStack.Children.Add(unitLabel);
            var distanceView = new ContentView { Padding = new Thickness(0, 10, 0, 0), Content = distanceStack };
            Grid.SetColumn(distanceView, 1);
            Grid.SetRow(distanceView, 0);
            grid.Children.Add(distanceView);

            var addressStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            addressStack.Children.Add(CreateBoundTemplateLabel("Street"));
            var cityStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cityStack.Children.Add(CreateBoundTemplateLabel("City"));
            cityStack.Children.Add(CreateBoundTemplateLabel("State"));
            cityStack.Children.Add(CreateBoundTemplateLabel("ZipCode"));
            addressStack.Children.Add(cityStack);
            addressStack.Children.Add(CreateBoundTemplateLabel("PhoneNumber"));
            Grid.SetColumn(addressStack, 0);
            Grid.SetRow(addressStack, 1);
            // Address spans both columns so it can use the full width under the name and distance.
            Grid.SetColumnSpan(addressStack, 2);
            grid.Children.Add(addressStack);

            var buttonGrid = new Grid
            {
                Padding = new Thickness(0, 20, 0, 0),
                HeightRequest = 50d
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Each background image is added before its button in the same column, so the button
            // is drawn on top of it.
            var callBackground = CreateButtonBackground();
            Grid.SetColumn(callBackground, 0);
            buttonGrid.Children.Add(callBackground);
            var callButton = CreateTemplateButton("callIcon", "BindingContext.CallCommand", "Button_Call");
            var callView = new ContentView { Padding = new Thickness(10, 0, 0, 0), Content = callButton };
            Grid.SetColumn(callView, 0);
            buttonGrid.Children.Add(callView);

            var directionsBackground = CreateButtonBackground();
            Grid.SetColumn(directionsBackground, 1);
            buttonGrid.Children.Add(directionsBackground);
            var directionsButton = CreateTemplateButton("pinIcon", "BindingContext.GetDirectionsCommand", "ServiceCenter_Button_Directions");
            var directionsView = new ContentView { Padding = new Thickness(5, 0, 0, 0), Content = directionsButton };
            Grid.SetColumn(directionsView, 1);
            buttonGrid.Children.Add(directionsView);

            Grid.SetColumnSpan(buttonGrid, 2);
            Grid.SetRow(buttonGrid, 2);
            grid.Children.Add(buttonGrid);

            var separator = new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1d,
                Opacity = 0.5
            };
            Grid.SetColumnSpan(separator, 2);
            Grid.SetRow(separator, 3);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }

        private Label CreateTemplateLabel(FontAttributes attributes)
        {
            // Shared look for every text in the cell; colour comes from resources so the theme can
            // change it.
            return new Label
            {
                TextColor = (Color)GetTemplateResource("mainTextColor"),
                FontSize = 14,
                FontAttributes = attributes
            };
        }

        private Label CreateBoundTemplateLabel(string path)
        {
            var label = CreateTemplateLabel(FontAttributes.None);
            label.SetBinding(Label.TextProperty, new Binding(path));
            label.HorizontalOptions = LayoutOptions.Start;
            return label;
        }

        private static CachedImage CreateButtonBackground()
        {
            return new CachedImage
            {
                DownsampleToViewSize = true,
                Source = ImageSource.FromFile("button_bkgd.png"),
                Aspect = Aspect.AspectFill
            };
        }

        private ImageButton CreateTemplateButton(string iconKey, string commandPath, string textKey)
        {
            var button = new ImageButton
            {
                Source = (ImageSource)GetTemplateResource(iconKey),
                Text = Translate(textKey),
                ImageHeightRequest = 20,
                ImageWidthRequest = 20,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent
            };
            // The command is bound on the page, not on the item, so every row calls the same
            // page-level command; the path starts at the page's BindingContext.
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: this));
            // "." passes the row's own item as the command parameter, which tells the shared
            // command which centre to call or route to.
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            return button;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with no service provider; the translation here depends only
            // on the key.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private object GetTemplateResource(string key)
        {
            object value;
            // A key defined in the page's own resources wins; otherwise it falls back to the
            // application dictionary, whose indexer throws if the key is missing there too.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
