/*
 * Builds a service-center finder page in code. A two-button switch at the top flips between a list
 * of centers and a map, and a details overlay on the map shows the selected center with call and
 * directions buttons. The constructor resolves the view model, keeps the search arguments and
 * parses the radius. It then builds the layout and the centered switch content, and subscribes to
 * pin-selection messages from the custom map. On each appearance the page awaits the view model's
 * initialization with those arguments, centers the map and adds the pins. Most bindings name
 * view-model properties as strings, so the view model must expose properties with exactly those
 * names.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Service;
using System;
using Xamarin.Forms.Xaml;
using VELTEVEX.PelvoTia.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Utilities;
using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;
using VELTEVEX.PelvoTia.Core.Utilities;
using XLabs.Ioc;
using System.Net.Http;
using MoreLinq;
using ZXing.Net.Mobile.Forms;
using ZXing;
using FFImageLoading.Forms;
using XLabs.Forms.Controls;

namespace VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters
{
	using System;

	using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;

	using Xamarin.Forms;
	using Xamarin;
	using Xamarin.Forms.Maps;
	using XLabs.Ioc;

	using Controls;
	using ImageButton = XLabs.Forms.Controls.ImageButton;
    using VELTEVEX.PelvoTia.Mobile.Service;
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceCenterPage : BasePage
	{
	    /// <summary>
	    /// Resolved from the container. It serves as the binding context and is also called
	    /// directly from OnAppearing and ShowMapDetailView.
	    /// </summary>
	    readonly ServiceCentersViewModel _viewModel;

        /// <summary>
        /// The raw search arguments are kept unchanged so that each OnAppearing can pass them to
        /// Initialize.
        /// </summary>
        private readonly string _purchasedFrom;
	    private readonly string _zipCode;
	    private readonly string _mileRadius;
	    /// <summary>
	    /// The numeric form of the radius. It stays 0 when mileRadius does not parse, and a value
	    /// of 0 or less skips centering the map in OnAppearing.
	    /// </summary>
	    private double _parsedMiles;

        public ServiceCenterPage(string purchasedFrom, string mileRadius, string zipCode)
		{
		    // This must run before InitRelativeLayouts, because it creates ListButtonLayout,
		    // MapButtonLayout and MapView, which the later steps use.
		    InitializeComponent();

            _viewModel = Resolver.Resolve<ServiceCentersViewModel>();
		    BindingContext = _viewModel;

		    _purchasedFrom = purchasedFrom;
			_mileRadius = mileRadius;
			_zipCode = zipCode;

		    // The parse result is ignored. "25" gives 25, while "abc" or null leaves 0.
		    double.TryParse(mileRadius, out _parsedMiles);

		    InitRelativeLayouts();

			// Only messages that a CustomMap publishes under exactly this name reach
			// ShowMapDetailView.
			MessagingCenter.Subscribe<CustomMap>(this, "Update Service Center Details", ShowMapDetailView);
            }

		/// <summary>
		/// Each toggle gets an invisible label and icon (Opacity 0) anchored at the parent's
		/// center. The visible copies are then placed at the anchor's X minus half its width, so
		/// they end up horizontally centered, with the icon 25 units above the text.
		/// </summary>
		private void InitRelativeLayouts()
		{
			// For a 200 by 75 toggle, these give x 100 and y 37.5 for labels and y 12.5 for icons.
			var halfWidthConstraint = Constraint.RelativeToParent(parent => parent.Width / 2);
			var halfHeightConstraint = Constraint.RelativeToParent(parent => parent.Height / 2);
			var halfHeightMinusTextHeight = Constraint.RelativeToParent(parent => parent.Height / 2 - 25);

			var viewLabel = new Label
			{
				Opacity = 0,
				Text = VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("ServiceCenter_List"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			var outlineLabel = new Label
			{
				Text = Globalization.Translate("ServiceCenter_List"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				Margin = new Thickness(0, 5, 0, 0)
			};

			var viewIcon = new Image
			{
				Opacity = 0,
				Source = "icon_list_sel.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			var outlineIcon = new Image
			{
				Source = "icon_list_sel.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			// The view model supplies the image source through this binding, replacing the fixed
			// file name once the binding resolves.
			outlineIcon.SetBinding(Image.SourceProperty, ServiceCentersViewModel.ListImageSourcePropertyName);

			ListButtonLayout.Children.Add(viewLabel, xConstraint: halfWidthConstraint, yConstraint: halfHeightConstraint);
			// If viewLabel sits at X 100 and is 60 wide, the visible label goes to 70, spanning 70
			// to 130 around the midpoint.
			ListButtonLayout.Children.Add(outlineLabel, Constraint.RelativeToView(viewLabel, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightConstraint);
			ListButtonLayout.Children.Add(viewIcon, xConstraint: halfWidthConstraint, yConstraint: halfHeightMinusTextHeight);
			ListButtonLayout.Children.Add(outlineIcon, Constraint.RelativeToView(viewIcon, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightMinusTextHeight);

			var viewLabel2 = new Label
			{
				Opacity = 0,
				Text = VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("ServiceCenter_Map"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			var outlineLabel2 = new Label
			{
				Text = Globalization.Translate("ServiceCenter_Map"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				Margin = new Thickness(0,5,0,0)
			};

			var viewIcon2 = new Image
			{
				Opacity = 0,
				Source = "icon_map.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			var outlineIcon2 = new Image
			{
				Source = "icon_map.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			outlineIcon2.SetBinding(Image.SourceProperty, ServiceCentersViewModel.MapImageSourcePropertyName);

			MapButtonLayout.Children.Add(viewLabel2, xConstraint: halfWidthConstraint, yConstraint: halfHeightConstraint);
			MapButtonLayout.Children.Add(outlineLabel2, Constraint.RelativeToView(viewLabel2, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightConstraint);
			MapButtonLayout.Children.Add(viewIcon2, xConstraint: halfWidthConstraint, yConstraint: halfHeightMinusTextHeight);
			MapButtonLayout.Children.Add(outlineIcon2, Constraint.RelativeToView(viewIcon2, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightMinusTextHeight);
        }

		/// <summary>
		/// Handles a pin selection. A pin that carries a service center zooms the map onto it and
		/// fills the overlay, and anything else hides the overlay.
		/// </summary>
		private void ShowMapDetailView(CustomMap Sender)
		{
			var pin = Sender.SelectedPin;

			if (pin?.ServiceCenter != null)
			{
				var distance = GetDeviceSpecificRadiusForMap(_parsedMiles);

				// This uses the same device-adjusted radius as the initial centering in
				// OnAppearing.
				MapView.MoveToRegion(MapSpan.FromCenterAndRadius(pin.MapPin.Position, distance));
				_viewModel.CurrentMapServiceCenter = pin.ServiceCenter;
				_viewModel.IsMapOverlayVisible = true;
			}
			else
			{
				_viewModel.IsMapOverlayVisible = false;
			}
		}

		/// <summary>
		/// On iOS, a radius under 100 miles is replaced by 10 miles: 25 becomes 10 and 150 stays
		/// 150. On other platforms the radius passes through unchanged, so 25 gives 25.
		/// </summary>
		private Distance GetDeviceSpecificRadiusForMap(double Radius)
		{
			if (Device.OS == TargetPlatform.iOS && Radius < 100)
			{
				return Distance.FromMiles(10);
			}

			return Distance.FromMiles(Radius);
		}
	

        /// <summary>
        /// These fields are assigned only in InitializeComponent and are used later by
        /// InitRelativeLayouts, ShowMapDetailView and OnAppearing.
        /// </summary>
        private StackLayout ContainerLayout;
        private RelativeLayout ListButtonLayout;
        private RelativeLayout MapButtonLayout;
        private StackLayout ListView;
        private CustomMap MapView;
        private Grid MapOverlayGrid;

        /// <summary>
        /// Builds only the layout. This constructor sets no view model, binding context or search
        /// arguments.
        /// </summary>
        public ServiceCenterPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page tree from top to bottom: a separator, then a 75-unit switch grid with
        /// list and map halves split by a 1-unit divider. Below that come the list panel and a map
        /// panel that stacks the map under a bound overlay with name, distance, address and call
        /// and directions buttons. The HTML-decoding converter is registered in the page's own
        /// resources so that GetTemplateResource finds it there before it falls back to application
        /// resources.
        /// </summary>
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
            serviceCenterList.ItemTemplate = CreateServiceCenterItemTemplate();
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
            ((Layout<View>)mapLayout).Children.Add(MapView);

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
            callButton.Source = GetResource<string>("callIcon");
            callButton.SetBinding(CustomButtonView.CommandProperty, new Binding("BindingContext.CallCommand", source: this));
            callButton.SetBinding(CustomButtonView.CommandParameterProperty, "CurrentMapServiceCenter");
            callButton.Text = Translate("Button_Call");
            buttonGrid.Children.Add(callButton);

            var directionsButton = new CustomButtonView();
            directionsButton.Opacity = 1;
            Grid.SetColumn(directionsButton, 1);
            directionsButton.SetValue(CustomButtonView.TypeProperty, ButtonType.ImageText);
            directionsButton.Source = GetResource<string>("pinIcon");
            directionsButton.SetBinding(CustomButtonView.CommandProperty, new Binding("BindingContext.GetDirectionsCommand", source: this));
            directionsButton.SetBinding(CustomButtonView.CommandParameterProperty, "CurrentMapServiceCenter");
            directionsButton.Text = Translate("ServiceCenter_Button_Directions");
            buttonGrid.Children.Add(directionsButton);

            overlayLayout.Children.Add(buttonGrid);
            overlayLayout.Children.Add(CreateSeparator());

            ((Layout<View>)mapLayout).Children.Add(overlayLayout);
            ContainerLayout.Children.Add(mapLayout);

            Content = ContainerLayout;
        }

        /// <summary>
        /// A new half-transparent 1-unit black line is returned on each call, because one view
        /// instance can have only one parent.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            };
        }

        /// <summary>
        /// Overlay text takes its color from the application-level secondaryTextColor resource.
        /// </summary>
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

        /// <summary>
        /// This reads application resources only. An absent key or a value of another type throws
        /// instead of returning a default.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // Runs the XAML translate extension in code with no service provider. The "as string"
            // cast yields null if the result is not a string.
            return new TranslateExtension { Text = key }.ProvideValue(null) as string;
        }

		
		/// <summary>
		/// The initialization is awaited before the ServiceCenters and ServiceCenterPins results
		/// are read.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await _viewModel.Initialize(_purchasedFrom, _mileRadius, _zipCode);

			if (_viewModel.ServiceCenters != null)
			{
				// Centering needs a positive parsed radius and both map-center coordinates.
				// Otherwise the map keeps its current region, but pins are still added.
				if (_parsedMiles > 0)
				{
					if (_viewModel.MapCenterLongitude != null)
					{
						if (_viewModel.MapCenterLatitude != null)
						{
							var distance = GetDeviceSpecificRadiusForMap(_parsedMiles);

							MapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_viewModel.MapCenterLatitude.Value, _viewModel.MapCenterLongitude.Value), distance));

						}
					}

				}

				
				// Every pin goes into both collections: the CustomMapPin into CustomPins and its
				// underlying MapPin into the standard Pins list.
				foreach (CustomMapPin pin in _viewModel.ServiceCenterPins)
				{
					MapView.CustomPins.Add(pin);
					MapView.Pins.Add(pin.MapPin);					
				}
			}

			this.AnalyticsTracker.TrackAppPage("Service Center");
		}

        /// <summary>
        /// The factory builds a fresh cell each time the list asks for one, which recycled rows
        /// then rebind to new items.
        /// </summary>
        private DataTemplate CreateServiceCenterItemTemplate()
        {
            return new DataTemplate(CreateServiceCenterCell);
        }

        /// <summary>
        /// Lays out one list row. The rows are a 60-unit header, the address, the buttons and a
        /// 1-unit separator. The 2:1 column split gives the name two thirds of the width and the
        /// distance one third.
        /// </summary>
        private object CreateServiceCenterCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = (Color)GetTemplateResource("secondaryColor")
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var nameLabel = CreateTemplateLabel(FontAttributes.Bold);
            // The name passes through the converter registered in InitializeComponent, which
            // GetTemplateResource finds in the page's resources.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name", converter: (IValueConverter)GetTemplateResource("DecodeHtmlConverter")));
            nameLabel.HorizontalOptions = LayoutOptions.Start;
            var nameView = new ContentView { Padding = new Thickness(0, 10, 0, 0), Content = nameLabel };
            Grid.SetColumn(nameView, 0);
            Grid.SetRow(nameView, 0);
            grid.Children.Add(nameView);

            var distanceLabel = CreateTemplateLabel(FontAttributes.Bold);
            // The N2 format shows two decimals with group separators, so 3.14159 appears as "3.14"
            // and 1234.5 as "1,234.50".
            distanceLabel.SetBinding(Label.TextProperty, new Binding("Distance", stringFormat: "{0:N2}"));
            var unitLabel = CreateTemplateLabel(FontAttributes.Bold);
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
            Grid.SetColumnSpan(addressStack, 2);
            grid.Children.Add(addressStack);

            var buttonGrid = new Grid
            {
                Padding = new Thickness(0, 20, 0, 0),
                HeightRequest = 50d
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The background image goes into the same column before the button, so it is drawn
            // beneath it.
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

        /// <summary>
        /// Scales the shared background file to fill the button cell, downsampled to the view's
        /// size.
        /// </summary>
        private static CachedImage CreateButtonBackground()
        {
            return new CachedImage
            {
                DownsampleToViewSize = true,
                Source = ImageSource.FromFile("button_bkgd.png"),
                Aspect = Aspect.AspectFill
            };
        }

        /// <summary>
        /// The command is bound with the page as the source, so the path resolves through the
        /// page's BindingContext (the view model) instead of the row item. The "." parameter passes
        /// the row's own item to the command.
        /// </summary>
        private ImageButton CreateTemplateButton(string iconKey, string commandPath, string textKey)
        {
            var button = new ImageButton
            {
                Source = (string)GetTemplateResource(iconKey),
                Text = Translate(textKey),
                ImageHeightRequest = 20,
                ImageWidthRequest = 20,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent
            };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: this));
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            return button;
        }

        /// <summary>
        /// Looks in the page's resources first and then in the application's. DecodeHtmlConverter
        /// is found locally, while colors such as mainTextColor fall through to the application.
        /// </summary>
        private object GetTemplateResource(string key)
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
