/*
 * Builds, in code, a welcome view with a bound title and text, a terms-of-use checkbox, a terms
 * link and a Get Started button. Ticking the checkbox unlocks the button, and tapping the link
 * opens the terms page. The button records the terms acceptance time and runs the view model's
 * login. While login runs, the button, checkbox and link are switched off through one shared
 * method, and the flag it writes also gates the link.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Ioc;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.PelvoTia.Mobile.ViewModels.Welcome;
using VELTEVEX.Connect.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Views.TOU;
using VELTEVEX.PelvoTia.Mobile.Service;
using FFImageLoading.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.Welcome
{
	public class WelcomeView : ContentView
	{
		ImageButton _getStartedButton;
        CachedImage _cbReadTOU;
		/// <summary>
		/// Background of the Get Started button while it is locked; it turns black once the terms
		/// are ticked.
		/// </summary>
		Color _grayColor;

		private readonly WelcomePageViewModel _viewModel;

		/// <summary>
		/// Manages the state of the TOU link.
		/// </summary>
		private bool _termsLinkEnabled = true;

	    #region Constructors

	    /// <summary>
	    /// Set by InitLayout, so the constructor's check builds the layout only while this is still
	    /// false.
	    /// </summary>
	    bool _initialized;
		public WelcomeView()
		{
            _viewModel = Resolver.Resolve<WelcomePageViewModel> ();
			// Android uses the built-in gray; other platforms use a fixed hex gray.
			_grayColor = Device.OS == TargetPlatform.Android ? Color.Gray : Color.FromHex ("#A9A9A9");
			if (!_initialized) {
				InitLayout ();
			}


		}

		#endregion

	    #region Load Controls

	    private void InitLayout()
	    {
			_initialized = true;
			var titleLabel = new Label { 
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				Margin = 0
			};

			var termLabel = new Label { 
                HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.Black,
				FontSize = 12,
				Margin = 5
			};

			_getStartedButton = new ImageButton { 
				BackgroundColor = _grayColor,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Text = Globalization.Translate("WelcPage_GetStartedButtonText")
			};
			// The button's command awaits the click handler, so its work finishes on the async
			// path rather than in the tap itself.
			_getStartedButton.Command = new Command(async() => await GetStartedButton_Clicked ());

			var loginControls = new StackLayout();

			var termsRow = new Grid();

		    // Add Grid Definitions
            termsRow.ColumnDefinitions.Add(new ColumnDefinition {
				Width = new GridLength(1, GridUnitType.Auto)
			});

            // There are two auto-sized columns: column 0 holds the checkbox image and column 1
            // holds the terms link label.
            termsRow.ColumnDefinitions.Add(new ColumnDefinition {
				Width = new GridLength(1, GridUnitType.Auto)
			});

			_cbReadTOU = new CachedImage
			{
                Source = "checkbox_off.png",
                HeightRequest = 25,
                WidthRequest = 25
			};
            // A tap gesture is used because the image has no click event of its own; each tap
            // toggles the acceptance state.
            _cbReadTOU.GestureRecognizers.Add(new TapGestureRecognizer() {Command = new Command((object o) => TermsChecked()) });

			var lblTerms = new Label {
				Text = Globalization.Translate("WelcPage_TermsLabelText"),
				TextColor = Color.Blue,
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			};

			// The link navigates only while _termsLinkEnabled is true, which is cleared while a
			// login is running.
			lblTerms.GestureRecognizers.Add (new TapGestureRecognizer () { Command = new Command (async()=> await TermsClicked()) });

			//add cb and label to row
			termsRow.Children.Add (_cbReadTOU, 0, 0);
			termsRow.Children.Add (lblTerms, 1, 0);

            var termsRowContainer = new ContentView
            {
                Content = termsRow,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 10, 0, 15)
            };

            loginControls.Children.Add(termsRowContainer);

          	var contentGetStartedButton = new ContentView();
            contentGetStartedButton.Content = _getStartedButton;
            loginControls.Children.Add(contentGetStartedButton);

            // The button must start disabled, because TermsChecked flips the current state: the
            // first tap turns false to true, which turns the button black and shows the checked
            // image.
            _getStartedButton.IsEnabled = false;

            // These bindings resolve against whatever BindingContext this view inherits, since
            // none is assigned here.
            titleLabel.SetBinding(Label.TextProperty, "Title");
            termLabel.SetBinding(Label.FormattedTextProperty, "Text");
            loginControls.SetBinding(IsVisibleProperty, "IsLoginVisible");
            this.SetBinding (BackgroundColorProperty, "Background");

            var stackLayout = new StackLayout
			{
                Padding = new Thickness (30, 40, 30, 0)
            };

			stackLayout.Children.Add (titleLabel);
            stackLayout.Children.Add(termLabel);
			stackLayout.Children.Add (loginControls);
 
            stackLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Content = stackLayout;
	    }

	    #endregion

	    #region methods

	    /// <summary>
	    /// Handles toggling the state of _cbReadTOU and GetStartedButton.
	    /// </summary>
	    private void TermsChecked ()
	    {
	        // The button's enabled state is the only record of whether the terms are ticked; the
	        // color and image below are derived from it.
	        this._getStartedButton.IsEnabled = !this._getStartedButton.IsEnabled;
	        this._getStartedButton.BackgroundColor = this._getStartedButton.IsEnabled ? Color.Black : this._grayColor;
	        this._cbReadTOU.Source = this._getStartedButton.IsEnabled ? "checkbox_on.png" : "checkbox_off.png";
	    }

        /// <summary>
        /// Handles navigating to the terms and privacy policy page.
        /// </summary>
        private async Task TermsClicked ()
	    {
	        //if the user is not accepted to view the TOU page yet, disable clicking
	        if (!_termsLinkEnabled) return;

	        //navigate to the TOU page
	        await Navigation.PushAsync (new TermsAndPrivacyPage ());
	    }

	    /// <summary>
	    /// Handles the GetStartedButton_Clicked event.
	    /// </summary>
	    private async Task GetStartedButton_Clicked()
	    {
	        // Without a connection, only an alert is shown, and AcceptedTOU and the login state
	        // are left unchanged.
	        if (_viewModel.InternetConnectionAccessible)
	        {
	            //update settings
                Settings.AcceptedTOU = DateTime.Now;

	            // Controls are locked before the await, so repeated taps cannot start a second
	            // login while the first is pending.
	            _viewModel.LoginFormEnabled = false;
	            ToggleLoginFormControlsEnabled(_viewModel.LoginFormEnabled);
	            await _viewModel.Login ();

	            // The flag is read again after Login, because the view model may have changed it
	            // during the call.
	            ToggleLoginFormControlsEnabled(_viewModel.LoginFormEnabled);
	        } else {
	            await _viewModel.DisplayAlert(Globalization.Translate ("Common_InternetConection_Error"), Globalization.Translate ("WelcPage_NoInternetConnection_Error"), Globalization.Translate ("Common_Okay"));
	        }
	    }

	    /// <summary>
	    /// Toggles the login form controls.
	    /// </summary>
	    /// <param name="Enabled">If set to <c>true</c> enabled.</param>
	    private void ToggleLoginFormControlsEnabled(bool Enabled)
	    {
	        //safe enable/disable all controls
	        _getStartedButton.IsEnabled = Enabled;
	        _cbReadTOU.IsEnabled = Enabled;
	        // This also blocks TermsClicked, so the terms link cannot open while the controls are
	        // off.
	        _termsLinkEnabled = Enabled;
	    }
        #endregion

	}
}
