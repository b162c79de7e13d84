/*
 * Carries a user's integer id, email, first, middle and last names, display name and phone number,
 * all as plain settable properties.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class UserInfo
	{
		public int Id
		{
			get;
			set;
		}

		public string Email
		{
			get;
			set;
		}

		public string FirstName
		{
			get;
			set;
		}

		public string MiddleName
		{
			get;
			set;
		}

		public string LastName
		{
			get;
			set;
		}

		public string DisplayName
		{
			get;
			set;
		}

		public string PhoneNumber
		{
			get;
			set;
		}
	}
}
