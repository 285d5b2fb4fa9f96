/*
 * Shows a list of maintenance records and a slide-in panel for filtering them by maintenance type,
 * with the layout built in code and bound to a view model resolved from the XLabs container.
 * Tapping the header grid, or picking an entry in the filter list, calls MaintFilter_Clicked. That
 * handler reads the view model's FilterShowing flag to choose between opening and closing the
 * panel. ArrowTapped and TextTapped flip that flag and the arrow image name, and the panel's
 * visibility is bound to the flag. The records list and the filter panel are swapped by hiding and
 * showing maintLog around the animations.
 */
using System;
using FFImageLoading.Forms;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Controls;
using System.Diagnostics;
using XLabs.Forms.Controls;
using System.Threading.Tasks;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    /// <summary>
    /// Page for the maintenance records
    /// </summary>
    public partial class MaintenanceRecordsPage : BasePage
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly MaintenanceRecordsViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceRecordsPage"/> class.
        /// </summary>
        [Xamarin.Forms.Internals.Preserve(Conditional = true)]
        public MaintenanceRecordsPage()
            : base()
        {
            // Must run before the gesture setup below, because it creates PickerGrid, MaintFilter
            // and maintLog.
            this.InitializeComponent();
            _viewModel = Resolver.Resolve<MaintenanceRecordsViewModel>();
            // The bindings created in InitializeComponent resolve against this view model.
            BindingContext = _viewModel;

            OverrideBackButton = true;

            var maintFilter = new TapGestureRecognizer();
            maintFilter.Tapped += MaintFilter_Clicked;
            PickerGrid.GestureRecognizers.Add(maintFilter);
        }

        /// <summary>
        /// Handles the Appearing event of the page.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first, and the page is tracked only after
            // Initialize completes.
            await _viewModel.Initialize();
            AnalyticsTracker.TrackAppPage("Maintenance Records Page");
        }

        private void MaintFilter_Clicked(object sender, EventArgs e)
        {
            // The flag is read before either branch changes it, so a single tap always picks one
            // direction.
            if (!_viewModel.FilterShowing)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // maintLog is hidden before the panel slides in, but shown again only after the
                    // slide-out finishes, so the two never appear together.
                    maintLog.IsVisible = false;
                    // Not awaited, so its 100 ms fade runs alongside the 750 ms slide and fade
                    // below. It also flips FilterShowing to true, which makes the panel visible
                    // through its binding.
                    ArrowTapped(sender, e);

                    await Task.WhenAll(
                        MaintFilter.TranslateTo(0, 0, 750, Easing.CubicInOut),
                        MaintFilter.FadeTo(1, 750, Easing.CubicIn));
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Slides the panel down by the page's height while fading it out over the same 750
                    // ms.
                    TextTapped(sender, e);
                    // TextTapped was not awaited, so these run while its short fade is still in
                    // progress. maintLog only comes back once the 750 ms animations have finished.
                    await Task.WhenAll(
                        MaintFilter.TranslateTo(0, Height, 750, Easing.CubicInOut),
                        MaintFilter.FadeTo(0, 750, Easing.CubicIn));
                    maintLog.IsVisible = true;
                });
            }
        }

        /// <summary>
        /// Opens the panel. The image name becomes "arrow_black_up.png" through the header's
        /// "{0}.png" format.
        /// </summary>
        public async void ArrowTapped(object sender, EventArgs args)
        {
            _viewModel.ArrowDirection = "arrow_black_up";
            // Toggles rather than sets, so a second call without TextTapped in between hides the
            // panel again.
            _viewModel.FilterShowing = !_viewModel.FilterShowing;
            await MaintFilter.FadeTo(1, 100, easing: Easing.Linear);
        }

        public async void TextTapped(object sender, EventArgs args)
        {
            // Closes the panel by reversing ArrowTapped.
            _viewModel.ArrowDirection = "arrow_black_down";
            await MaintFilter.FadeTo(0, 100, easing: Easing.Linear);
            // The flag is flipped only after the fade, so the panel is not hidden by its binding
            // until it has become transparent.
            _viewModel.FilterShowing = !_viewModel.FilterShowing;
        }

        /// <summary>
        /// Builds one filter row, which takes one of two layouts depending on IsMaintType. When it
        /// is true, an icon, a divider and a left-aligned name are shown. When it is false, only a
        /// centred label spanning all four columns is shown. For example, on a 310-unit row the
        /// fixed columns take 26 units, and the star columns share 284 in a 1:4 ratio, which gives
        /// about 57 and 227 units.
        /// </summary>
        object LoadFilterTemplate()
        {
            var view = new ViewCell();
            var grid = new Grid
            {
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#EEEEEE"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Absolute) }
                }
            };

            // Column 0 (Maint only)

            var image = new CachedImage { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 50, WidthRequest = 50 };
            image.SetBinding(CachedImage.SourceProperty, "IconSource");
            var imageCon = new ContentView { Content = image };
            Grid.SetColumn(imageCon, 0);
            // Each maintenance-only part binds its own visibility. Other cells therefore keep
            // their column positions when they are hidden.
            imageCon.SetBinding(IsVisibleProperty, "IsMaintType");
            grid.Children.Add(imageCon);

            // Column 1 (Maint only)

            var tanLine = new BoxView { Color = Color.Black, Opacity = 0.3 };
            Grid.SetColumn(tanLine, 1);
            tanLine.SetBinding(IsVisibleProperty, "IsMaintType");
            grid.Children.Add(tanLine);

            // Column 2 (Maint only)

            var leftLabel =
                new Label
                {
                    TextColor = (Color)Application.Current.Resources["mainTextColor"],
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
            leftLabel.SetBinding(Label.TextProperty, "MaintenanceType");
            var leftLabelCon = new ContentView
            {
                Padding = new Thickness(20, 0, 0, 0),
                Content = leftLabel
            };
            Grid.SetColumn(leftLabelCon, 2);
            leftLabelCon.SetBinding(IsVisibleProperty, "IsMaintType");
            grid.Children.Add(leftLabelCon);

            // Columns 0-3 (CondMon only)

            var toolTipCon = new ContentView();
            var toolTipLabel =
                new Label
                {
                    TextColor = (Color)Application.Current.Resources["mainTextColor"],
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
            toolTipLabel.SetBinding(Label.TextProperty, "MaintenanceType");
            toolTipCon.Content = toolTipLabel;
            // The converter makes this label the exact complement of the three parts above, so
            // only one layout shows at a time.
            toolTipCon.SetBinding(IsVisibleProperty, "IsMaintType", converter: new InverseBooleanConverter());
            // Spans columns 0 to 3, so the text is centred across the whole row.
            Grid.SetColumnSpan(toolTipCon, 4);
            grid.Children.Add(toolTipCon);

            view.View = grid;
            return view;
        }

        /// <summary>
        /// Builds a record row with three star columns in a 1.5:1.1:0.9 ratio. These are the same
        /// weights as the caption grid, so the values line up under their headings. With 350 units
        /// left over, the columns get 150, 110 and 90.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid grid = new Grid { HeightRequest = 45, VerticalOptions = LayoutOptions.Start };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                // The Auto width sizes this column to the 10-unit dropdown image plus its padding.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                ContentView nameView = new ContentView { Padding = new Thickness(10, 0, 0, 0) };
                Label nameLabel = new Label { FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center
                , HorizontalOptions = LayoutOptions.Start };
                // This is a nested path, so the text comes from MaintenanceName on the record's
                // MaintenanceType object.
                nameLabel.SetBinding(Label.TextProperty, "MaintenanceType.MaintenanceName");
                nameView.Content = nameLabel;

                grid.Children.Add(nameView, 0, 0);

                StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };

                Label hoursLabel = new Label { FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center };
                hoursLabel.SetBinding(Label.TextProperty, "HoursRecorded");
                stackLayout.Children.Add(hoursLabel);
                // The unit label is a fixed translated string placed after the bound hours value
                // in a horizontal stack.
                stackLayout.Children.Add(new Label { Text = "MaintRecPage_Hours".Translate(), FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center });

                grid.Children.Add(stackLayout, 1, 0);

                ContentView dateView = new ContentView() { Padding = new Thickness(0, 0, 0, 0) };
                Label dateLabel = new Label { FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
                // Shows the date as month/day/four-digit year, whatever the device's culture is.
                dateLabel.SetBinding(Label.TextProperty, "DateEntered", stringFormat: "{0:MM/dd/yyyy}");
                dateView.Content = dateLabel;
                grid.Children.Add(dateView, 2, 0);

                ContentView dropdownView = new ContentView { Padding = new Thickness(0, 0, 10, 0) };
                // Downsampling decodes the image at its 10-unit view size.
                CachedImage dropdownImage = new CachedImage { DownsampleToViewSize = true, HeightRequest = 10, WidthRequest = 10, HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center };
                dropdownImage.SetBinding(CachedImage.SourceProperty, "DropdownImage");
                dropdownView.Content = dropdownImage;
                grid.Children.Add(dropdownView, 3, 0);

                // The grid is wrapped in a stack so its 45-unit HeightRequest and Start alignment
                // apply inside the cell.
                StackLayout cellLayout = new StackLayout();
                cellLayout.Children.Add(grid);

                return new ViewCell { View = cellLayout };
            });
        }

        /// <summary>
        /// These fields are assigned in InitializeComponent, and the animation handlers then refer
        /// to them directly.
        /// </summary>
        Grid PickerGrid;
        StackLayout MaintFilter;
        StackLayout maintLog;

        /// <summary>
        /// Builds the page in code: the filter header (PickerGrid), the log (maintLog: column
        /// captions and the records list) and the filter panel (MaintFilter) that replaces it.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Globalization.Translate("MaintRecPage_CCMaintRecordsText");
            BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];
            // The row templates read the text colour from the page's resources.
            Resources.Add("mainTextColor", Application.Current.Resources["mainTextColor"]);

            PickerGrid = new Grid { Padding = new Thickness(10), ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } } };
            var filterLabel = new Label { FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["mainTextColor"] };
            filterLabel.SetBinding(Label.TextProperty, "FilterText");
            PickerGrid.Children.Add(filterLabel, 0, 0);
            var arrow = new CachedImage { HeightRequest = 10, WidthRequest = 10 };
            arrow.SetBinding(CachedImage.SourceProperty, "ArrowDirection", stringFormat: "{0}.png");
            PickerGrid.Children.Add(arrow, 1, 0);

            var captions = new Grid { Padding = new Thickness(10, 0), ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) } } };
            captions.Children.Add(new Label { Text = Globalization.Translate("MaintRecPage_RecordText"), FontSize = 12 }, 0, 0);
            captions.Children.Add(new Label { Text = Globalization.Translate("MaintRecPage_RunningTimeText"), FontSize = 12 }, 1, 0);
            captions.Children.Add(new Label { Text = Globalization.Translate("MaintRecPage_DateText"), FontSize = 12 }, 2, 0);
            var records = new ListView { ItemTemplate = LoadDataTemplate(), RowHeight = 45, BackgroundColor = Color.Transparent };
            records.SetBinding(ListView.ItemsSourceProperty, "MaintenanceRecords");
            records.SetBinding(ListView.SelectedItemProperty, "SelectedRecord");
            maintLog = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, Children = { captions, records } };

            var filters = new ListView { ItemTemplate = new DataTemplate(LoadFilterTemplate), RowHeight = 60 };
            filters.SetBinding(ListView.ItemsSourceProperty, "FilterItems");
            filters.SetBinding(ListView.SelectedItemProperty, "SelectedFilter");
            // Picking a type closes the panel as a tap on the header does.
            filters.ItemSelected += (s, e) => { if (e.SelectedItem != null) MaintFilter_Clicked(s, e); };
            MaintFilter = new StackLayout { Opacity = 0, VerticalOptions = LayoutOptions.FillAndExpand, Children = { filters } };
            MaintFilter.SetBinding(IsVisibleProperty, "FilterShowing");

            Content = new StackLayout { Spacing = 0, Children = { PickerGrid, maintLog, MaintFilter } };
        }
    }
}
