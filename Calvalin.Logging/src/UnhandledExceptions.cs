/*
 * Logs unhandled app-domain exceptions as Fatal, skipping an exception that is the same object as
 * the previous one.
 */
using System;

namespace Calvalin.Logging
{
	public static class UnhandledExceptions
	{
		private static Exception lastError;
		
		public static void AutoLog()
		{
			Log.Trace();
		
			// Unsubscribing first stops repeated AutoLog calls from adding duplicate handlers.
			AppDomain.CurrentDomain.UnhandledException -= HandleUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
		}
		
		private static void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Handle((Exception)e.ExceptionObject);
		}
		
		private static void Handle(Exception ex)
		{
			if (ex != lastError)
			{
				Log.Fatal(ex);
				lastError = ex;
			}
		}
	}
}
