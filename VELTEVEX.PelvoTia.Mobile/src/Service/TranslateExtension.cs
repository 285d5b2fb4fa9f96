using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// XAML form of Globalization.Translate: {veltevex:Translate Text=Key} or {veltevex:Translate Key}.
    /// Never gives null, since page titles come from it; the service provider is not used, so code
    /// may call ProvideValue(null).
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Globalization.Translate(Text);
        }
    }
}
