/*
 * Static facade that forwards to one shared logger. Its trace offset of 1 skips the extra Log
 * frame when the logger looks for the real caller.
 */
using System;

namespace Calvalin.Logging
{
	public static class Log
	{
		private static ILog DefaultLogger;
	
		static Log()
		{
			DefaultLogger = LogManager.Create(1);
		}
		
		public static void Trace()
		{
			DefaultLogger.Trace();
		}
		
		public static void Debug(string text = "", params object[] opt)
		{
			DefaultLogger.Debug(text, opt);
		}
		
		public static void Error(string text = "", params object[] opt)
		{
			DefaultLogger.Error(text, opt);
		}
		
		public static void Fatal(Exception ex)
		{
			DefaultLogger.Fatal(ex);
		}
	}
}
