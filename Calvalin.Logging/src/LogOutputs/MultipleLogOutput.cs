/*
 * Sends each item to several outputs in array order; an exception stops the later outputs.
 */
namespace Calvalin.Logging.LogOutputs
{
	public class MultipleLogOutput : ILogOutput
	{
		private ILogOutput[] _logOutputs;
		
		public MultipleLogOutput(ILogOutput[] logOutputs)
		{
			_logOutputs = logOutputs;
		}
		
		public void Write(LogItem logItem)
		{
			foreach (var output in _logOutputs)
				output.Write(logItem);
		}
	}
}
