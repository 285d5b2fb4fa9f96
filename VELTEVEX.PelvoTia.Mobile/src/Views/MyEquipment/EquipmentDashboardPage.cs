/*
 * Builds the equipment dashboard page entirely in code: a tappable header with the equipment
 * picture and names, a row with an hours counter and a tappable time icon, and a list of
 * maintenance records. The view model comes from the IoC container and becomes the page's
 * BindingContext, so page-level binding paths name its properties. Inside list rows, paths name
 * the record, and a few bindings reach back to the page's BindingContext for shared values.
 * OnAppearing initializes the view model; OnDisappearing awaits UpdateEquipmentOnPageLeave and
 * then UnregisterEvents.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VELTEVEX.PelvoTia.Mobile.Controls;
using System;
using VELTEVEX.Connect.Mobile;
using VELTEVEX.PelvoTia.Mobile.Resources;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using Xamarin.Forms.Internals;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
	public partial class EquipmentDashboardPage : BasePage
		{
		/// <summary>
		/// Holds the same instance as BindingContext, so the lifecycle overrides act on the object
		/// the bindings read.
		/// </summary>
		private readonly EquipmentDashboardViewModel _viewModel;
		/// <summary>
		/// These six fields get their controls at the end of InitializeComponent, which also
		/// registers those controls in the name scope; until it runs they are null.
		/// </summary>
		private Grid HeaderGrid;
		private CachedImage ProfileImage;
		private Grid HoursGrid;
		private ViewFlipNumbers FlipNumbersActiveHours;
		private ContentView TimeImage;
		private ListView AlertList;
		
		/// <summary>Initializes a new instance of the <see cref="EquipmentDashboardPage" /> class.</summary>
		public EquipmentDashboardPage()
		{
			// Runs before BindingContext is set. Its bindings are created with no source and
			// resolve once the view model is assigned two lines below.
			InitializeComponent();

			// Resolved once per page instance. Every appearance re-initializes this same view
			// model rather than a fresh one.
			_viewModel = Resolver.Resolve<EquipmentDashboardViewModel>();
			BindingContext = _viewModel;
	
			// add settings icon
			ToolbarItem settingsToolbar = new ToolbarItem("Equipment Settings", "overflow.png", async () =>
                {
                    await Navigation.PushModalAsync(new EquipmentSettingsPage());
                }, ToolbarItemOrder.Secondary, 2);
            // With ToolbarItemOrder.Secondary the item sits in the overflow menu rather than on
            // the bar, at priority 2.
            ToolbarItems.Add(settingsToolbar);
		}
			
		#region Override Methods

		/// <summary>When overridden, allows application developers to customize behavior immediately prior to the <see cref="T:Xamarin.Forms.Page"/> becoming visible.</summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The page-view analytics call runs only after Initialize completes. If Initialize
			// throws, tracking is skipped.
			await _viewModel.Initialize();
				
			AnalyticsTracker.TrackAppPage("Equipment Dashboard");
		}

		/// <summary>When overridden, allows application developers to customize behavior immediately after the <see cref="T:Xamarin.Forms.Page"/> becomes invisible.</summary>
		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
			// UpdateEquipmentOnPageLeave is awaited before UnregisterEvents, so it still runs with
			// the view model's event registrations in place.
			await _viewModel.UpdateEquipmentOnPageLeave();
			await _viewModel.UnregisterEvents();
		}

		#endregion

        /// <summary>
        /// Adds the four converters to the page's own Resources. GetTemplateResource later looks
        /// them up by these exact keys when list rows are built, so renaming a key here breaks the
        /// row template.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("DashboardTitleFontSizeConverter", new DashboardTitleFontSizeConverter());
            resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
            resources.Add("LocalizeUppercaseCombinedConverter", new LocalizeUppercaseCombinedConverter());
            resources.Add("MaintToDashCountdownConverter", new MaintToDashCountdownConverter());
            Resources = resources;
            BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];

            // Header: equipment picture, model and nickname
            var headerTap = new TapGestureRecognizer();
            headerTap.SetBinding(TapGestureRecognizer.CommandProperty, "DashboardClickCommand");

            var headerGrid = new Grid
            {
                Padding = new Thickness(5, 10, 5, 10),
                HeightRequest = 90
            };
            headerGrid.GestureRecognizers.Add(headerTap);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90) });

            var profileImage = new CachedImage
            {
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 250,
                WidthRequest = 250
            };
            profileImage.SetBinding(CachedImage.SourceProperty, "EquipmentImage");
            headerGrid.Children.Add(profileImage);

            var titleStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(titleStack, 1);

            var modelNameLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            modelNameLabel.SetBinding(Label.TextProperty, "ActiveMyEquipment.Equipment.ModelName");
            titleStack.Children.Add(modelNameLabel);

            var modelNumberLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                VerticalOptions = LayoutOptions.Center
            };
            modelNumberLabel.SetBinding(Label.TextProperty, "ActiveMyEquipment.Equipment.ModelNumber");
            titleStack.Children.Add(modelNumberLabel);

            var nicknameLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["mainTextColor"]
            };
            nicknameLabel.SetBinding(Label.TextProperty, "ActiveMyEquipment.Nickname");
            titleStack.Children.Add(nicknameLabel);

            headerGrid.Children.Add(titleStack);

            var arrowImage = new CachedImage
            {
                Source = "arrow_black_right.png",
                DownsampleToViewSize = true,
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(arrowImage, 2);
            headerGrid.Children.Add(arrowImage);

            // Hours section: flip counter, caption and time/connection icon
            var hoursSection = new StackLayout();
            hoursSection.Children.Add(new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            });

            var hoursGrid = new Grid
            {
                Padding = new Thickness(0, -6, 0, -6),
                BackgroundColor = Color.White
            };
            hoursGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            hoursGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(145) });
            hoursGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            hoursGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            hoursGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            hoursGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });

            var flipNumbersView = new ContentView { Padding = new OnPlatform<Thickness>() };
            Grid.SetColumn(flipNumbersView, 1);

            var flipNumbers = new ViewFlipNumbers
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                WidthRequest = 145
            };
            flipNumbers.SetBinding(ViewFlipNumbers.ActiveHourCountProperty, "ActiveHourCount");
            flipNumbers.SetValue(ViewFlipNumbers.NumberLocationProperty, "4D");
            flipNumbersView.Content = flipNumbers;
            hoursGrid.Children.Add(flipNumbersView);

            var hoursRunView = new ContentView();
            Grid.SetColumn(hoursRunView, 2);
            hoursRunView.Content = new Label
            {
                Text = (string)new TranslateExtension { Text = "Dashboard_HoursRunText" }.ProvideValue(null),
                FontSize = 12,
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 90
            };
            hoursGrid.Children.Add(hoursRunView);

            var timeTap = new TapGestureRecognizer();
            timeTap.SetBinding(TapGestureRecognizer.CommandProperty, "TimeClickCommand");

            var timeImage = new ContentView
            {
                BackgroundColor = (Color)Application.Current.Resources["mainColor"]
            };
            Grid.SetColumn(timeImage, 4);
            timeImage.GestureRecognizers.Add(timeTap);

            var timeOrBleImage = new CachedImage
            {
                DownsampleToViewSize = true,
                HeightRequest = 22,
                WidthRequest = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            timeOrBleImage.SetBinding(CachedImage.SourceProperty, "TimeOrBleImage");
            timeImage.Content = timeOrBleImage;
            hoursGrid.Children.Add(timeImage);

            hoursSection.Children.Add(hoursGrid);
            hoursSection.Children.Add(new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            });

            // Maintenance alerts
            var alertSection = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

            var alertList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 135
            };
            alertList.SetBinding(ListView.ItemsSourceProperty, "MaintenanceRecords");
            alertList.SetBinding(ListView.SelectedItemProperty, "SelectedMaintenanceRecord");

            var itemSelectedBehavior = new VELTEVEX.Connect.Mobile.Controls.EventToCommandBehavior();
            itemSelectedBehavior.SetValue(VELTEVEX.Connect.Mobile.Controls.EventToCommandBehavior.EventNameProperty, "ItemSelected");
            itemSelectedBehavior.SetBinding(VELTEVEX.Connect.Mobile.Controls.EventToCommandBehavior.CommandProperty, "MaintenanceItemSelectedCommand");
            alertList.Behaviors.Add(itemSelectedBehavior);

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                Spacing = 0
            };

            var itemTemplateLoader = new AlertItemTemplateLoader();
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parents = new object[] { itemTemplate, alertList, alertSection, rootLayout, this };
            itemTemplateLoader.page = this;
            alertList.ItemTemplate = itemTemplate;

            alertSection.Children.Add(alertList);

            rootLayout.Children.Add(headerGrid);
            rootLayout.Children.Add(hoursSection);
            rootLayout.Children.Add(alertSection);

            HeaderGrid = headerGrid;
            ProfileImage = profileImage;
            HoursGrid = hoursGrid;
            FlipNumbersActiveHours = flipNumbers;
            TimeImage = timeImage;
            AlertList = alertList;

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("DashboardPage", this);
            nameScope.RegisterName("HeaderGrid", headerGrid);
            nameScope.RegisterName("ProfileImage", profileImage);
            nameScope.RegisterName("HoursGrid", hoursGrid);
            nameScope.RegisterName("FlipNumbersActiveHours", flipNumbers);
            nameScope.RegisterName("TimeImage", timeImage);
            nameScope.RegisterName("AlertList", alertList);

            Content = rootLayout;
        }

        #region Dashboard

        /// <summary>
        /// Called through AlertItemTemplateLoader each time the list needs a new cell. With
        /// RecycleElement the cell is reused and only its BindingContext changes to another record.
        /// So every per-record value must come through a binding, not be read once here.
        /// </summary>
        internal object LoadMaintenanceTemplate()
        {
            // Colours are resolved once per cell. "mainTextColor" is not in the page's dictionary,
            // so it comes from the application resources.
            var mainColor = GetTemplateResource<Color>("mainTextColor");
            var inverseBooleanConverter = GetTemplateResource<IValueConverter>("InverseBooleanConverter");

            var maintenanceImage = new CachedImage
            {
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 60,
                WidthRequest = 60
            };
            maintenanceImage.SetBinding(CachedImage.SourceProperty, "InnerImagePath");
            // Through the inverse converter the picture is hidden for battery records and shown
            // for all others.
            maintenanceImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaintenanceType.IsBattery", converter: inverseBooleanConverter));

            //This is the battery/gauge Graphic
            var radialProgress = new ViewRadialProgress
            {
                HeightRequest = 105,
                WidthRequest = 105,
                HorizontalOptions = LayoutOptions.Center
            };
            // The size is fixed as a literal value, not a binding, so it does not change when the
            // cell is recycled.
            radialProgress.SetValue(ViewRadialProgress.SizeProperty, "SMALL");
            radialProgress.SetBinding(ViewRadialProgress.IsBatteryProperty, "MaintenanceType.IsBattery");
            radialProgress.SetBinding(ViewRadialProgress.HoursRecordedProperty, "HoursRecorded");
            // The cell's BindingContext is the record, so these two bindings use the page as
            // source. They reach its view model for values shared by every row.
            radialProgress.SetBinding(ViewRadialProgress.ActiveHourCountProperty, new Binding("BindingContext.ActiveHourCount", source: this));
            radialProgress.SetBinding(ViewRadialProgress.HoursIntervalProperty, "MaintenanceType.HoursInterval");
            radialProgress.SetBinding(ViewRadialProgress.MaintenanceTypeProperty, "MaintenanceType");
            radialProgress.SetBinding(ViewRadialProgress.CurrentVoltageProperty, new Binding("BindingContext.CurrentVoltage", source: this));

            //maintenance name.
            var maintenanceName = new Label
            {
                TextColor = mainColor,
                FontAttributes = FontAttributes.Bold
            };
            maintenanceName.SetBinding(Label.TextProperty, new Binding("MaintenanceType.MaintenanceNameKey", converter: GetTemplateResource<IValueConverter>("LocalizeUppercaseCombinedConverter")));
            maintenanceName.SetBinding(Label.FontSizeProperty, new Binding("MaintenanceType.MaintenanceNameKey", converter: GetTemplateResource<IValueConverter>("DashboardTitleFontSizeConverter")));

            // Lays the reading out as a three-digit counter, a decimal point and a one-digit
            // counter, with a unit column after them. The fixed columns take 108 + 10 + 36 = 154
            // units before the Auto unit column.
            var hoursGrid = new Grid
            {
                ColumnSpacing = 0,
                Padding = new Thickness(0, 3, 0, 3),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(108) },
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = new GridLength(36) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // The location strings "3D" and "1D" and the widths are passed through to
            // CreateFlipNumbers unchanged.
            hoursGrid.Children.Add(new ContentView { Content = CreateFlipNumbers("3D", 110) }, 0, 0);
            //Decimal
            hoursGrid.Children.Add(new ContentView
            {
                HeightRequest = 50,
                WidthRequest = 5,
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(-10, 0, 0, 0) },
                Content = new Label
                {
                    Text = ".",
                    FontSize = 40,
                    TextColor = mainColor,
                    HorizontalOptions = LayoutOptions.Start
                }
            }, 1, 0);
            hoursGrid.Children.Add(new ContentView
            {
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(-10, 0, 0, 0) },
                Content = CreateFlipNumbers("1D", 36)
            }, 2, 0);

            //voltage unit, shown for the battery
            var voltageUnit = new ContentView
            {
                HeightRequest = 50,
                WidthRequest = 35,
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(-12, 0, 0, 0) },
                Content = new Label
                {
                    Text = "V",
                    FontSize = 24,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = mainColor,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
            // "V" and the hours abbreviation share column 3. Their IsVisible bindings are
            // opposite, so a battery record shows "V" and any other record shows the hours text.
            voltageUnit.SetBinding(VisualElement.IsVisibleProperty, "MaintenanceType.IsBattery");
            hoursGrid.Children.Add(voltageUnit, 3, 0);

            //hours unit, hidden for the battery
            var hoursUnit = new ContentView
            {
                HeightRequest = 50,
                WidthRequest = 35,
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(-12, 0, 0, 0) },
                Content = new Label
                {
                    Text = (string)new TranslateExtension { Text = "EquipDashPage_HoursAbbreviation" }.ProvideValue(null),
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = mainColor,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
            hoursUnit.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaintenanceType.IsBattery", converter: inverseBooleanConverter));
            hoursGrid.Children.Add(hoursUnit, 3, 0);

            //Countdown
            var countdown = new Label
            {
                TextColor = mainColor,
                FontSize = 10
            };
            // Hidden for battery records, like the picture and the hours unit.
            countdown.SetBinding(Label.TextProperty, new Binding("MaintenanceType.CountdownText", converter: GetTemplateResource<IValueConverter>("MaintToDashCountdownConverter")));
            countdown.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaintenanceType.IsBattery", converter: inverseBooleanConverter));

            // The two star columns split the width left after the arrow's Auto column in a 3.5 : 5
            // ratio. For example, 340 units left gives 340 × 3.5 / 8.5 = 140 and 340 × 5 / 8.5 =
            // 200.
            var cellGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };
            // The picture and the radial progress both occupy cell (0,0) and overlap. Only the
            // picture's visibility depends on IsBattery; the radial progress gets IsBattery
            // through its own property.
            cellGrid.Children.Add(new ContentView
            {
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(5, 4, 0, 0), Android = new Thickness(0, 9, 0, 0) },
                Content = maintenanceImage
            }, 0, 0);
            cellGrid.Children.Add(new ContentView
            {
                Padding = new Thickness(0, 15, 0, 0),
                Content = radialProgress
            }, 0, 0);
            // Name, reading and countdown stack in the middle column. The countdown line drops out
            // for battery records.
            cellGrid.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    maintenanceName,
                    hoursGrid,
                    countdown
                }
            }, 1, 0);
            //ImageHighlight Right Arrow.
            cellGrid.Children.Add(new ContentView
            {
                Padding = new Thickness(0, 0, 5, 0),
                Content = new CachedImage
                {
                    DownsampleToViewSize = true,
                    Source = ImageSource.FromFile("menu_cell_arrow.png"),
                    HeightRequest = 15,
                    WidthRequest = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }
            }, 2, 0);
            //Divider
            cellGrid.Children.Add(new ContentView
            {
                Content = new BoxView
                {
                    Color = Color.Black,
                    HeightRequest = 1,
                    Opacity = .5
                }
            }, 0, 3, 1, 2);

            // Wrapped in a ViewCell because the ListView's DataTemplate must produce a Cell.
            return new ViewCell { View = cellGrid };
        }

        /// <summary>
        /// Both flip counters in a row share this setup and differ only in location string and
        /// width. They take the same bindings as the radial progress, including the two that read
        /// the page's BindingContext.
        /// </summary>
        ViewFlipNumbers CreateFlipNumbers(string numberLocation, double width)
        {
            var flipNumbers = new ViewFlipNumbers
            {
                HeightRequest = 50,
                WidthRequest = width
            };
            flipNumbers.SetValue(ViewFlipNumbers.NumberLocationProperty, numberLocation);
            flipNumbers.SetBinding(ViewFlipNumbers.HoursRecordedProperty, "HoursRecorded");
            flipNumbers.SetBinding(ViewFlipNumbers.IsBatteryProperty, "MaintenanceType.IsBattery");
            flipNumbers.SetBinding(ViewFlipNumbers.CurrentVoltageProperty, new Binding("BindingContext.CurrentVoltage", source: this));
            flipNumbers.SetBinding(ViewFlipNumbers.ActiveHourCountProperty, new Binding("BindingContext.ActiveHourCount", source: this));
            flipNumbers.SetBinding(ViewFlipNumbers.MaintenanceTypeProperty, "MaintenanceType");
            flipNumbers.SetBinding(ViewFlipNumbers.HoursIntervalProperty, "MaintenanceType.HoursInterval");
            return flipNumbers;
        }

        /// <summary>
        /// Looks in the page's own dictionary first and falls back to the application's. If the key
        /// is in neither, the application indexer throws. A value of the wrong type fails at the
        /// cast.
        /// </summary>
        T GetTemplateResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
        #endregion

        /// <summary>Makes the alert list's cells from the page's maintenance template.</summary>
        private class AlertItemTemplateLoader
        {
            internal object[] parents;
            /// <summary>
            /// LoadDataTemplate dereferences this, so it must be assigned before the list first
            /// asks for a cell. InitializeComponent does so before setting ItemTemplate.
            /// </summary>
            internal EquipmentDashboardPage page;

            /// <summary>
            /// Each call builds a new cell from the page's template method.
            /// </summary>
            internal object LoadDataTemplate() => page.LoadMaintenanceTemplate();
        }
		}
}
