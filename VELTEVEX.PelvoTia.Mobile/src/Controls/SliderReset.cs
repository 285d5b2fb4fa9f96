using System.Windows.Input;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// A slide-to-act slider: sliding it all the way runs Command (when one is set) and puts the
    /// thumb back at the start.
    /// </summary>
    public class SliderReset : Slider
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SliderReset), null);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public SliderReset()
        {
            ValueChanged += (s, e) =>
            {
                if (Command == null || e.NewValue < Maximum)
                    return;
                Value = Minimum;
                if (Command.CanExecute(null))
                    Command.Execute(null);
            };
        }
    }
}
