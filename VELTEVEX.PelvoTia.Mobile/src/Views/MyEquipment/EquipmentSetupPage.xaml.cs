/*
 * Builds the equipment setup form in code and binds each control by property name to a view model
 * resolved from the XLabs container, so scanning, validation and saving run through that view
 * model's commands. The serial entry raises SerialNumberCompletedCommand on both Completed and
 * Unfocused. Model number and name are disabled, one-way bound fields.
 */
using System.Linq;
using Acr.UserDialogs;
using MoreLinq;
using VELTEVEX.Connect.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using Badge.Plugin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class EquipmentSetupPage : BasePage
    {
        private Label SerialValidation;
        private Entry SerialNumberEntry;
        private Entry ModelNumberEntry;
        private Entry ModelNameEntry;
        private Label DateValidation;
        private Label NicknameValidation;
        private Entry NicknameEntry;

        public EquipmentSetupPage()
        {
            InitializeComponent();
            // The bindings made in InitializeComponent name view model properties as strings, so
            // they take effect only once this context is set.
            BindingContext = XLabs.Ioc.Resolver.Resolve<VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment.EquipmentSetupViewModel>();
        }

        private void InitializeComponent()
        {
            Title = Translate("PageName_EquipmentSetup");
            BackgroundColor = FindResource<Color>("secondaryColor");

            var stack = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_Identify"),
                TextColor = FindResource<Color>("mainTextColor"),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_Id"),
                TextColor = FindResource<Color>("mainTextColor"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_Required"),
                TextColor = FindResource<Color>("mainTextColor"),
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Start
            });

            var scanButton = new CustomButtonView();
            scanButton.SetValue(CustomButtonView.TypeProperty, ButtonType.Text);
            scanButton.HeightRequest = 50;
            scanButton.SetBinding(CustomButtonView.CommandProperty, "ScanBarcodeCommand");
            scanButton.Text = Translate("EquipSetup_Scan");
            stack.Children.Add(new ContentView
            {
                Padding = new Thickness(0, 20, 0, 20),
                Content = scanButton
            });

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_SerialNumRequired"),
                TextColor = FindResource<Color>("mainTextColor"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start
            });

            SerialValidation = new Label
            {
                TextColor = FindResource<Color>("errorTextColor"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start
            };
            SerialValidation.SetBinding(VisualElement.IsVisibleProperty, "SerialErrorIsVisible");
            SerialValidation.SetBinding(Label.TextProperty, "SerialErrorString");
            stack.Children.Add(SerialValidation);

            SerialNumberEntry = new Entry
            {
                Placeholder = Translate("EquipSetup_SerialNum"),
                TextColor = FindResource<Color>("mainTextColor"),
                BackgroundColor = Color.White
            };
            SerialNumberEntry.SetBinding(Entry.TextProperty, "SerialNumber", BindingMode.TwoWay);
            var completedBehavior = new EventToCommandBehavior();
            completedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Completed");
            completedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SerialNumberCompletedCommand");
            SerialNumberEntry.Behaviors.Add(completedBehavior);
            var unfocusedBehavior = new EventToCommandBehavior();
            unfocusedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Unfocused");
            unfocusedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SerialNumberCompletedCommand");
            SerialNumberEntry.Behaviors.Add(unfocusedBehavior);
            stack.Children.Add(SerialNumberEntry);

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_ModelNumber"),
                FontSize = 12,
                TextColor = FindResource<Color>("mainTextColor"),
                HorizontalOptions = LayoutOptions.Start
            });

            ModelNumberEntry = new Entry
            {
                Placeholder = Translate("EquipSetup_ModelNumber_Watermark"),
                IsEnabled = false,
                TextColor = FindResource<Color>("mainTextColor"),
                BackgroundColor = FindResource<Color>("immutableEntryBackgroundColor")
            };
            ModelNumberEntry.SetBinding(Entry.TextProperty, "ModelNumber");
            stack.Children.Add(ModelNumberEntry);

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_ModelName"),
                FontSize = 12,
                TextColor = FindResource<Color>("mainTextColor"),
                HorizontalOptions = LayoutOptions.Start
            });

            ModelNameEntry = new Entry
            {
                IsEnabled = false,
                TextColor = FindResource<Color>("mainTextColor"),
                BackgroundColor = FindResource<Color>("immutableEntryBackgroundColor")
            };
            ModelNameEntry.SetBinding(Entry.TextProperty, "ModelName");
            stack.Children.Add(ModelNameEntry);

            stack.Children.Add(new Label
            {
                Text = Translate("EquipSetup_PurchaseDate"),
                FontSize = 12,
                TextColor = FindResource<Color>("mainTextColor"),
                HorizontalOptions = LayoutOptions.Start
            });

            DateValidation = new Label
            {
                FontSize = 12,
                TextColor = FindResource<Color>("errorTextColor"),
                HorizontalOptions = LayoutOptions.Start
            };
            DateValidation.SetBinding(VisualElement.IsVisibleProperty, "PurchaseDateErrorIsVisible");
            DateValidation.SetBinding(Label.TextProperty, "PurchaseDateErrorString");
            stack.Children.Add(DateValidation);

            var purchaseDatePicker = new DatePicker
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = FindResource<Color>("mainTextColor")
            };
            purchaseDatePicker.SetBinding(DatePicker.DateProperty, "PurchasedDate");
            purchaseDatePicker.SetBinding(DatePicker.MinimumDateProperty, "ManufactureDate");
            purchaseDatePicker.SetBinding(DatePicker.MaximumDateProperty, "MaximumDate");
            stack.Children.Add(purchaseDatePicker);

            stack.Children.Add(new Label
            {
                Text = Translate("Common_Nickname"),
                TextColor = FindResource<Color>("mainTextColor"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start
            });

            NicknameValidation = new Label
            {
                TextColor = FindResource<Color>("errorTextColor"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start
            };
            NicknameValidation.SetBinding(VisualElement.IsVisibleProperty, "NicknameErrorIsVisible");
            NicknameValidation.SetBinding(Label.TextProperty, "NicknameErrorString");
            stack.Children.Add(NicknameValidation);

            NicknameEntry = new Entry
            {
                Placeholder = Translate("Common_Nickname"),
                TextColor = FindResource<Color>("mainTextColor"),
                BackgroundColor = Color.White
            };
            NicknameEntry.SetBinding(Entry.TextProperty, "Nickname", BindingMode.TwoWay);
            stack.Children.Add(new ContentView
            {
                Padding = new Thickness(0, 0, 0, 20),
                Content = NicknameEntry
            });

            var addButton = new CustomButtonView();
            addButton.SetValue(CustomButtonView.TypeProperty, ButtonType.All);
            addButton.HeightRequest = 50;
            addButton.SetBinding(CustomButtonView.CommandProperty, "AddEquipmentCommand");
            addButton.Source = FindResource<string>("plusIcon");
            addButton.Text = Translate("EquipSetup_AddEquip");
            stack.Children.Add(addButton);

            Content = new ScrollView { Content = stack };
        }

        private static string Translate(string key)
        {
            // ProvideValue is given no service provider, so TranslateExtension must not depend on
            // one.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Looks up a styled value by key, checking this page's resources before the application's.
        /// </summary>
        private T FindResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                // A page-level resource takes precedence over the application-wide one with the
                // same key; the cast throws if the stored value is not a T.
                return (T)value;
            }
            // Throws when the key is missing from the application resources too.
            return (T)Application.Current.Resources[key];
        }
    }
}
