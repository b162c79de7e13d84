/*
 * Wraps a list of LooseAddress entries; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AddressBook
    {
        private List<LooseAddress> _addresses;

        public List<LooseAddress> Addresses
        {
            get { return _addresses; }
            set { _addresses = value; }
        }
    }
}
