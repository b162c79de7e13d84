/*
 * Prints each item to the console using LogItem.ToString.
 */
using System;

namespace Calvalin.Logging.LogOutputs
{
	public class SimpleConsoleOutput : ILogOutput
	{	
		public SimpleConsoleOutput()
		{
		}
		
		public void Write(LogItem logItem)
		{
			Console.WriteLine(logItem);
		}
	}
}
