/*
 * Key-value string store that keeps pending error reports between runs.
 */
namespace Calvalin.Logging
{
	public interface IErrorStorage
	{
		string Load(string key);
		
		void Save(string key, string value);
	}
}
