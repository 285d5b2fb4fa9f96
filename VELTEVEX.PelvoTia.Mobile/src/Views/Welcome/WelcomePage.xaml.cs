/*
 * Builds a welcome screen with a swipeable carousel of pages and a strip of indicator dots laid
 * over it. Both are bound to the view model's Pages and CurrentPage. The carousel's selection is
 * bound two-way, so a swipe updates CurrentPage and the dots follow that value.
 */
using Xamarin.Forms;
using CustomLayouts;
using VELTEVEX.PelvoTia.Mobile.ViewModels.Welcome;
using CustomLayouts.Controls;
using VELTEVEX.PelvoTia.Mobile;

namespace VELTEVEX.PelvoTia.Mobile.Views.Welcome
{
    public partial class WelcomePage : BasePage
    {
        public WelcomePage(int firstIndex)
        {
            InitializeComponent();

            this.OverrideBackButton = true;
            
            // firstIndex goes to the view model before it becomes the BindingContext, so the
            // bindings attach to a model already set up with it.
            var vm = XLabs.Ioc.Resolver.Resolve<WelcomePageViewModel>();
            vm.SetFirstPage(firstIndex);
            this.BindingContext = vm;

            if(Device.OS == TargetPlatform.iOS)
            {
                // iOS background image is different than Android.
                this.BackgroundImage = App.WelcomeBackgroundImage;
            }
            // Used to singleton the layout so it's not called more than once
            if(!_initialized)
            {
                _initialized = true;

                var relative = new RelativeLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                var pagesCarousel = CreatePagesCarousel();
                var pagerIndicatorDots = CreatePagerIndicatorContainer();

                // The carousel takes the parent's full position and size.
                relative.Children.Add(
                    pagesCarousel,
                    Constraint.RelativeToParent(parent => parent.X),
                    Constraint.RelativeToParent(parent => parent.Y),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height)
                );
                // The dots strip is full width and 18 high, with its top at half the carousel's
                // height minus 18. For example, a carousel 600 high puts the strip at y 282, so it
                // ends at 300, just above the middle.
                relative.Children.Add(
                    pagerIndicatorDots,
                    Constraint.Constant(0d),
                    Constraint.RelativeToView(pagesCarousel, (parent, sibling) => sibling.Height / 2 - 18),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.Constant(18d)
                );
                this.Content = relative;
            }
        }

        /// <summary>
        /// Set to true in the constructor once the layout has been built and assigned as Content.
        /// </summary>
        private bool _initialized = false;

        private CarouselLayout CreatePagesCarousel()
        {
            var carousel = new CarouselLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IndicatorStyle = CarouselLayout.IndicatorStyleEnum.Dots,
                ItemTemplate = new DataTemplate(typeof(WelcomeView)),
            };
            carousel.SetBinding(CarouselLayout.ItemsSourceProperty, "Pages");
            // Two-way mode writes the item the user swipes to back into CurrentPage.
            carousel.SetBinding(CarouselLayout.SelectedItemProperty, "CurrentPage", BindingMode.TwoWay);
            return carousel;
        }

        /// <summary>
        /// Wraps the dots in a StackLayout, and the RelativeLayout sizes that wrapper to the
        /// 18-high strip.
        /// </summary>
        private View CreatePagerIndicatorContainer()
        {
            var container = new StackLayout();

            container.Children.Add(CreatePagerIndicators());
                    
            return container;
        }

        private View CreatePagerIndicators()
        {
            var dots = new PagerIndicatorDots()
            {
                DotSize = 5,
                DotColor = Color.Black,
            };
            // Bound to the same Pages collection as the carousel, so there is one dot per page.
            dots.SetBinding(PagerIndicatorDots.ItemsSourceProperty, "Pages");
            dots.SetBinding(PagerIndicatorDots.SelectedItemProperty, "CurrentPage");
            return dots;
        }
    }
}
