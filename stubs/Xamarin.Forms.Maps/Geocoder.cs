// Stands in for Xamarin.Forms.Maps' Geocoder: the phone's geocoding service is not here, so an
// address is looked up by the five-digit postcode in it, in the small table shipped beside this file
// (Postcodes.json). An address with no known postcode has no position.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public class Geocoder
    {
        class Postcode
        {
            public string postcode { get; set; }
            public double latitude { get; set; }
            public double longitude { get; set; }
        }

        static List<Postcode> table;

        static List<Postcode> Table
        {
            get
            {
                if (table == null)
                {
                    using (var stream = typeof(Geocoder).Assembly.GetManifestResourceStream("Postcodes.json"))
                        table = JsonSerializer.Deserialize<List<Postcode>>(new StreamReader(stream).ReadToEnd());
                }
                return table;
            }
        }

        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            var positions = new List<Position>();
            foreach (Match code in Regex.Matches(address ?? "", @"\b\d{5}\b"))
            {
                positions.AddRange(Table.Where(p => p.postcode == code.Value).Select(p => new Position(p.latitude, p.longitude)));
            }
            return Task.FromResult<IEnumerable<Position>>(positions);
        }
    }
}
