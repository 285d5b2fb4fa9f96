/*
 * Shows one maintenance record's details, with a header that swaps in a list of maintenance items
 * for picking another record. The constructor builds the views, resolves the view model, wires the
 * header tap and passes it all records, the current record and the active hour count. Each
 * appearance subscribes the page to view-model callbacks that set the reset slider's maximum and
 * value and open the DIY page, and sends slider moves back to the view model; disappearing removes
 * those subscriptions. Tapping the header flips the view model's FilterShowing, and bindings then
 * show either the item panel or the details.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using VELTEVEX.Connect.Mobile.Models;
using System;
using System.Collections.ObjectModel;
using XLabs.Ioc;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Views.DIY;
using FFImageLoading.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    public partial class MaintenanceDetailsPage : BasePage
    {
        /// <summary>
        /// Assigned once in the constructor and shared by every handler, so all bindings and
        /// callbacks talk to the same instance.
        /// </summary>
        MaintenanceDetailsViewModel _viewModel;
        /// <summary>
        /// Kept only to be handed to the view model's Initialize; the page never reads either field
        /// again.
        /// </summary>
        ObservableCollection<MyMaintenanceRecords> _allMaintenanceRecords;
        MyMaintenanceRecords _currentMaintenanceRecord;

        public MaintenanceDetailsPage(ObservableCollection<MyMaintenanceRecords> allMaintenanceRecords, MyMaintenanceRecords currentMaintenanceRecord, double activeHourCount)
        {
            Title = Globalization.Translate("PageName_Maintenance");

            // Must run before anything touches MaintFilter, PickerGrid or ResetHoursSlider, which
            // stay null until InitializeComponent assigns them.
            InitializeComponent();

            // The view model comes from the XLabs resolver, so its lifetime and sharing follow
            // that container's registration.
            _viewModel = Resolver.Resolve<MaintenanceDetailsViewModel>();

            BindingContext = _viewModel;

            // Starts the filter panel fully transparent so it is hidden until the picker grid is
            // tapped.
            MaintFilter.FadeTo(0, 100, Easing.Linear);

            _allMaintenanceRecords = allMaintenanceRecords;
            _currentMaintenanceRecord = currentMaintenanceRecord;
            TapGestureRecognizer taps = new TapGestureRecognizer();
            taps.Tapped += MaintFilter_Clicked;
            PickerGrid.GestureRecognizers.Add(taps);

            // The hour count is passed straight through; the page keeps no copy of it.
            _viewModel.Initialize(_allMaintenanceRecords, _currentMaintenanceRecord, activeHourCount);
        }

        void MaintFilter_Clicked(object sender, EventArgs e)
        {
            // Filter_Clicked and Hide_Filter flip FilterShowing, so each tap takes the other branch.
            if (!_viewModel.FilterShowing)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Filter_Clicked flips FilterShowing before its first await, so the panel's
                    // bound IsVisible is already true when the next two animations start.
                    Filter_Clicked(sender, e);
                    MaintFilter.FadeTo(0.6, 100, Easing.Linear);
                    // Shifts the panel 250 units right of its layout position; the hide branch
                    // moves it back to the origin.
                    MaintFilter.TranslateTo(250, 0, 100, Easing.Linear);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Hide_Filter returns at its first await, so these animations start while
                    // FilterShowing is still true, and it only flips once the fade completes.
                    Hide_Filter(sender, e);
                    MaintFilter.FadeTo(0, 100, Easing.Linear);
                    MaintFilter.TranslateTo(0, 0, 100, Easing.Linear);
                });
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Removing each handler before adding it keeps a single subscription when the page
            // appears again without having disappeared in between.
            _viewModel.SliderMaxValueCallback -= ResetHoursSlider_ValueMaxBeingSet;
            _viewModel.SliderMaxValueCallback += ResetHoursSlider_ValueMaxBeingSet;
            _viewModel.SliderValueCallback -= ResetHoursSlider_ValueBeingSet;
            _viewModel.SliderValueCallback += ResetHoursSlider_ValueBeingSet;
            ResetHoursSlider.ValueChanged -= ResetHoursSlider_ValueChanged;
            ResetHoursSlider.ValueChanged += ResetHoursSlider_ValueChanged;
            _viewModel.HyperLinkTappedCallback -= DiyLink_Tapped;
            _viewModel.HyperLinkTappedCallback += DiyLink_Tapped;
            // Awaited after all subscriptions are in place, so any slider or link callback it
            // raises already has a handler.
            await _viewModel.InitOnAppearing();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes each of the four handlers added in OnAppearing, so the view model and slider
            // stop calling into this page while it is off screen.
            _viewModel.HyperLinkTappedCallback -= DiyLink_Tapped;
            _viewModel.SliderMaxValueCallback -= ResetHoursSlider_ValueMaxBeingSet;
            _viewModel.SliderValueCallback -= ResetHoursSlider_ValueBeingSet;
            ResetHoursSlider.ValueChanged -= ResetHoursSlider_ValueChanged;
            await _viewModel.OnDisappearing();
        }


        async void Filter_Clicked(object sender, EventArgs e)
        {
            // The header arrow binds this with the format "{0}.png", so it loads
            // arrow_black_up.png.
            _viewModel.ArrowDirection = "arrow_black_up";
            _viewModel.FilterShowing = !_viewModel.FilterShowing;
            await MaintFilter.FadeTo(1, 100, Easing.Linear);
        }

        async void Hide_Filter(object sender, EventArgs e)
        {
            _viewModel.ArrowDirection = "arrow_black_down";
            // Fade out before flipping FilterShowing so the panel stays visible while it fades.
            // Filter_Clicked flips first so the panel is shown before it fades in.
            await MaintFilter.FadeTo(0, 100, Easing.Linear);
            _viewModel.FilterShowing = !_viewModel.FilterShowing;
        }

        DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each cell created, so every cell gets its own controls.
            return new DataTemplate(() =>
            {
                // The star columns split the width left after the 1-unit divider and the 25-unit
                // right column in a 1:4 ratio. At a width of 325, 299 remains, giving about 59.8
                // for the icon and 239.2 for the label.
                var grid = new Grid
                {
                    BackgroundColor = Color.FromHex("EEEEEE"),
                    ColumnSpacing = 0,
                    ColumnDefinitions = 
                                {
                                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)},
                                    new ColumnDefinition { Width = new GridLength(1)},
                                    new ColumnDefinition { Width = new GridLength(4,GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(25) }
                                }
                };
                // A fixed 50 by 50 icon, centred inside the star column that gets a fifth of the
                // remaining width.
                var icon = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 50,
                    WidthRequest = 50,
                };
                // Binds to IconSource on each row's item.
                icon.SetBinding(CachedImage.SourceProperty, new Binding("IconSource"));
                ContentView icon_content = new ContentView
                {
                    Content = icon,
                };
                grid.Children.Add(icon_content, 0, 0);
                // A 30%-opaque black box that fills the 1-unit column, drawing a thin divider
                // between the icon and the text.
                grid.Children.Add(new BoxView { Color = Color.Black, Opacity = .3 }, 1, 0);
                // Resources["mainTextColor"] is the page-level entry added in InitializeComponent;
                // the indexer throws KeyNotFoundException if that entry is missing.
                var label = new Label
                {
                  HorizontalTextAlignment = TextAlignment.Start,
                  VerticalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)Resources["mainTextColor"],
                    FontAttributes = FontAttributes.Bold,
                };
                label.SetBinding(Label.TextProperty, new Binding("MaintenanceType"));
                // The 20-unit left padding keeps the type name off the divider; column 3 is left
                // empty as a right margin.
                grid.Children.Add(new ContentView
                {
                    Padding = new Thickness(20, 0, 0, 0),
                    Content = label,
                }, 2, 0);
                return new ViewCell { View = grid };
            });
        }

        void ResetHoursSlider_ValueMaxBeingSet(double maximum)
        {
            // Called by the view model through SliderMaxValueCallback, which is subscribed only
            // while the page is showing.
            ResetHoursSlider.Maximum = maximum;
        }

        void ResetHoursSlider_ValueBeingSet(double value)
        {
            ResetHoursSlider.Value = value;
        }

        async void ResetHoursSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Only the new value is sent to the view model; the event's old value is not used.
            await _viewModel.SliderValueChanged(e.NewValue);
        }

        /// <summary>The do-it-yourself link: opens the DIY page of the type for the machine.</summary>
        async void DiyLink_Tapped(MaintenanceType maintenanceType, Equipment equipment)
        {
            // Each tap pushes a new DiyPage built from the maintenance type and equipment the view
            // model passes in.
            await Navigation.PushAsync(new DiyPage(maintenanceType, equipment));
        }

        /// <summary>
        /// The constructor adds the header tap recognizer to this grid.
        /// </summary>
        Grid PickerGrid;
        /// <summary>
        /// Its IsVisible is bound to FilterShowing, so it shows only while the details are hidden.
        /// </summary>
        StackLayout MaintFilter;
        /// <summary>
        /// Its maximum and value are set only through the view-model callbacks, and its changes go
        /// back through ValueChanged.
        /// </summary>
        SliderReset ResetHoursSlider;

        /// <summary>
        /// Builds the page in code: the item picker header (PickerGrid) and its panel (MaintFilter),
        /// the type's description, the hours it was done at and is due at, the reset slider over its
        /// caption, and the do-it-yourself link.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];
            // The row templates read the text colour from the page's resources.
            Resources.Add("mainTextColor", Application.Current.Resources["mainTextColor"]);
            var textColor = (Color)Application.Current.Resources["mainTextColor"];

            PickerGrid = new Grid { Padding = new Thickness(10), ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } } };
            var name = new Label { FontAttributes = FontAttributes.Bold, FontSize = 18, TextColor = textColor };
            name.SetBinding(Label.TextProperty, "MaintenanceName");
            PickerGrid.Children.Add(name, 0, 0);
            var arrow = new CachedImage { HeightRequest = 10, WidthRequest = 10 };
            arrow.SetBinding(CachedImage.SourceProperty, "ArrowDirection", stringFormat: "{0}.png");
            PickerGrid.Children.Add(arrow, 1, 0);

            var items = new ListView { ItemTemplate = LoadDataTemplate(), RowHeight = 60 };
            items.SetBinding(ListView.ItemsSourceProperty, "MaintenanceItems");
            items.SetBinding(ListView.SelectedItemProperty, "SelectedMaintenanceItem");
            MaintFilter = new StackLayout { Children = { items } };
            MaintFilter.SetBinding(IsVisibleProperty, "FilterShowing");

            var description = new Label { Margin = new Thickness(10), TextColor = textColor, FontFamily = Globalization.Translate("Maint_HTML_Font") };
            description.SetBinding(Label.TextProperty, "Description");
            var recorded = new Label { Margin = new Thickness(10, 0), TextColor = textColor };
            recorded.SetBinding(Label.TextProperty, "HoursRecordedText");
            var due = new Label { Margin = new Thickness(10, 0), TextColor = textColor, FontAttributes = FontAttributes.Bold };
            due.SetBinding(Label.TextProperty, "HoursDueText");

            var sliderText = new Label { Text = Globalization.Translate("MaintDetails_SlideToReset"), FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            AbsoluteLayout.SetLayoutBounds(sliderText, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(sliderText, AbsoluteLayoutFlags.PositionProportional);
            ResetHoursSlider = new SliderReset { WidthRequest = 315 };
            AbsoluteLayout.SetLayoutBounds(ResetHoursSlider, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(ResetHoursSlider, AbsoluteLayoutFlags.PositionProportional);
            var reset = new AbsoluteLayout { Margin = new Thickness(0, 20), HorizontalOptions = LayoutOptions.FillAndExpand, Children = { sliderText, ResetHoursSlider } };

            var diy = new Label { Margin = new Thickness(10), Text = Globalization.Translate("MaintDetails_Diy"), TextColor = (Color)Application.Current.Resources["mainColor"], FontAttributes = FontAttributes.Bold };
            diy.SetBinding(IsVisibleProperty, "DiyVisible");
            var diyTap = new TapGestureRecognizer();
            diyTap.SetBinding(TapGestureRecognizer.CommandProperty, "DiyCommand");
            diy.GestureRecognizers.Add(diyTap);

            var details = new StackLayout { Children = { description, recorded, due, reset, diy } };
            details.SetBinding(IsVisibleProperty, "FilterShowing", converter: new Converters.InverseBooleanConverter());
            Content = new ScrollView { Content = new StackLayout { Spacing = 0, Children = { PickerGrid, MaintFilter, details } } };
        }
    }
}
