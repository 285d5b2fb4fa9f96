/*
 * Builds two tappable tabs, Privacy Policy and Terms Of Use, in code inside two layouts declared
 * in the XAML, each made of a BoxView background with a bold label drawn over it. Taps on a box
 * run the view model's PrivacyClick or TermsClick command, and each box's color is bound to a
 * view-model property, so the view model decides which tab looks selected.
 */
using VELTEVEX.PelvoTia.Mobile.ViewModels.TOU;
using XLabs.Ioc;
using Xamarin.Forms;
using VELTEVEX.PelvoTia.Mobile.Helpers;

namespace VELTEVEX.PelvoTia.Mobile.Views.TOU
{
	public partial class TermsAndPrivacyPage : BasePage
	{
		private readonly TermsAndPrivacyViewModel _viewModel;

		private BoxView _privacyBoxView;
		private BoxView _termsBoxView;

		public TermsAndPrivacyPage()
		{
			InitializeComponent();

			// The view model comes from the XLabs resolver, so it must be registered before this
			// page is built; it is also the source for the string bindings set on the boxes below.
			_viewModel = Resolver.Resolve<TermsAndPrivacyViewModel>();
			BindingContext = _viewModel;

			InitRelativeLayouts();
		}

		void InitRelativeLayouts()
		{
			// Both layouts share these constraints, which place a child's left edge at half the
			// parent's width and its top edge at half the parent's height.
			var widthConstraint = Constraint.RelativeToParent((parent) =>
			{
				return parent.Width / 2;
			});
			var heightConstraint = Constraint.RelativeToParent((parent) =>
			{
				return parent.Height / 2;
			});

			// This label is never visible; it has the same text and font as the visible label, so
			// its measured width can be used to center that label.
			Label invisiblePrivacyLabel = new Label()
			{
				Text = "Privacy Policy",
				Opacity = 0,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			Label privacyLabel = new Label()
			{
				Text = "Privacy Policy",
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				TextColor = _viewModel.MainTextColor
			};

			_privacyBoxView = new BoxView()
			{
				BackgroundColor = _viewModel.MainColorSelected,
				WidthRequest = 300,
				HeightRequest = 60
			};
			_privacyBoxView.GestureRecognizers.Add(new TapGestureRecognizer() { Command = _viewModel.PrivacyClick });
			_privacyBoxView.SetBinding(BoxView.BackgroundColorProperty, "PrivacyBoxBackgroundColor");

			PrivacyPolicyLayout.Children.Add(
				invisiblePrivacyLabel,
				widthConstraint,
				heightConstraint);

			// The visible label starts half its twin's width left of the twin's X. With a parent
			// 300 wide and a label 100 wide, the twin sits at 150 and this label at 100, so it
			// spans 100 to 200 and is centered.
			PrivacyPolicyLayout.Children.Add(
				privacyLabel,
				Constraint.RelativeToView(invisiblePrivacyLabel, (parent, sibling) =>
				{
					return sibling.X - sibling.Width / 2;
				}),
				heightConstraint);

			// Inserting at index 0 puts the box first among the children, so it is drawn beneath
			// both labels.
			PrivacyPolicyLayout.Children.Insert(0, _privacyBoxView);


			Label invisibleTermsLabel = new Label()
			{
				Text = "Terms Of Use",
				Opacity = 0,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			Label termsLabel = new Label()
			{
				Text = "Terms Of Use",
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				TextColor = _viewModel.MainTextColor
			};

			_termsBoxView = new BoxView()
			{
				BackgroundColor = _viewModel.MainColor,
				WidthRequest = 300,
				HeightRequest = 60
			};
			_termsBoxView.GestureRecognizers.Add(new TapGestureRecognizer() { Command = _viewModel.TermsClick });
			_termsBoxView.SetBinding(BoxView.BackgroundColorProperty, "TermsBoxBackgroundColor");

			TermsLayout.Children.Add(
				invisibleTermsLabel,
				widthConstraint,
				heightConstraint);

			TermsLayout.Children.Add(
				termsLabel,
				Constraint.RelativeToView(invisibleTermsLabel, (parent, sibling) =>
				{
					return sibling.X - sibling.Width / 2;
				}),
				heightConstraint);

			TermsLayout.Children.Insert(0, _termsBoxView);
		}

		protected override void OnAppearing()
		{
			// The view model is initialized each time the page appears, not only once in the
			// constructor.
			_viewModel.Initialize();
			base.OnAppearing();

			AnalyticsTracker.TrackAppPage("Terms of Use");
		}
	}
}
