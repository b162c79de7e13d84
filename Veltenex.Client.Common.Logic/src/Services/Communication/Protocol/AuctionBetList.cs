/*
 * Wraps a list of AuctionBet entries; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AuctionBetList
    {
        private List<AuctionBet> _bets;

        public List<AuctionBet> Bets
        {
            get { return _bets; }
            set { _bets = value; }
        }
    }
}
