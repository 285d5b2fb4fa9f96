using FFImageLoading.Forms;
using VELTEVEX.Connect.Mobile.Commands;
using VELTEVEX.Connect.Mobile.Controls;
using VELTEVEX.Connect.Mobile.Extensions;
using VELTEVEX.PelvoTia.Business;
using VELTEVEX.PelvoTia.Core.Business.DTO.Assets;
using VELTEVEX.PelvoTia.Core.Commands.Dto.Common;
using VELTEVEX.PelvoTia.Core.Extensions;
using VELTEVEX.PelvoTia.Mobile.Controls.BaseControls;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    public partial class MaintenanceRecordsPage : BasePage
    {
        #region Methods

        /// <summary>
        /// Builds one row template; every child binds to the row item, so the item must expose
        /// IconSource, IsMaintType and MaintenanceType.
        /// </summary>
        protected override object LoadDataTemplate()
        {
            var view = new ViewCell();
            // Star columns split the width left after the fixed 1 and 25 units at 1:4; on a
            // 326-wide row that is 60 for the icon and 240 for the text.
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
            // Service-record parts show only when IsMaintType is true; the full-width label below
            // uses the inverse, so exactly one layout is visible per row.
            imageCon.SetBinding(IsVisibleProperty, "IsMaintType");
            grid.Children.Add(imageCon);

            // Column 1 (Maint only)

            var tanLine = new BoxView { Color = Color.Black, Opacity = 0.3 };
            // The 1-unit column makes this box a thin vertical divider between icon and text.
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
            // InverseBooleanConverter keeps this label hidden for service records, otherwise its
            // text would overlap the type name in column 2.
            toolTipCon.SetBinding(IsVisibleProperty, "IsMaintType", converter: new InverseBooleanConverter());
            // Spanning all four columns centres the type name across the full row, including the
            // 25-unit right margin column.
            Grid.SetColumnSpan(toolTipCon, 4);
            grid.Children.Add(toolTipCon);

            // The grid is the only content of the cell, so its grey background fills the row.
            view.View = grid;
            return view;
        }

        #endregion
    }
}
