/*
 * Wraps the AddressValidationResult for an address in one settable property.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class ValidateUserAddressResult
	{
		public AddressValidationResult Address
		{
			get;
			set;
		}
	}
}
