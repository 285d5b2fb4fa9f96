using System.Linq;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VELTEVEX.PelvoTia.Mobile.ViewModels.DIY;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
	public partial class DiyPage : BasePage
	{
		/// <summary>
		/// Builds the page in code: a three-column tab bar with 1-unit separators, then step,
		/// video, parts and cart panels shown by bindings.
		/// </summary>
		private void InitializeComponent()
		{
			BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];

			ContainerLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};

			ContainerLayout.Children.Add(new BoxView { Color = Color.Black, HeightRequest = 1, Opacity = 0.5 });

			var tabGrid = new Grid { ColumnSpacing = 0 };
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });

			StepByStepLayout = new RelativeLayout();
			Grid.SetColumn(StepByStepLayout, 0);
			StepByStepLayout.SetBinding(VisualElement.BackgroundColorProperty, "StepByStepButtonBackgroundColor");
			var stepByStepTap = new TapGestureRecognizer();
			stepByStepTap.SetBinding(TapGestureRecognizer.CommandProperty, "StepByStepButtonClick");
			StepByStepLayout.GestureRecognizers.Add(stepByStepTap);
			tabGrid.Children.Add(StepByStepLayout);

			var firstSeparator = new BoxView { Color = Color.Black, HeightRequest = 1, Opacity = 0.5 };
			Grid.SetColumn(firstSeparator, 1);
			tabGrid.Children.Add(firstSeparator);

			VideoLayout = new RelativeLayout();
			Grid.SetColumn(VideoLayout, 2);
			VideoLayout.SetBinding(VisualElement.BackgroundColorProperty, "VideoButtonBackgroundColor");
			var videoTap = new TapGestureRecognizer();
			videoTap.SetBinding(TapGestureRecognizer.CommandProperty, "VideoButtonClick");
			VideoLayout.GestureRecognizers.Add(videoTap);
			tabGrid.Children.Add(VideoLayout);

			var secondSeparator = new BoxView { Color = Color.Black, HeightRequest = 1, Opacity = 0.5 };
			Grid.SetColumn(secondSeparator, 3);
			tabGrid.Children.Add(secondSeparator);

			PartsListLayout = new RelativeLayout();
			Grid.SetColumn(PartsListLayout, 4);
			PartsListLayout.SetBinding(VisualElement.BackgroundColorProperty, "PartsListButtonBackgroundColor");
			var partsListTap = new TapGestureRecognizer();
			partsListTap.SetBinding(TapGestureRecognizer.CommandProperty, "PartsListButtonClick");
			PartsListLayout.GestureRecognizers.Add(partsListTap);
			tabGrid.Children.Add(PartsListLayout);

			ContainerLayout.Children.Add(tabGrid);

			var stepByStepPanel = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			stepByStepPanel.SetBinding(VisualElement.IsVisibleProperty, "StepByStepVisibility");

			var instructionsCarousel = new CarouselView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			instructionsCarousel.SetBinding(ItemsView.ItemsSourceProperty, "StepByStepInstructions");
			var stepByStepLoader = new StepByStepTemplateLoader { root = this };
			var stepByStepTemplate = new DataTemplate(stepByStepLoader.LoadDataTemplate);
			stepByStepLoader.parentValues = new object[] { stepByStepTemplate, instructionsCarousel, stepByStepPanel, ContainerLayout, this };
			instructionsCarousel.ItemTemplate = stepByStepTemplate;
			stepByStepPanel.Children.Add(instructionsCarousel);
			ContainerLayout.Children.Add(stepByStepPanel);

			VideoTab = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			VideoTab.SetBinding(VisualElement.IsVisibleProperty, "VideoVisibility");

			SingleVideoTitle = new Label
			{
				TextColor = (Color)Application.Current.Resources["mainTextColor"],
				FontSize = 18,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(40, 50, 40, 50)
			};
			SingleVideoTitle.SetBinding(Label.TextProperty, "SingleVideoTitle");
			SingleVideoTitle.SetBinding(VisualElement.IsVisibleProperty, "SingleVideoVisibility");
			VideoTab.Children.Add(SingleVideoTitle);

			SingleVideoWebView = new DiyVideoWebView
			{
				WidthRequest = 310,
				HeightRequest = 174,
				HorizontalOptions = LayoutOptions.Center
			};
			SingleVideoWebView.SetBinding(DiyVideoWebView.VideoHtmlProperty, "SingleVideoHTMLTemplate");
			SingleVideoWebView.SetBinding(DiyVideoWebView.YouTubeVideoUrlProperty, "SingleVideoURL");
			SingleVideoWebView.SetBinding(VisualElement.IsVisibleProperty, "SingleVideoVisibility");
			SingleVideoWebView.SetValue(DiyVideoWebView.DisplayInListProperty, false);
			VideoTab.Children.Add(SingleVideoWebView);

			VideoList = new ListView
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				SeparatorVisibility = SeparatorVisibility.None,
				RowHeight = 100,
				BackgroundColor = (Color)Application.Current.Resources["secondaryColor"]
			};
			VideoList.SetBinding(ListView.ItemsSourceProperty, "DiyVideos");
			VideoList.SetBinding(VisualElement.IsVisibleProperty, "MultiVideoVisibility");
			var videoLoader = new VideoTemplateLoader { root = this };
			var videoTemplate = new DataTemplate(videoLoader.LoadDataTemplate);
			videoLoader.parentValues = new object[] { videoTemplate, VideoList, VideoTab, ContainerLayout, this };
			VideoList.ItemTemplate = videoTemplate;
			VideoTab.Children.Add(VideoList);
			ContainerLayout.Children.Add(VideoTab);

			PartsTab = new ScrollView { Orientation = ScrollOrientation.Vertical };
			PartsTab.SetBinding(VisualElement.IsVisibleProperty, "PartsVisibility");

			var partsContent = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				Padding = new Thickness(0, 10, 0, 0),
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			PartsListDescription = new Label
			{
				Text = Translate("Diy_PartsListIntro_Text"),
				FontSize = 14,
				Margin = new Thickness(10, 0, 10, 10),
				TextColor = (Color)Application.Current.Resources["mainTextColor"],
				LineBreakMode = LineBreakMode.WordWrap
			};
			partsContent.Children.Add(PartsListDescription);

			PartsListView = new ListView
			{
				SeparatorVisibility = SeparatorVisibility.None,
				BackgroundColor = (Color)Application.Current.Resources["secondaryColor"],
				RowHeight = 150
			};
			PartsListView.SetBinding(ListView.ItemsSourceProperty, "PartsList");
			var partLoader = new PartTemplateLoader { root = this };
			var partTemplate = new DataTemplate(partLoader.LoadDataTemplate);
			partLoader.parentValues = new object[] { partTemplate, PartsListView, partsContent, PartsTab, ContainerLayout, this };
			PartsListView.ItemTemplate = partTemplate;
			partsContent.Children.Add(PartsListView);

			var disclaimerLabel = new Label
			{
				FontSize = 13,
				Text = Translate("Diy_PartsListDisclaimer_Text"),
				Margin = new Thickness(10, 0, 0, 20)
			};
			partsContent.Children.Add(disclaimerLabel);

			var viewCartButton = new CustomButtonView
			{
				HeightRequest = 50,
				Source = (ImageSource)Application.Current.Resources["partsIcon"],
				Text = Translate("Diy_PartsListViewCart_Button")
			};
			viewCartButton.SetValue(CustomButtonView.TypeProperty, ButtonType.All);
			viewCartButton.SetBinding(CustomButtonView.CommandProperty, "PartsListViewCartTap");
			partsContent.Children.Add(viewCartButton);

			PartsTab.Content = partsContent;
			ContainerLayout.Children.Add(PartsTab);

			PartsShoppingCartLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Spacing = 0,
				Padding = new Thickness(0, 0, 0, 0)
			};
			PartsShoppingCartLayout.SetBinding(VisualElement.IsVisibleProperty, "PartsShoppingCartVisibility");

			var shoppingCartScroll = new ScrollView { Orientation = ScrollOrientation.Vertical };

			wbPartsShoppingCart = new PartsShoppingCartWebView { WidthRequest = 400 };
			wbPartsShoppingCart.SetBinding(VisualElement.HeightRequestProperty, "ShoppingCartWebPageHeightRequest");
			wbPartsShoppingCart.SetBinding(PartsShoppingCartWebView.CartUrlProperty, "ShoppingCartUrl");
			wbPartsShoppingCart.SetBinding(PartsShoppingCartWebView.JavascriptToRunOnLoadProperty, "ShoppingCartJavascriptToRunOnLoad");

			shoppingCartScroll.Content = wbPartsShoppingCart;
			PartsShoppingCartLayout.Children.Add(shoppingCartScroll);
			ContainerLayout.Children.Add(PartsShoppingCartLayout);

			Content = ContainerLayout;
		}

		/// <summary>
		/// Resolves a localization key through TranslateExtension in code, passing no service
		/// provider since none exists outside XAML.
		/// </summary>
		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
