using Xamarin.Forms;
using Xamarin.Forms.Maps;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters
{
    public partial class ServiceCenterPage : BasePage
    {
        private StackLayout ContainerLayout;
        private RelativeLayout ListButtonLayout;
        private RelativeLayout MapButtonLayout;
        private StackLayout ListView;
        private CustomMap MapView;
        private Grid MapOverlayGrid;

        /// <summary>
        /// The layout is built in code. This InitializeComponent replaces the XAML one and must run
        /// before any binding context is set.
        /// </summary>
        public ServiceCenterPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("DecodeHtmlConverter", new DecodeHtmlConverter());
            BackgroundColor = GetResource<Color>("secondaryColor");
            Title = Translate("Nav_ServiceCenters");

            ContainerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            ContainerLayout.Children.Add(CreateSeparator());

            var switchGrid = new Grid { ColumnSpacing = 0 };
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            switchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });

            ListButtonLayout = new RelativeLayout();
            Grid.SetColumn(ListButtonLayout, 0);
            ListButtonLayout.SetBinding(VisualElement.BackgroundColorProperty, "ListBackgroundColor");
            var listButtonTap = new TapGestureRecognizer();
            listButtonTap.SetBinding(TapGestureRecognizer.CommandProperty, "ListButtonCommand");
            ListButtonLayout.GestureRecognizers.Add(listButtonTap);
            switchGrid.Children.Add(ListButtonLayout);

            var switchDivider = CreateSeparator();
            Grid.SetColumn(switchDivider, 1);
            switchGrid.Children.Add(switchDivider);

            MapButtonLayout = new RelativeLayout();
            Grid.SetColumn(MapButtonLayout, 2);
            MapButtonLayout.SetBinding(VisualElement.BackgroundColorProperty, "MapBackgroundColor");
            MapButtonLayout.SetBinding(VisualElement.IsEnabledProperty, "MapsEnabled");
            var mapButtonTap = new TapGestureRecognizer();
            mapButtonTap.SetBinding(TapGestureRecognizer.CommandProperty, "MapButtonCommand");
            MapButtonLayout.GestureRecognizers.Add(mapButtonTap);
            switchGrid.Children.Add(MapButtonLayout);

            ContainerLayout.Children.Add(switchGrid);

            ListView = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            ListView.SetBinding(VisualElement.IsVisibleProperty, "IsListViewVisible");

            var serviceCenterList = new Xamarin.Forms.ListView(ListViewCachingStrategy.RecycleElement);
            serviceCenterList.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "ServiceCenters");
            serviceCenterList.HasUnevenRows = true;
            serviceCenterList.VerticalOptions = LayoutOptions.FillAndExpand;
            serviceCenterList.SeparatorVisibility = SeparatorVisibility.None;
            serviceCenterList.ItemTemplate = new DataTemplate(LoadDataTemplate);
            ListView.Children.Add(serviceCenterList);

            ContainerLayout.Children.Add(ListView);

            var mapLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mapLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMapViewVisible");

            MapView = new CustomMap();
            MapView.SetBinding(VisualElement.IsVisibleProperty, "IsMapViewVisible");
            MapView.HorizontalOptions = LayoutOptions.FillAndExpand;
            MapView.VerticalOptions = LayoutOptions.FillAndExpand;
            RelativeLayout.SetWidthConstraint(MapView, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(MapView, Constraint.RelativeToParent(parent => parent.Height));
            var mapTap = new TapGestureRecognizer();
            mapTap.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveOverlayCommand");
            MapView.GestureRecognizers.Add(mapTap);
            mapLayout.Children.Add(MapView);

            var overlayLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            overlayLayout.SetBinding(VisualElement.BackgroundColorProperty, "MapOverlayBackgroundColor");
            overlayLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMapOverlayVisible");
            overlayLayout.Padding = new Thickness(0);

            MapOverlayGrid = new Grid { Padding = new Thickness(10, 10, 10, 0) };
            MapOverlayGrid.SetBinding(VisualElement.BackgroundColorProperty, "MapOverlayBackgroundColor");
            MapOverlayGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            MapOverlayGrid.Margin = new Thickness(0);
            var overlayTap = new TapGestureRecognizer();
            overlayTap.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveOverlayCommand");
            MapOverlayGrid.GestureRecognizers.Add(overlayTap);
            MapOverlayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            MapOverlayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            MapOverlayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            MapOverlayGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var nameView = new ContentView { Padding = new Thickness(0) };
            Grid.SetColumn(nameView, 0);
            Grid.SetRow(nameView, 0);
            var nameLabel = CreateOverlayLabel();
            nameLabel.SetBinding(Label.TextProperty, "CurrentMapServiceCenter.Name");
            nameLabel.FontAttributes = FontAttributes.Bold;
            nameLabel.HorizontalOptions = LayoutOptions.Start;
            nameView.Content = nameLabel;
            MapOverlayGrid.Children.Add(nameView);

            var distanceView = new ContentView { Padding = new Thickness(0) };
            Grid.SetColumn(distanceView, 1);
            Grid.SetRow(distanceView, 0);
            var distanceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            var distanceLabel = CreateOverlayLabel();
            distanceLabel.SetBinding(Label.TextProperty, "CurrentMapServiceCenter.Distance", stringFormat: "{0:N2}");
            distanceLabel.FontAttributes = FontAttributes.Bold;
            distanceLayout.Children.Add(distanceLabel);
            var unitLabel = CreateOverlayLabel();
            unitLabel.Text = Translate("ServiceCenterPage_DistanceUnitOfMeasure");
            unitLabel.FontAttributes = FontAttributes.Bold;
            distanceLayout.Children.Add(unitLabel);
            distanceView.Content = distanceLayout;
            MapOverlayGrid.Children.Add(distanceView);

            var addressLayout = new StackLayout();
            Grid.SetColumn(addressLayout, 0);
            Grid.SetRow(addressLayout, 1);
            Grid.SetColumnSpan(addressLayout, 2);
            addressLayout.VerticalOptions = LayoutOptions.StartAndExpand;
            addressLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
            addressLayout.Padding = new Thickness(0, 0, 0, 20);
            addressLayout.SetBinding(VisualElement.BackgroundColorProperty, "MapOverlayBackgroundColor");

            addressLayout.Children.Add(CreateAddressLabel("CurrentMapServiceCenter.Street"));

            var cityLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            cityLayout.Children.Add(CreateAddressLabel("CurrentMapServiceCenter.City"));
            cityLayout.Children.Add(CreateAddressLabel("CurrentMapServiceCenter.State"));
            cityLayout.Children.Add(CreateAddressLabel("CurrentMapServiceCenter.ZipCode"));
            addressLayout.Children.Add(cityLayout);

            addressLayout.Children.Add(CreateAddressLabel("CurrentMapServiceCenter.PhoneNumber"));

            MapOverlayGrid.Children.Add(addressLayout);
            overlayLayout.Children.Add(MapOverlayGrid);

            var buttonGrid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonGrid.SetBinding(VisualElement.BackgroundColorProperty, "MapOverlayBackgroundColor");
            buttonGrid.Margin = new Thickness(0);
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var callButton = new CustomButtonView();
            callButton.Opacity = 1;
            Grid.SetColumn(callButton, 0);
            callButton.SetValue(CustomButtonView.TypeProperty, ButtonType.ImageText);
            callButton.Source = GetResource<ImageSource>("callIcon");
            callButton.SetBinding(CustomButtonView.CommandProperty, new Binding("BindingContext.CallCommand", source: this));
            callButton.SetBinding(CustomButtonView.CommandParameterProperty, "CurrentMapServiceCenter");
            callButton.Text = Translate("Button_Call");
            buttonGrid.Children.Add(callButton);

            var directionsButton = new CustomButtonView();
            directionsButton.Opacity = 1;
            Grid.SetColumn(directionsButton, 1);
            directionsButton.SetValue(CustomButtonView.TypeProperty, ButtonType.ImageText);
            directionsButton.Source = GetResource<ImageSource>("pinIcon");
            directionsButton.SetBinding(CustomButtonView.CommandProperty, new Binding("BindingContext.GetDirectionsCommand", source: this));
            directionsButton.SetBinding(CustomButtonView.CommandParameterProperty, "CurrentMapServiceCenter");
            directionsButton.Text = Translate("ServiceCenter_Button_Directions");
            buttonGrid.Children.Add(directionsButton);

            overlayLayout.Children.Add(buttonGrid);
            overlayLayout.Children.Add(CreateSeparator());

            mapLayout.Children.Add(overlayLayout);
            ContainerLayout.Children.Add(mapLayout);

            Content = ContainerLayout;
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            };
        }

        private static Label CreateOverlayLabel()
        {
            return new Label
            {
                TextColor = GetResource<Color>("secondaryTextColor"),
                FontSize = 14
            };
        }

        private static Label CreateAddressLabel(string path)
        {
            var label = CreateOverlayLabel();
            label.SetBinding(Label.TextProperty, path);
            label.HorizontalOptions = LayoutOptions.Start;
            return label;
        }

        private static T GetResource<T>(string key)
        {
            // Throws KeyNotFoundException when the key is missing from the application resources,
            // and InvalidCastException when the stored value is not a T.
            return (T)Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // ProvideValue gets a null service provider, so this only works while the extension
            // does not use it. The "as" cast turns a non-string result into null.
            return new TranslateExtension { Text = key }.ProvideValue(null) as string;
        }
    }
}
