/*
 * A serializable store record with id, name, address, metro, location and a postamat flag. It can
 * also return its address with a leading six-digit code and city prefix removed.
 */
using System;
using System.Text.RegularExpressions;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    [Serializable]
    public class StoreInfo
    {
        /// <summary>
        /// The doubled braces survive string.Format as \d{6}, and {0} takes the city name. Both
        /// prefixes are optional, so an address without them comes back unchanged.
        /// </summary>
        private const string AddressCleanerTemplate = @"^(?:\d{{6}}, )?(?:{0}, )?(.*)$";

        public int Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public MetroInfo Metro { get; set; }

        public Location Location { get; set; }

        public bool IsPostamat { get; set; }

        public string GetAddressWithOutIndexAndCity(string cityName)
        {
            if (Address == null) {
                return null;
            }
            var expression = string.Format(AddressCleanerTemplate, cityName);
            // The cityName is inserted into the pattern as is, not escaped. For example, "123456,
            // Springfield, Main St 5" with "Springfield" yields "Main St 5".
            return Regex.Replace(Address, expression, "$1");
        }
    }
}
