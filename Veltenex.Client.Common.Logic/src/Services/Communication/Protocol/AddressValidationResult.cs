/*
 * Flat string record of an address with its contact details: id, customer, phone, email, city,
 * street, house and flat number. Every field is a string, including the id and the house and flat
 * numbers, so values such as "12A" fit unchanged. Any field may be null when it is not set.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AddressValidationResult
    {
        private string _id;
        private string _customer;
        private string _phoneNumber;
        private string _email;
        private string _city;
        private string _street;
        private string _houseNumber;
        private string _flatNumber;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Customer
        {
            get { return _customer; }
            set { _customer = value; }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { _phoneNumber = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }

        public string HouseNumber
        {
            get { return _houseNumber; }
            set { _houseNumber = value; }
        }

        public string FlatNumber
        {
            get { return _flatNumber; }
            set { _flatNumber = value; }
        }
    }
}
