using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.ViewModels.DIY;
using XLabs.Ioc;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
	public partial class DiyPage : BasePage
	{
		private readonly DiyViewModel _viewModel;
		private readonly MaintenanceType _currentMaintenanceType;
		private readonly Equipment _activeEquipment;
		/// <summary>
		/// This reads from Application.Current.Resources when the page is constructed. The
		/// "mainTextColor" key must already be defined by then.
		/// </summary>
		private readonly Color _mainTextColor = (Color)Application.Current.Resources["mainTextColor"];

		public DiyPage(MaintenanceType maintenanceType, Equipment activeEquipment)
		{
		    Title = Service.Globalization.Translate("PageName_DIY");
            InitializeComponent();
            OverrideBackButton = true;

			// The view model is taken from the XLabs resolver rather than constructed here. A
			// DiyViewModel registration must exist before this page is created.
			_viewModel = Resolver.Resolve<DiyViewModel>();

			BindingContext = _viewModel;

		    _currentMaintenanceType = maintenanceType;
		    _activeEquipment = activeEquipment;

		    InitRelativeLayouts();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Initialize runs on every appearance, not once in the constructor. This re-applies
            // the selected task and equipment whenever the page comes back into view.
            _viewModel.Initialize(_currentMaintenanceType, _activeEquipment);

            AnalyticsTracker.TrackAppPage("DIY");
        }

        private void InitRelativeLayouts()
        {
            var xConstraint = Constraint.RelativeToParent(parent => parent.Width / 2);
            var yConstraint = Constraint.RelativeToParent(parent => parent.Height / 2);
            // Icons sit 25 units above the vertical centre. The caption's top edge starts at the
            // centre, so each icon appears above its label.
            var yConstraintMinus25 = Constraint.RelativeToParent(parent => (parent.Height / 2) - 25);

            // Each caption and icon comes in pairs. The "One" copy has opacity 0 and exists only
            // to be measured. Its left edge is pinned to the parent's centre so the visible "Two"
            // copy can be shifted back by half its width.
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

            // The binding replaces the initial source, so the icon follows the view model's
            // selection state. The FromFile source above only shows until the binding supplies a
            // value.
            stepByStepImageTwo.SetBinding(Image.SourceProperty, DiyViewModel.StepByStepImageSourceProperty);

            StepByStepLayout.Children.Add(stepByStepLabelOne, xConstraint, yConstraint);
            // The visible label's X is the invisible twin's left edge minus half the twin's width.
            // The twin's left edge sits at the parent's centre, so this centres the visible label
            // horizontally. Example: parent width 300, label width 80 gives twin X 150 and visible
            // X 110, spanning 110 to 190.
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

            partsListImageTwo.SetBinding(Image.SourceProperty, DiyViewModel.PartsImageSourceProperty);

            PartsListLayout.Children.Add(partsListLabelOne, xConstraint, yConstraint);
            PartsListLayout.Children.Add(partsListLabelTwo, Constraint.RelativeToView(partsListLabelOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraint);

            // The same half-width offset as the label is used, so the icon is centred over its
            // caption.
            PartsListLayout.Children.Add(partsListImageOne, xConstraint, yConstraintMinus25);
            PartsListLayout.Children.Add(partsListImageTwo, Constraint.RelativeToView(partsListImageOne, (parent, sibling) => sibling.X - sibling.Width / 2), yConstraintMinus25);            
        }
    }
}
