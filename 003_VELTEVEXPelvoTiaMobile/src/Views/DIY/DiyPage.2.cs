namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
    using System.Collections.Generic;
    using FFImageLoading.Forms;
    using VELTEVEX.PelvoTia.Mobile.Controls;
    using VELTEVEX.PelvoTia.Mobile.Service;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class DiyPage : BasePage
    {
        #region Methods

        private sealed partial class bz
        {
            #region Methods

            /// <summary>
            /// Builds one shopping-list cell per item; the item supplies ImageURL, Id, Description
            /// and Price.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell cell = new ViewCell();
                Grid grid = new Grid();
                grid.Padding = new Thickness(20, 20, 10, 0);
                grid.BackgroundColor = (Color)FindResource("secondaryColor");

                // Rows split 1:2:2 of the free height, plus a fixed one-unit row for the bottom
                // line; for example 150 units of free height give 30, 60 and 60.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The middle one-unit column holds the separator between the price and the button;
                // the four star columns share the remaining width equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                CachedImage image = new CachedImage();
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                // The picture spans the number row and the description row, so those two labels
                // sit in columns 1 to 4 beside it.
                Grid.SetRowSpan(image, 2);
                image.SetBinding(CachedImage.SourceProperty, "ImageURL");
                image.SetValue(CachedImage.DownsampleToViewSizeProperty, true);
                grid.Children.Add(image);

                Label idLabel = new Label();
                Grid.SetRow(idLabel, 0);
                Grid.SetColumn(idLabel, 1);
                Grid.SetColumnSpan(idLabel, 4);
                idLabel.VerticalOptions = LayoutOptions.Center;
                idLabel.FontAttributes = FontAttributes.Bold;
                idLabel.SetBinding(Label.TextProperty, "Id");
                idLabel.FontSize = 12;
                grid.Children.Add(idLabel);

                Label descriptionLabel = new Label();
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                Grid.SetColumnSpan(descriptionLabel, 4);
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                descriptionLabel.FontSize = 12;
                grid.Children.Add(descriptionLabel);

                Label priceCaptionLabel = new Label();
                Grid.SetRow(priceCaptionLabel, 2);
                Grid.SetColumn(priceCaptionLabel, 0);
                priceCaptionLabel.VerticalOptions = LayoutOptions.Center;
                priceCaptionLabel.Text = (string)Translate("Diy_PartsListPrice");
                grid.Children.Add(priceCaptionLabel);

                Label priceLabel = new Label();
                Grid.SetRow(priceLabel, 2);
                Grid.SetColumn(priceLabel, 1);
                priceLabel.VerticalOptions = LayoutOptions.Center;
                priceLabel.FontAttributes = FontAttributes.Bold;
                priceLabel.SetBinding(Label.TextProperty, "Price");
                grid.Children.Add(priceLabel);

                BoxView separator = new BoxView();
                Grid.SetRow(separator, 2);
                Grid.SetColumn(separator, 2);
                separator.Color = Color.Black;
                separator.HeightRequest = 1d;
                separator.Opacity = 0.5;
                grid.Children.Add(separator);

                AddToCartButton btnAddToCart = new AddToCartButton();
                Grid.SetRow(btnAddToCart, 2);
                Grid.SetColumn(btnAddToCart, 3);
                Grid.SetColumnSpan(btnAddToCart, 2);
                btnAddToCart.SetValue(CustomButtonView.TypeProperty, ButtonType.ImageText);
                btnAddToCart.HeightRequest = 50d;
                btnAddToCart.Source = ImageSource.FromFile("plus.png");
                btnAddToCart.Text = (string)Translate("Diy_PartsListAddToCart_Button");
                // The command is bound on the page found by name, because the cell's own binding
                // context is the part, not the page view model; binding on the cell alone would
                // look for the command on the part.
                btnAddToCart.SetBinding(CustomButtonView.CommandProperty, new Binding("BindingContext.PartsListAddToCartTap", source: FindReference("CurrentPage")));
                // The button passes itself as the parameter, so the command reads the part from
                // its SelectedPart property instead of receiving the part directly.
                btnAddToCart.CommandParameter = btnAddToCart;
                // Binding to "." hands the whole row item, not one of its properties, to
                // SelectedPart.
                btnAddToCart.SetBinding(AddToCartButton.SelectedPartProperty, ".");
                grid.Children.Add(btnAddToCart);

                BoxView bottomLine = new BoxView();
                Grid.SetRow(bottomLine, 3);
                Grid.SetColumn(bottomLine, 0);
                // The bottom line spans all five columns to close off the row.
                Grid.SetColumnSpan(bottomLine, 5);
                bottomLine.Color = Color.Black;
                bottomLine.HeightRequest = 1d;
                bottomLine.Opacity = 0.5;
                grid.Children.Add(bottomLine);

                cell.View = grid;
                return cell;
            }

            private static object Translate(string key)
            {
                TranslateExtension extension = new TranslateExtension();
                extension.Text = key;
                // ProvideValue is called with no service provider, so the lookup depends on the
                // key alone.
                return ((Xamarin.Forms.Xaml.IMarkupExtension)extension).ProvideValue(null);
            }

            private object FindResource(string key)
            {
                object value;
                // Resources are searched in parentValues order, and the first dictionary holding
                // the key wins; an element contributes its Resources, and a bare
                // ResourceDictionary is searched as is.
                foreach (object parent in parentValues)
                {
                    VisualElement element = parent as VisualElement;
                    ResourceDictionary resources = element != null ? element.Resources : parent as ResourceDictionary;
                    if (resources != null && resources.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }

                // Application resources are used only when no parent holds the key.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                // A missing key throws instead of returning null, so the color cast in the
                // template never sees a null value.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }

            private object FindReference(string name)
            {
                // Parents that are not bindable objects have no name scope and are skipped; the
                // first scope that knows the name supplies the reference.
                foreach (object parent in parentValues)
                {
                    BindableObject bindable = parent as BindableObject;
                    if (bindable == null)
                    {
                        continue;
                    }

                    INameScope scope = NameScope.GetNameScope(bindable);
                    object value = scope != null ? scope.FindByName(name) : null;
                    if (value != null)
                    {
                        return value;
                    }
                }

                throw new KeyNotFoundException("Can not find the object referenced by " + name);
            }

            #endregion
        }

        #endregion
    }
}
