using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The app's button: a Button showing the image (Source) and/or the text as Type says
    /// (All and TextArrow add the arrow after the text).
    /// </summary>
    public class CustomButtonView : ContentView
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(CustomButtonView), ButtonType.Text, propertyChanged: (b, o, n) => ((CustomButtonView)b).Update());
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomButtonView), null, propertyChanged: (b, o, n) => ((CustomButtonView)b)._button.Command = (ICommand)n);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomButtonView), null, propertyChanged: (b, o, n) => ((CustomButtonView)b)._button.CommandParameter = n);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomButtonView), null, propertyChanged: (b, o, n) => ((CustomButtonView)b).Update());
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CustomButtonView), null, propertyChanged: (b, o, n) => ((CustomButtonView)b).Update());

        readonly Button _button = new Button();

        public CustomButtonView()
        {
            Content = _button;
        }

        public ButtonType Type { get => (ButtonType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
                _button.IsEnabled = IsEnabled;
        }

        void Update()
        {
            var arrow = Type == ButtonType.All || Type == ButtonType.TextArrow ? " >" : "";
            _button.Text = Type == ButtonType.Image ? null : Text + arrow;
            _button.ImageSource = Type == ButtonType.Text || Type == ButtonType.TextArrow ? null : Source;
        }
    }
}
