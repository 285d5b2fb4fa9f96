using System.Globalization;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>Font sizes written as text ("18") in the pages built in code.</summary>
    public static class FontSizeExtensions
    {
        public static double ToFontSize(this string size) => double.Parse(size, CultureInfo.InvariantCulture);
    }
}
