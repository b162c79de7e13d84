/*
 * Holds an address as optional string parts plus a nullable Id, and joins the filled parts into
 * one display line; the customer, phone and email fields are left out of that line.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;
    using System.Text;

    [Serializable]
    public class LooseAddress
    {
        public int? Id { get; set; }

        public string Customer { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string HouseNumber { get; set; }

        public string FlatNumber { get; set; }

        /// <summary>
        /// Appends each non-empty part in a fixed order with its own leading separator, so City
        /// "A", Street "B" and HouseNumber "5" give "A, B д. 5"; if every part is empty, the result
        /// is an empty string.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();
            if (!string.IsNullOrEmpty(this.City))
            {
                result.Append(this.City);
            }

            // The separator is added whether or not City was written, so an address with no City
            // starts with ", ".
            if (!string.IsNullOrEmpty(this.Street))
            {
                result.Append(", " + this.Street);
            }

            if (!string.IsNullOrEmpty(this.HouseNumber))
            {
                result.Append(" д. " + this.HouseNumber);
            }

            if (!string.IsNullOrEmpty(this.FlatNumber))
            {
                result.Append(", кв " + this.FlatNumber);
            }

            return result.ToString();
        }
    }
}
