/*
 * Destination that receives each finished log item.
 */
namespace Calvalin.Logging
{
	public interface ILogOutput
	{
		void Write(LogItem logItem);
	}
}
