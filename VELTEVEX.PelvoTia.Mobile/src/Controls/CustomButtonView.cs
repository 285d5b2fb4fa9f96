/*
 * Draws a tappable button from three child views laid out in a horizontal row: an image, a bold
 * label and an arrow glyph. Text, Source and Type are bindable. A change to any of them calls
 * Update, which copies the values into the children and switches their visibility for the chosen
 * layout. A tap reaches the bound Command through a gesture recognizer. Command and
 * CommandParameter need no redraw, so they have no change callback.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The app's button: an icon, a text and an arrow on the main colour, as its ButtonType shows
    /// them (All: all three; Image; ImageText; Text; TextArrow). A tap runs Command with
    /// CommandParameter.
    /// </summary>
    public class CustomButtonView : ContentView
    {
        /// <summary>
        /// ButtonType.Text is the default, so a button with no Type set shows only its label.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(CustomButtonView), ButtonType.Text, propertyChanged: Changed);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomButtonView));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomButtonView));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomButtonView), propertyChanged: Changed);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CustomButtonView), propertyChanged: Changed);

        private readonly Image _image = new Image { HeightRequest = 30, WidthRequest = 30, VerticalOptions = LayoutOptions.Center };
        private readonly Label _label = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.CenterAndExpand };
        private readonly Label _arrow = new Label { Text = "›", FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };

        public ButtonType Type
        {
            get { return (ButtonType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public CustomButtonView()
        {
            // The colours come from dynamic resources, so changing those resource entries restyles
            // buttons that are already on screen.
            SetDynamicResource(BackgroundColorProperty, "mainColor");
            _label.SetDynamicResource(Label.TextColorProperty, "mainTextColor");
            _arrow.SetDynamicResource(Label.TextColorProperty, "mainTextColor");
            Padding = new Thickness(10, 0);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _image, _label, _arrow } };
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The tap is ignored while the view is disabled, when no command is bound, or
                    // when CanExecute refuses the parameter.
                    if (IsEnabled && Command != null && Command.CanExecute(CommandParameter))
                        Command.Execute(CommandParameter);
                })
            });
            // Change callbacks fire only on later changes, so this call applies the default state,
            // hiding the image and the arrow.
            Update();
        }

        private static void Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomButtonView)bindable).Update();
        }

        private void Update()
        {
            _image.Source = Source;
            // The image needs both a source and a layout that includes it. For example, ImageText
            // with a null Source shows only the label, and Image with a null Source leaves the
            // button blank.
            _image.IsVisible = Source != null && (Type == ButtonType.All || Type == ButtonType.Image || Type == ButtonType.ImageText);
            _label.Text = Text;
            _label.IsVisible = Type != ButtonType.Image;
            _arrow.IsVisible = Type == ButtonType.All || Type == ButtonType.TextArrow;
        }
    }
}
