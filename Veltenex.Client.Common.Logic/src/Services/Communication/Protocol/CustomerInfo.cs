/*
 * Customer contact record holding a name, an email and a phone number, all as strings.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class CustomerInfo
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }
    }
}
