/*
 * Shows an equipment profile with an editable nickname and buttons to update, connect or delete,
 * all built in code. Every value and command is bound by name to a view model taken from the XLabs
 * resolver, which is reinitialized each time the page appears.
 */
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using System;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public class EquipmentProfilePage : BasePage
    {
        private readonly EquipmentProfileViewModel _viewModel;
        private FFImageLoading.Forms.CachedImage ProfileImage;
        private Label NicknameValidation;
        private Entry NicknameEntry;
        private Label BackgroundText;
        private SliderReset DeleteEquipmentSlider;

        public EquipmentProfilePage()
        {
            Title = Globalization.Translate("PageName_EquipmentProfile");
            // Bindings are created by property-name strings, so each name must match a property on
            // EquipmentProfileViewModel. They take effect once BindingContext is assigned below.
            InitializeComponent();

            _viewModel = Resolver.Resolve<EquipmentProfileViewModel>();

            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the view model reinitializes each time the page
            // returns to view.
            await _viewModel.Initialize();
        }

        /// <summary>
        /// The delete slider and its label share centered, auto-sized bounds in one AbsoluteLayout,
        /// so the slider is drawn over the text.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];

            
            ScrollView BaseScrollview = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout BaseStack = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20),
            };

            #region Profile Image
            ProfileImage = new FFImageLoading.Forms.CachedImage()
            {
                DownsampleToViewSize = true,
                HeightRequest = 175,
                WidthRequest = 175,
            };
            ProfileImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ProfileImageSource");

            TapGestureRecognizer profileImageTap = new TapGestureRecognizer();
            profileImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "ProfileImageCommand");
            ProfileImage.GestureRecognizers.Add(profileImageTap);

            BaseStack.Children.Add(ProfileImage);
            #endregion

            #region Model Name
            Label modelLabel = new Label()
            {
                Text = "EquipProfPage_ModelText".Translate(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold
            };

            ContentView modelLabel_CV = new ContentView()
            {
                Content = modelLabel,
                Padding = new Thickness(0, 10, 0, 5)
            };
            BaseStack.Children.Add(modelLabel_CV);


            Label modelname = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold,
                FontSize = "18".ToFontSize()
            };
            modelname.SetBinding(Label.TextProperty, "ModelName");

            ContentView modelname_CV = new ContentView()
            {
                Content = modelname,
                Padding = new Thickness(0, 5, 0, 5)
            };

            BaseStack.Children.Add(modelname_CV);
            #endregion

            #region Equipment Description
            Label equipDescription = new Label()
            {
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = "14".ToFontSize()
            };
            equipDescription.SetBinding(Label.TextProperty, "EquipmentDescription");

            ContentView equipDescription_CV = new ContentView()
            {
                Content = equipDescription,
                Padding = new Thickness(0, 5, 0, 5)
            };

            BaseStack.Children.Add(equipDescription_CV);
            #endregion

            #region Equipment Name
            Label equipLbl = new Label()
            {
                Text = "EquipProfPage_ModelNumberText".Translate(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold
            };

            Label equipNum = new Label
            {
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                HorizontalTextAlignment = TextAlignment.Center
            };
            equipNum.SetBinding(Label.TextProperty, "ModelNumber");

            StackLayout equip_stack = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 10),
                Children =
                    {
                        equipLbl,
                        equipNum
                    }
            };

            BaseStack.Children.Add(equip_stack);

            #endregion


            #region Serial Number
            Label snLBl = new Label()
            {
                Text = "EquipProfPage_SerialNumberText".Translate(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold
            };

            Label serialNum = new Label
            {
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                HorizontalTextAlignment = TextAlignment.Center
            };
            serialNum.SetBinding(Label.TextProperty, "SerialNumber");

            StackLayout serial_stack = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 10),
                Children =
                    {
                        snLBl,
                        serialNum
                    }
            };

            BaseStack.Children.Add(serial_stack);
            #endregion

            #region Nickname
            Label updateNickname = new Label
            {
                Text = "EquipProfPage_NicknameText".Translate(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)Application.Current.Resources["mainTextColor"],
                FontAttributes = FontAttributes.Bold,
            };

            ContentView updateNicknameCV = new ContentView()
            {
                Content = updateNickname,
                Padding = new Thickness(0, 5, 0, 0)
            };
            BaseStack.Children.Add(updateNicknameCV);


            NicknameValidation = new Label
            {
                TextColor = (Color)App.Current.Resources["errorTextColor"],
                FontSize = "12".ToFontSize(),
            };
            NicknameValidation.SetBinding(Label.TextProperty, "NicknameError");
            NicknameValidation.SetBinding(VisualElement.IsVisibleProperty, "NicknameValidationIsVisible");
            NicknameValidation.HorizontalTextAlignment = TextAlignment.Center;


            NicknameEntry = new Entry()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)App.Current.Resources["mainTextColor"],
                HorizontalTextAlignment = TextAlignment.Center,
            };
            NicknameEntry.SetBinding(Entry.TextProperty, "NicknameEntryText");
            BaseStack.Children.Add(NicknameValidation);
            BaseStack.Children.Add(NicknameEntry);
            #endregion

            #region Edit Button
            CustomButtonView UpdateProfileButton = new CustomButtonView
            {
                Type = VELTEVEX.PelvoTia.Mobile.Controls.ButtonType.ImageText,
                Text = "EquipProfPage_UpdateProfileButton".Translate(),
                HeightRequest = 50,
                Source = ImageSource.FromFile((string)Application.Current.Resources["profileIcon"])
            };
            UpdateProfileButton.SetBinding(CustomButtonView.CommandProperty, "UpdateProfileCommand");
            var ub_cv = new ContentView()
            {
                Padding = new Thickness(0, 10, 0, 0),
                Content = UpdateProfileButton
            };
            BaseStack.Children.Add(ub_cv);

            var div = new ContentView
            {
                Padding = new Thickness(0, 20, 0, 20),
                Content = new BoxView
                {
                    Color = Color.Black,
                    HeightRequest = 1,
                    Opacity = .5
                }
            };
            BaseStack.Children.Add(div);
            #endregion

            #region Smart Connect Auth
            CustomButtonView ConnectConvertButton = new CustomButtonView
            {
                Type = VELTEVEX.PelvoTia.Mobile.Controls.ButtonType.TextArrow,
                HeightRequest = 50,
            };
            ConnectConvertButton.SetBinding(CustomButtonView.CommandProperty, "ConnectConvertCommand");
            ConnectConvertButton.SetBinding(CustomButtonView.TextProperty, "ConnectConvertButtonText");
            var cb_cv = new ContentView()
            {
                Padding = new Thickness(0, 0, 0, 20),
                Content = ConnectConvertButton
            };
            BaseStack.Children.Add(cb_cv);
            #endregion


            #region Delete Equipment Bar
            BackgroundText = new Label()
            {
                Text = "EquipProfile_DeleteEquip".Translate(),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("000000"),
                FontSize = Device.OnPlatform(10d, 12d, 0d)
            };
            AbsoluteLayout.SetLayoutBounds(BackgroundText, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(BackgroundText, AbsoluteLayoutFlags.PositionProportional);

            DeleteEquipmentSlider = new SliderReset()
            {
                WidthRequest = Device.OnPlatform(.0, 315, .0),
            };
            AbsoluteLayout.SetLayoutBounds(DeleteEquipmentSlider, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(DeleteEquipmentSlider, AbsoluteLayoutFlags.PositionProportional);
            DeleteEquipmentSlider.SetBinding(SliderReset.CommandProperty, "DeleteEquipmentCommand");

            AbsoluteLayout deleteEquipAL = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    BackgroundText,
                    DeleteEquipmentSlider,
                }
            };

            ContentView deleteEquipCV = new ContentView()
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Content = deleteEquipAL
            };
            BaseStack.Children.Add(deleteEquipCV);

            #endregion

            BaseScrollview.Content = BaseStack;

            Content = BaseScrollview;
        }
    }
}
