using FFImageLoading.Forms;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class EquipmentDashboardPage : BasePage
    {
        #region Dashboard

        /// <summary>
        /// Builds the ViewCell used as the template for each maintenance row; a row's
        /// BindingContext is expected to expose InnerImagePath, HoursRecorded and MaintenanceType.
        /// </summary>
        internal object LoadMaintenanceTemplate()
        {
            // Both lookups run once per call, and the resulting instances are shared by every
            // binding made below.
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
            maintenanceImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaintenanceType.IsBattery", converter: inverseBooleanConverter));

            //This is the battery/gauge Graphic
            var radialProgress = new ViewRadialProgress
            {
                HeightRequest = 105,
                WidthRequest = 105,
                HorizontalOptions = LayoutOptions.Center
            };
            // Set once with SetValue rather than bound, so every row's gauge uses the same size.
            radialProgress.SetValue(ViewRadialProgress.SizeProperty, "SMALL");
            radialProgress.SetBinding(ViewRadialProgress.IsBatteryProperty, "MaintenanceType.IsBattery");
            radialProgress.SetBinding(ViewRadialProgress.HoursRecordedProperty, "HoursRecorded");
            // The page's own BindingContext is read here, not the row's: ActiveHourCount and
            // CurrentVoltage belong to the machine, so every row shares one value while the other
            // bindings follow each row's item.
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
            // Both text and font size come from the same name key, so a changed key changes the
            // size too.
            maintenanceName.SetBinding(Label.TextProperty, new Binding("MaintenanceType.MaintenanceNameKey", converter: GetTemplateResource<IValueConverter>("LocalizeUppercaseCombinedConverter")));
            maintenanceName.SetBinding(Label.FontSizeProperty, new Binding("MaintenanceType.MaintenanceNameKey", converter: GetTemplateResource<IValueConverter>("DashboardTitleFontSizeConverter")));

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
            // Hour digits sit in a 108-wide column but ask for 110 width, so they may spill about
            // 2 into the 10-wide decimal column. The "3D" and "1D" location strings pick which
            // digits each ViewFlipNumbers draws.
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
            voltageUnit.SetBinding(VisualElement.IsVisibleProperty, "MaintenanceType.IsBattery");
            // The volt and hours units share column 3; their IsVisible bindings are opposite, so
            // only one shows on a row.
            hoursGrid.Children.Add(voltageUnit, 3, 0);

            //hours unit, hidden for the battery
            var hoursUnit = new ContentView
            {
                HeightRequest = 50,
                WidthRequest = 35,
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(-12, 0, 0, 0) },
                Content = new Label
                {
                    Text = (string)((IMarkupExtension)new TranslateExtension { Text = "EquipDashPage_HoursAbbreviation" }).ProvideValue(null),
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = mainColor,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
            // Same inverse converter as the picture, keeping hours and picture visible together on
            // non-battery rows.
            hoursUnit.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaintenanceType.IsBattery", converter: inverseBooleanConverter));
            hoursGrid.Children.Add(hoursUnit, 3, 0);

            //Countdown
            var countdown = new Label
            {
                TextColor = mainColor,
                FontSize = 10
            };
            countdown.SetBinding(Label.TextProperty, new Binding("MaintenanceType.CountdownText", converter: GetTemplateResource<IValueConverter>("MaintToDashCountdownConverter")));
            // The countdown is hidden on battery rows.
            countdown.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaintenanceType.IsBattery", converter: inverseBooleanConverter));

            // Column 2 sizes to the arrow; the two star columns split what is left 3.5 to 5. Row 1
            // is auto height for the divider.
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
            // Android gets 9 of top padding and iOS a small inset; other platforms use the default
            // of zero.
            cellGrid.Children.Add(new ContentView
            {
                Padding = new OnPlatform<Thickness> { iOS = new Thickness(5, 4, 0, 0), Android = new Thickness(0, 9, 0, 0) },
                Content = maintenanceImage
            }, 0, 0);
            // The gauge shares cell 0,0 with the picture. Their IsBattery bindings are opposite
            // for the picture, so a battery row shows the gauge in place of the picture; both are
            // added to the same cell, so the gauge draws above it.
            cellGrid.Children.Add(new ContentView
            {
                Padding = new Thickness(0, 15, 0, 0),
                Content = radialProgress
            }, 0, 0);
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

            return new ViewCell { View = cellGrid };
        }

        /// <summary>
        /// Both digit groups bind to the same sources as the gauge, so digits and gauge stay in
        /// step; only the location string and width differ.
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

        T GetTemplateResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            // Falls back to the application dictionary when the page has no Resources or lacks the
            // key. The indexer throws if the key is missing there too, and a value of the wrong
            // type makes the cast throw.
            return (T)Application.Current.Resources[key];
        }
        #endregion
    }
}
