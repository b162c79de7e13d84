/*
 * Refers to an address by its integer id only, which defaults to zero.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AddressIdentifier
    {
        private int _addressId;

        public int AddressId
        {
            get { return _addressId; }
            set { _addressId = value; }
        }
    }
}
