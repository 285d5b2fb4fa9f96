using System.Linq;

namespace VELTEVEX.PelvoTia.Mobile.Utility
{
    /// <summary>
    /// Only the last four bytes of a payload carry a reading; earlier bytes are ignored.
    /// </summary>
    public static class BleDataParser
    {
        /// <summary>
        /// Parses response data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="hours"></param>
        /// <param name="voltage"></param>
        public static void ParseData(byte[] data, out double? hours, out double? voltage)
        {
            hours = null;
            voltage = null;

            // Check data length
            if (data.Length < 4)
                return;

            // Get result
            var result = ByteArrayToString(data.Skip(data.Length - 4).ToArray());

            // Extract parameter and value
            var par = result.Substring(0, 1);
            // The bytes are hex-formatted, so the first hex character is the parameter tag and the
            // remaining seven digits are read as a decimal number, then divided by 100. Any
            // non-digit hex character there makes double.Parse throw.
            var value = double.Parse(result.Substring(1)) / 100;

            // Check if voltage
            if (par == "B")
                voltage = value;

            // Check if hours
            if (par == "C")
                hours = value;
        }

        /// <summary>
        /// Parses hours from data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="hours"></param>
        public static void ParseHours(byte[] data, out double? hours)
        {
            // Same layout as ParseData, but a B reading is ignored.
            hours = null;

            // Check data length
            if (data.Length < 4)
                return;

            // Get result
            var result = ByteArrayToString(data.Skip(data.Length - 4).ToArray());

            // Extract parameter and value
            var par = result.Substring(0, 1);
            var value = double.Parse(result.Substring(1)) / 100;

            // Check if hours
            if (par == "C")
                hours = value;
        }

        /// <summary>
        /// Converts byte array to string
        /// </summary>
        /// <param name="ba">The ba.</param>
        /// <returns>System.String.</returns>
        public static string ByteArrayToString(byte[] ba)
        {
            // Gives two uppercase hex characters per byte with no separators.
            return System.BitConverter.ToString(ba).Replace("-", "");
        }
    }
}
