using FFImageLoading.Forms;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class EquipmentDashboardPage : BasePage
    {
        /// <summary>
        /// Builds the page tree by hand; named controls are registered in the name scope so lookups
        /// by name resolve.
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
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Dashboard_HoursRunText" }).ProvideValue(null),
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
            itemTemplateLoader.parentValues = new object[] { itemTemplate, alertList, alertSection, rootLayout, this };
            itemTemplateLoader.root = this;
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
    }
}
