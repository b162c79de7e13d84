/*
 * One bid in an auction history: its id, the bidder's user name, the price after the bid and when
 * it was placed. PlacedAt is a DateTime value type, so an unset bid holds DateTime.MinValue, not
 * null.
 */
using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AuctionBet
    {
        private int _id;
        private string _userName;
        private decimal _priceAfter;
        private DateTime _placedAt;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public decimal PriceAfter
        {
            get { return _priceAfter; }
            set { _priceAfter = value; }
        }

        public DateTime PlacedAt
        {
            get { return _placedAt; }
            set { _placedAt = value; }
        }
    }
}
