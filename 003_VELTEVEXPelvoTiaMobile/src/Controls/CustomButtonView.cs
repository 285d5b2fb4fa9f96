using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The app's button: an icon, a text and an arrow, of which Type picks the parts shown
    /// (All: all three, Image, ImageText, Text, TextArrow). A tap runs Command with CommandParameter.
    /// </summary>
    public class CustomButtonView : ContentView
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(CustomButtonView), ButtonType.All, propertyChanged: (b, o, n) => ((CustomButtonView)b).ShowParts());
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomButtonView));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomButtonView));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomButtonView));
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CustomButtonView));

        private readonly Image _image = new Image { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Center };
        private readonly Label _label = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        private readonly Image _arrow = new Image { Source = "menu_cell_arrow.png", HeightRequest = 20, WidthRequest = 20, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Center };

        public ButtonType Type { get => (ButtonType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        public CustomButtonView()
        {
            _image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));
            _label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Padding = new Thickness(10, 0);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _image, _label, _arrow } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (IsEnabled && (Command?.CanExecute(CommandParameter) ?? false))
                    Command.Execute(CommandParameter);
            };
            GestureRecognizers.Add(tap);
            ShowParts();
        }

        private void ShowParts()
        {
            _image.IsVisible = Type == ButtonType.All || Type == ButtonType.Image || Type == ButtonType.ImageText;
            _label.IsVisible = Type != ButtonType.Image;
            _arrow.IsVisible = Type == ButtonType.All || Type == ButtonType.TextArrow;
        }
    }
}
