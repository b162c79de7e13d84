/*
 * A serializable shipping choice with zone and store ids, a title, a decimal cost and a
 * description.
 */
using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    [Serializable]
    public class ShippingOption
    {
        public int ZoneId { get; set; }

        public int StoreId { get; set; }

        public string Title { get; set; }

        public decimal Cost { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Only Title fills the format, so this returns the title alone. A null Title gives an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}", Title, Description);
        }
    }
}
