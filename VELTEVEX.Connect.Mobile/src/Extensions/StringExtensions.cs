using System;
using Newtonsoft.Json.Linq;

namespace VELTEVEX.Connect.Mobile.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Indents a JSON text for reading in a log; text that is not JSON comes back as it is.
        /// </summary>
        public static string FormatJSON(this string input)
        {
            try
            {
                return JToken.Parse(input).ToString();
            }
            catch (Exception)
            {
                return input;
            }
        }
    }
}
