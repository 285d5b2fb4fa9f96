/*
 * Builds a DIY page in code: a three-tab strip (step-by-step, video, parts list) sits above four
 * content panels. The panels' visibility, the tab colours and the tap commands are all bound by
 * property name to a DiyViewModel taken from the XLabs container. The constructor builds the
 * control tree, sets the view model as binding context, then puts a centred icon and caption in
 * each tab; OnAppearing hands the stored maintenance type and equipment to the view model every
 * time the page shows. Rows in the carousel and the two lists are built per item by small loader
 * classes whose LoadDataTemplate methods back DataTemplates. The parts loader finds colours and
 * the page itself by walking an ordered parents array that ends at the page, whose name scope
 * registers it as CurrentPage.
 */
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Converters;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.DIY;
using XLabs.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
	public partial class DiyPage : BasePage
	{
		/// <summary>
		/// Assigned by InitializeComponent; the three tab RelativeLayouts among them stay empty
		/// until InitRelativeLayouts adds their captions and icons.
		/// </summary>
		private StackLayout ContainerLayout;
		private RelativeLayout StepByStepLayout;
		private RelativeLayout VideoLayout;
		private RelativeLayout PartsListLayout;
		private StackLayout VideoTab;
		private Label SingleVideoTitle;
		private DiyVideoWebView SingleVideoWebView;
		private ListView VideoList;
		private ScrollView PartsTab;
		private Label PartsListDescription;
		private ListView PartsListView;
		private StackLayout PartsShoppingCartLayout;
		private PartsShoppingCartWebView wbPartsShoppingCart;
		private readonly DiyViewModel _viewModel;
		/// <summary>
		/// Kept so OnAppearing can hand the view model the same maintenance type and equipment on
		/// every appearance.
		/// </summary>
		private readonly MaintenanceType _currentMaintenanceType;
		private readonly Equipment _activeEquipment;
		/// <summary>
		/// Read from the application resources when the instance is created, before the constructor
		/// body runs, so the mainTextColor key must already hold a Color by then or the unboxing
		/// cast throws.
		/// </summary>
		private readonly Color _mainTextColor = (Color)Application.Current.Resources["mainTextColor"];

		public DiyPage(MaintenanceType maintenanceType, Equipment activeEquipment)
		{
		    Title = Service.Globalization.Translate("PageName_DIY");
            // Must run before InitRelativeLayouts, which adds children to tab layouts that exist
            // only once this method has created them.
            InitializeComponent();
            OverrideBackButton = true;

			_viewModel = Resolver.Resolve<DiyViewModel>();

			// Every binding set up in InitializeComponent uses a plain property path, so none of
			// them resolves until this context is assigned; the parts rows reach this same object
			// through the page's BindingContext.
			BindingContext = _viewModel;

		    _currentMaintenanceType = maintenanceType;
		    _activeEquipment = activeEquipment;

		    InitRelativeLayouts();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, not just once, so coming back to the page initialises the
            // view model again with the values given to the constructor.
            _viewModel.Initialize(_currentMaintenanceType, _activeEquipment);

            AnalyticsTracker.TrackAppPage("DIY");
        }

        /// <summary>
        /// Puts a caption and a 30x30 icon in the middle of each tab. Each is added twice: an
        /// invisible copy has its left edge pinned at the parent's horizontal midpoint, and the
        /// visible copy's X is the copy's X minus half the copy's width, which centres it. With a
        /// tab 200 wide and a caption 80 wide, the copy sits at 100 and the visible caption at 60,
        /// spanning 60 to 140.
        /// </summary>
        private void InitRelativeLayouts()
        {
            var xConstraint = Constraint.RelativeToParent(parent => parent.Width / 2);
            var yConstraint = Constraint.RelativeToParent(parent => parent.Height / 2);
            // In the 75-high tab row, captions start at 37.5 and icons at 12.5, so a 30-high icon
            // ends 5 above its caption.
            var yConstraintMinus25 = Constraint.RelativeToParent(parent => (parent.Height / 2) - 25);

            var stepByStepLabelOne = new Label
            {
                Text = "Step-By-Step",
                Opacity = 0,                
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };

            var stepByStepLabelTwo = new Label
            {
                Text = "Step-By-Step",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = _mainTextColor
            };

            var stepByStepImageOne = new Image
            {
                Source = ImageSource.FromFile("step_icon_sel.png"),
                HeightRequest = 30,
                WidthRequest = 30,
                Opacity = 0
            };

            var stepByStepImageTwo = new Image
            {
                Source = ImageSource.FromFile("step_icon_sel.png"),
                HeightRequest = 30,
                WidthRequest = 30
            };

            // The file image is only the starting source; once the binding resolves, the view
            // model property named by DiyViewModel.StepByStepImageSourceProperty supplies the
            // icon. The hidden copy's width is fixed at 30, so its source does not affect
            // centring.
            stepByStepImageTwo.SetBinding(Image.SourceProperty, DiyViewModel.StepByStepImageSourceProperty);

            StepByStepLayout.Children.Add(stepByStepLabelOne, xConstraint, yConstraint);
            // The sibling's width comes from its own measured text, which is why the hidden copy
            // has the same text, weight and size as the visible caption.
            StepByStepLayout.Children.Add(stepByStepLabelTwo, Constraint.RelativeToView(stepByStepLabelOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraint);

            StepByStepLayout.Children.Add(stepByStepImageOne, xConstraint, yConstraintMinus25);
            StepByStepLayout.Children.Add(stepByStepImageTwo, Constraint.RelativeToView(stepByStepImageOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraintMinus25);

            var videoLabelOne = new Label
            {
                Text = "Video",
                Opacity = 0,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };

            var videoLabelTwo = new Label
            {
                Text = "Video",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = _mainTextColor
            };

            var videoImageOne = new Image
            {
                Source = ImageSource.FromFile("video_icon.png"),
                HeightRequest = 30,
                WidthRequest = 30,
                Opacity = 0
            };

            var videoImageTwo = new Image
            {
                Source = ImageSource.FromFile("video_icon.png"),
                HeightRequest = 30,
                WidthRequest = 30
            };

            // As with the step-by-step icon, the bound view model property replaces the file
            // image.
            videoImageTwo.SetBinding(Image.SourceProperty, DiyViewModel.VideoImageSourceProperty);

            VideoLayout.Children.Add(videoLabelOne, xConstraint, yConstraint);
            VideoLayout.Children.Add(videoLabelTwo, Constraint.RelativeToView(videoLabelOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraint);

            VideoLayout.Children.Add(videoImageOne, xConstraint, yConstraintMinus25);
            VideoLayout.Children.Add(videoImageTwo, Constraint.RelativeToView(videoImageOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraintMinus25);

            var partsListLabelOne = new Label
            {
                Text = "Parts List",
                Opacity = 0,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };

            var partsListLabelTwo = new Label
            {
                Text = "Parts List",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = _mainTextColor
            };

            var partsListImageOne = new Image
            {
                Source = ImageSource.FromFile("parts_icon.png"),
                HeightRequest = 30,
                WidthRequest = 30,
                Opacity = 0
            };

            var partsListImageTwo = new Image
            {
                Source = ImageSource.FromFile("parts_icon.png"),
                HeightRequest = 30,
                WidthRequest = 30
            };

            // As with the other tabs, the bound view model property replaces the file image.
            partsListImageTwo.SetBinding(Image.SourceProperty, DiyViewModel.PartsImageSourceProperty);

            PartsListLayout.Children.Add(partsListLabelOne, xConstraint, yConstraint);
            PartsListLayout.Children.Add(partsListLabelTwo, Constraint.RelativeToView(partsListLabelOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraint);

            PartsListLayout.Children.Add(partsListImageOne, xConstraint, yConstraintMinus25);
            PartsListLayout.Children.Add(partsListImageTwo, Constraint.RelativeToView(partsListImageOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraintMinus25);            
        }

		/// <summary>
		/// Builds the whole control tree and stores in the fields the controls the rest of the page
		/// uses. The tab strip is a grid of three equal star columns split by 1-wide separator
		/// columns, so the tabs land in columns 0, 2 and 4. The four panels after it are stacked in
		/// ContainerLayout, and each one shows only while its bound visibility flag is true. Each
		/// loader's parents array lists containers from the template out to the page, which sets
		/// the search order for resources and names in the parts rows.
		/// </summary>
		private void InitializeComponent()
		{
			BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];

			// The parts rows find the page (for its view model's add-to-cart command) by this name.
			INameScope nameScope = new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("CurrentPage", this);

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
			var stepByStepLoader = new StepByStepTemplateLoader { page = this };
			var stepByStepTemplate = new DataTemplate(stepByStepLoader.LoadDataTemplate);
			stepByStepLoader.parents = new object[] { stepByStepTemplate, instructionsCarousel, stepByStepPanel, ContainerLayout, this };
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
			var videoLoader = new VideoTemplateLoader { page = this };
			var videoTemplate = new DataTemplate(videoLoader.LoadDataTemplate);
			videoLoader.parents = new object[] { videoTemplate, VideoList, VideoTab, ContainerLayout, this };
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
			var partLoader = new PartTemplateLoader { page = this };
			var partTemplate = new DataTemplate(partLoader.LoadDataTemplate);
			partLoader.parents = new object[] { partTemplate, PartsListView, partsContent, PartsTab, ContainerLayout, this };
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
				Source = (string)Application.Current.Resources["partsIcon"],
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

		private static string Translate(string key)
		{
			// Resolves the key through TranslateExtension with no service provider and casts the
			// result to string; texts set this way are fixed strings assigned when the tree is
			// built.
			return (string)new TranslateExtension { Text = key }.ProvideValue(null);
		}

        /// <summary>
        /// Builds one carousel view for a step item, bound to its Image, Name and StepText. Rows
        /// from the top: the image at a fixed 203, the name sized to its text, a 1-high line, the
        /// step text taking all remaining height inside a ScrollView so long text scrolls in place,
        /// and a closing 1-high line.
        /// </summary>
        private View CreateStepView()
        {
            var grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(203) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var image = new CachedImage
            {
                BackgroundColor = (Color)FindResource("secondaryColor"),
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(image, 0);
            image.SetBinding(CachedImage.SourceProperty, "Image");
            grid.Children.Add(image);

            var nameLabel = new Label
            {
                TextColor = (Color)FindResource("mainTextColor"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            var topLine = new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            };
            Grid.SetRow(topLine, 2);
            grid.Children.Add(topLine);

            var stepLabel = new Label { Margin = new Thickness(10, 10, 10, 10) };
            stepLabel.SetBinding(Label.TextProperty, "StepText");

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = stepLabel
            };
            Grid.SetRow(scrollView, 3);
            grid.Children.Add(scrollView);

            var bottomLine = new BoxView
            {
                Color = Color.Black,
                HeightRequest = 1,
                Opacity = 0.5
            };
            Grid.SetRow(bottomLine, 4);
            grid.Children.Add(bottomLine);

            return grid;
        }

        /// <summary>
        /// Looks in the page's own Resources first, then falls back to the application dictionary
        /// through its indexer, which throws KeyNotFoundException for a key missing from both
        /// rather than returning null.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Creates a new DataTemplate for a video row: the web view in the left half and the title
        /// in the right, in a 100-high row that matches the list's RowHeight. Its colours are
        /// dynamic resources, so they follow later changes to those keys. DisplayInList is true
        /// here, while the single-video view sets it to false.
        /// </summary>
        private static DataTemplate CreateVideoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0, 10, 0, 0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(100) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "secondaryColor");

                var video = new DiyVideoWebView();
                video.SetBinding(DiyVideoWebView.VideoHtmlProperty, "Html");
                video.SetBinding(DiyVideoWebView.YouTubeVideoUrlProperty, "VideoUrl");
                video.SetValue(DiyVideoWebView.DisplayInListProperty, true);
                grid.Children.Add(video, 0, 0);

                var title = new Label
                {
                    Margin = new Thickness(-10, 10, 20, 10)
                };
                title.SetDynamicResource(Label.TextColorProperty, "mainTextColor");
                title.FontSize = 14;
                title.LineBreakMode = LineBreakMode.WordWrap;
                title.HorizontalOptions = LayoutOptions.CenterAndExpand;
                title.SetBinding(Label.TextProperty, "Title");
                grid.Children.Add(title, 1, 0);

                return new ViewCell { View = grid };
            });
        }

        private sealed class StepByStepTemplateLoader
        {
            internal object[] parents;
            internal DiyPage page;

            /// <summary>
            /// The DataTemplate calls this whenever the carousel needs content for an item, and
            /// each call builds a new view through the page.
            /// </summary>
            internal object LoadDataTemplate() => page.CreateStepView();
        }

        private sealed class VideoTemplateLoader
        {
            internal object[] parents;
            internal DiyPage page;

            /// <summary>
            /// Builds a new template on every call and returns its content, a ViewCell, so each row
            /// gets its own controls.
            /// </summary>
            internal object LoadDataTemplate() => CreateVideoItemTemplate().CreateContent();
        }

        private sealed partial class PartTemplateLoader
        {
            /// <summary>
            /// Containers ordered from the template out to the page; FindResource and FindReference
            /// search them in this order, so the page is checked last.
            /// </summary>
            internal object[] parents;
            internal DiyPage page;

            #region Methods

            /// <summary>
            /// Builds one parts row. The grid has rows in the ratio 1:2:2 plus a 1-high line, and
            /// five columns: four equal star columns with a 1-wide separator column in the middle.
            /// With the list's RowHeight of 150 and 20 of top padding, about 129 is left for the
            /// star rows, giving roughly 26, 52 and 52. The image spans the first two rows in
            /// column 0, the id and description span columns 1 to 4, and the third row holds the
            /// price, the separator and the button.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell cell = new ViewCell();
                Grid grid = new Grid();
                grid.Padding = new Thickness(20, 20, 10, 0);
                grid.BackgroundColor = (Color)FindResource("secondaryColor");

                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                CachedImage image = new CachedImage();
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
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
                // Each row's binding context is its part, so the command is bound through the page
                // found under CurrentPage to its view model's PartsListAddToCartTap. The button
                // passes itself as the parameter, and its SelectedPart is bound to the whole part
                // item, so the part can be reached from that parameter.
                btnAddToCart.SetBinding(CustomButtonView.CommandProperty, new Binding("BindingContext.PartsListAddToCartTap", source: FindReference("CurrentPage")));
                btnAddToCart.CommandParameter = btnAddToCart;
                btnAddToCart.SetBinding(AddToCartButton.SelectedPartProperty, ".");
                grid.Children.Add(btnAddToCart);

                BoxView bottomLine = new BoxView();
                Grid.SetRow(bottomLine, 3);
                Grid.SetColumn(bottomLine, 0);
                Grid.SetColumnSpan(bottomLine, 5);
                bottomLine.Color = Color.Black;
                bottomLine.HeightRequest = 1d;
                bottomLine.Opacity = 0.5;
                grid.Children.Add(bottomLine);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Returns the extension's value without casting it; the callers cast it to string.
            /// </summary>
            private static object Translate(string key)
            {
                TranslateExtension extension = new TranslateExtension();
                extension.Text = key;
                return extension.ProvideValue(null);
            }

            private object FindResource(string key)
            {
                object value;
                // Resources are searched in the order of parents, and the first dictionary holding
                // the key wins; an element contributes its Resources, and a bare
                // ResourceDictionary is searched as is.
                foreach (object parent in parents)
                {
                    // Entries that are neither a VisualElement nor a ResourceDictionary, such as
                    // the DataTemplate at the head of the array, give null and are skipped.
                    VisualElement element = parent as VisualElement;
                    ResourceDictionary resources = element != null ? element.Resources : parent as ResourceDictionary;
                    if (resources != null && resources.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }

                // The application dictionary is tried only after every parent misses; if it misses
                // too, the exception below names the key.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }

            /// <summary>
            /// Returns the first match from any name scope along parents. In the shown code only
            /// the page sets a scope, holding itself as CurrentPage, so the search passes over the
            /// containers and finds the name at the page, the last entry.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (object parent in parents)
                {
                    BindableObject bindable = parent as BindableObject;
                    // An entry that is not a BindableObject cannot carry a name scope, so it is
                    // passed over.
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
    }
}
