/*
 * Internal key-value string preference store with get and set.
 */
namespace Calvalin.Logging
{
	internal interface IUserPreferences
	{
		string Get(string key);
		
		void Set(string key, string value);
	}
}
