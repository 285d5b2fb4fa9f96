using FFImageLoading.Forms;
using VELTEVEX.PelvoTia.Mobile.Extensions;
using VELTEVEX.PelvoTia.Mobile.Lib;
using VELTEVEX.PelvoTia.Mobile.Service;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    public partial class MaintenanceRecordsPage : BasePage
    {
        /// <summary>
        /// Builds the row template for the maintenance log; each row is one grid row of four
        /// columns: maintenance name, hours, date and expand arrow.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid grid = new Grid { HeightRequest = 45, VerticalOptions = LayoutOptions.Start };
                // Star widths share what the arrow column leaves in the ratio 1.5 : 1.1 : 0.9, so
                // on 350 units the name gets 150, hours 110 and date 90.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                // Auto sizes this column to the arrow and its padding, so it is measured before
                // the star columns split the rest.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                ContentView contentView = new ContentView { Padding = new Thickness(10, 0, 0, 0) };
                Label nameLabel = new Label { FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center
                , HorizontalOptions = LayoutOptions.Start };
                // The path goes through MaintenanceType; if that is null the label stays empty.
                nameLabel.SetBinding(Label.TextProperty, "MaintenanceType.MaintenanceName");
                contentView.Content = nameLabel;

                grid.Children.Add(contentView, 0, 0);

                StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };

                Label hoursLabel = new Label { FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center };
                hoursLabel.SetBinding(Label.TextProperty, "HoursRecorded");
                stackLayout.Children.Add(hoursLabel);
                // The unit label sits after the bound number in a horizontal stack, so "120" and
                // the translated unit read as one centred value.
                stackLayout.Children.Add(new Label { Text = "MaintRecPage_Hours".Translate(), FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center });

                grid.Children.Add(stackLayout, 1, 0);

                ContentView contentView1 = new ContentView() { Padding = new Thickness(0, 0, 0, 0) };
                Label dateLabel = new Label { FontSize = 12, TextColor = (Color)Resources["mainTextColor"], VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
                // The fixed month/day/year pattern ignores the device culture.
                dateLabel.SetBinding(Label.TextProperty, "DateEntered", stringFormat: "{0:MM/dd/yyyy}");
                contentView1.Content = dateLabel;
                grid.Children.Add(contentView1, 2, 0);

                ContentView contentView2 = new ContentView { Padding = new Thickness(0, 0, 10, 0) };
                CachedImage dropdownImage = new CachedImage { DownsampleToViewSize = true, HeightRequest = 10, WidthRequest = 10, HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center };
                // Binds to the property named "DropbownImage" exactly as spelled, so the bound
                // item must expose that name.
                dropdownImage.SetBinding(CachedImage.SourceProperty, "DropbownImage");
                contentView2.Content = dropdownImage;
                grid.Children.Add(contentView2, 3, 0);

                StackLayout cellLayout = new StackLayout();
                cellLayout.Children.Add(grid);

                return new ViewCell { View = cellLayout };
            });
        }
    }
}
