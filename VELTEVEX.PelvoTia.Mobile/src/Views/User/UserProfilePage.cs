/*
 * Builds a profile form in code and binds it by property name to a view model taken from the
 * container. The form holds a header, validated text entries for name, email, zip and phone, a
 * country picker, a mobile switch and an update button. The constructor lays out the controls
 * first and then sets the binding context. Each time the page appears, it asks the view model to
 * initialize.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Controls;
using Acr.UserDialogs;
using XLabs.Ioc;
using Autofac;
using VELTEVEX.PelvoTia.Mobile.ViewModels.User;

namespace VELTEVEX.PelvoTia.Mobile.Views.User
{
    /// <summary>
    /// View for showing the user profile page
    /// </summary>
    public partial class UserProfilePage : BasePage
    {
        /// <summary>
        /// Resolved once per page instance and also used as the binding context.
        /// </summary>
        private readonly UserProfileViewModel _viewModel;

        private Label FirstNameValidation, LastNameValidation, EmailValidation, ZipValidation, PhoneValidation;
        private Entry FirstNameEntry, LastNameEntry, EmailAddressEntry, ZipCodeEntry, PhoneNumberEntry;
        private Picker CountryPicker;
        private Switch MobilePhoneSwitch;

        public UserProfilePage()
        {
            InitializeComponent();
            _viewModel = Resolver.Resolve<UserProfileViewModel>();
            // Bindings made in InitializeComponent resolve against this context once it is
            // assigned, so building the controls before this line works.
            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so returning to the page initializes
            // the view model again.
            await _viewModel.Initialize();
        }

        /// <summary>
        /// Builds the page in code. Every binding path below is a string resolved against the
        /// BindingContext at runtime, so a renamed view-model property is not caught at compile
        /// time.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = GetResource<Color>("secondaryColor");

            var stack = new StackLayout
            {
                Padding = new Thickness(10, 20, 10, 20),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            stack.Children.Add(new Label
            {
                Text = Translate("UserProf_Welcome"),
                TextColor = GetResource<Color>("mainTextColor"),
                FontSize = 20
            });
            stack.Children.Add(new Label
            {
                Text = Translate("UserProf_Review"),
                TextColor = GetResource<Color>("mainTextColor"),
                FontSize = 14
            });

            stack.Children.Add(CreateHeaderLabel("UserProf_FirstName"));
            FirstNameValidation = CreateValidationLabel("FirstNameError", "FirstNameValidationVisible");
            stack.Children.Add(FirstNameValidation);
            FirstNameEntry = CreateEntry("FirstNameEntryText");
            stack.Children.Add(FirstNameEntry);

            stack.Children.Add(CreateHeaderLabel("UserProf_LastName"));
            LastNameValidation = CreateValidationLabel("LastNameError", "LastNameValidationVisible");
            stack.Children.Add(LastNameValidation);
            LastNameEntry = CreateEntry("LastNameEntryText");
            stack.Children.Add(LastNameEntry);

            stack.Children.Add(CreateHeaderLabel("UserProf_Email"));
            EmailValidation = CreateValidationLabel("EmailError", "EmailValidationVisible");
            stack.Children.Add(EmailValidation);
            EmailAddressEntry = CreateEntry("EmailAddressEntryText");
            stack.Children.Add(EmailAddressEntry);

            stack.Children.Add(CreateHeaderLabel("UserProf_Country"));
            CountryPicker = new Picker
            {
                BackgroundColor = GetResource<Color>("entryBackgroundColor"),
                Title = "Country"
            };
            CountryPicker.SetBinding(Picker.ItemsSourceProperty, "CountryItems");
            CountryPicker.SetBinding(Picker.SelectedIndexProperty, "CountryPickerSelectedIndex", BindingMode.TwoWay);
            stack.Children.Add(CountryPicker);

            stack.Children.Add(CreateHeaderLabel("UserProf_Zip"));
            ZipValidation = CreateValidationLabel("ZipError", "ZipValidationVisible");
            stack.Children.Add(ZipValidation);
            ZipCodeEntry = CreateEntry("ZipCodeEntryText");
            ZipCodeEntry.Keyboard = Keyboard.Numeric;
            stack.Children.Add(ZipCodeEntry);

            stack.Children.Add(CreateHeaderLabel("UserProf_Phone"));
            PhoneValidation = CreateValidationLabel("PhoneError", "PhoneValidationVisible");
            stack.Children.Add(PhoneValidation);
            PhoneNumberEntry = CreateEntry("PhoneNumberEntryText");
            PhoneNumberEntry.Keyboard = Keyboard.Numeric;
            stack.Children.Add(PhoneNumberEntry);

            stack.Children.Add(CreateHeaderLabel("UserProf_Mobile"));
            MobilePhoneSwitch = new Switch { HorizontalOptions = LayoutOptions.Start };
            MobilePhoneSwitch.SetBinding(Switch.IsToggledProperty, "IsMobile");
            stack.Children.Add(MobilePhoneSwitch);

            var updateButton = new CustomButtonView
            {
                HeightRequest = 50,
                Source = GetResource<string>("profileIcon"),
                Text = Translate("UserProf_Update")
            };
            updateButton.SetValue(CustomButtonView.TypeProperty, ButtonType.ImageText);
            updateButton.SetBinding(CustomButtonView.CommandProperty, "UpdateProfileClick");

            stack.Children.Add(new ContentView
            {
                Padding = new Thickness(0, 10, 0, 0),
                Content = updateButton
            });

            Content = new ScrollView { Content = stack };
        }

        private static Label CreateHeaderLabel(string textKey)
        {
            return new Label
            {
                Text = Translate(textKey),
                TextColor = GetResource<Color>("mainTextColor"),
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// The label's text and visibility both come from the view model, so it only appears when
        /// the visible property says so.
        /// </summary>
        private static Label CreateValidationLabel(string textPath, string visiblePath)
        {
            var label = new Label
            {
                TextColor = GetResource<Color>("errorTextColor"),
                FontSize = 12
            };
            // Each label pairs an error-text path with a visibility path, for example
            // "FirstNameError" with "FirstNameValidationVisible".
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            return label;
        }

        private static Entry CreateEntry(string textPath)
        {
            var entry = new Entry
            {
                TextColor = GetResource<Color>("mainTextColor"),
                BackgroundColor = GetResource<Color>("entryBackgroundColor")
            };
            // Entry.Text binds two-way by default, so typed text flows back into the view-model
            // property.
            entry.SetBinding(Entry.TextProperty, textPath);
            return entry;
        }

        private static string Translate(string key)
        {
            // Calls the markup extension directly with no service provider, outside XAML.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Reads Application.Current, so every page must be built after the application's resources
        /// are loaded.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            // A missing key or a value of another type throws here.
            return (T)Application.Current.Resources[key];
        }
    }
}
