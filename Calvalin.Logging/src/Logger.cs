/*
 * Logger turns each call into a LogItem and hands it to the configured output. It skips the call
 * if the output is missing, the level is disabled or the caller's type isn't allowed. The caller
 * is found by walking the stack, and LogManager gives each logger a clone of a shared settings
 * prototype.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Calvalin.Logging
{
	public class Logger : ILog
	{ 
		/// <summary>
		/// Steps out from the InnerLog frame: +1 is the public level method, +2 the code that
		/// called it.
		/// </summary>
		private int _traceOffset = 2;
	
		private LogSettings _settings;
	
		public Logger(LogSettings settings) : this(settings, 0)
		{
		}
		
		internal Logger(LogSettings settings, int traceOffset)
		{
			_traceOffset += traceOffset;
			_settings = settings;
		}
		
		public void Trace()
		{	
			InnerLog(LogLevel.Trace, "Trace", string.Empty);
		}
		
		public void Debug(string text = "", params object[] opt)
		{
			InnerLog(LogLevel.Debug, "Debug", text, opt);
		}
	
		public void Error(string text = "", params object[] opt)
		{
			InnerLog(LogLevel.Error, "Error", text, opt);
		}
		
		public void Fatal(Exception ex)
		{
			InnerLog(LogLevel.Fatal, ex.GetType().Name, ex.ToString());
		}
		
		private void InnerLog(LogLevel logLevel, string tag, string text, params object[] opt)
		{
			if (_settings == null || _settings.LogOutput == null)
				return;
			
			// Every bit of the requested level must be enabled, e.g. settings Error|Fatal (12) &
			// Debug (2) gives 0, so the call returns.
			if ((_settings.LogLevel & logLevel) != logLevel)
				return;

			var methodInfo = MethodInfo();
			
			var sourceType = methodInfo.DeclaringType;
			
			// Fatal ignores the type allow-list.
			if (logLevel != LogLevel.Fatal && _settings.TypeConstrains != null && !_settings.TypeConstrains.Contains(sourceType))
				return;
			
			text = opt.Length == 0 ? text : string.Format(text, opt);
			
			var logItem = new LogItem(_settings)
			{
				SourceType = sourceType,
				Tag = tag,
				Text = text,
				MethodInfo = methodInfo,
				Level = logLevel,
				ThreadId = Thread.CurrentThread.ManagedThreadId
			};
						
			_settings.LogOutput.Write(logItem);
		}
		
		private MethodBase MethodInfo()
		{
			var stackTrace = new StackTrace();
			
			var index = stackTrace.FrameCount - 1;
		
			for (int i = 0; i < stackTrace.FrameCount; i++)
			{
				var methodInfo = stackTrace.GetFrame(i).GetMethod();
			
				if (methodInfo.DeclaringType == typeof(Logger) && methodInfo.Name == "InnerLog")
				{
					index = i;
					break;
				}
			}
			
			// If the offset would pass the top of the stack, the found frame itself is used.
			index = index + _traceOffset >= stackTrace.FrameCount ? index : index + _traceOffset;
			
			return stackTrace.GetFrame(index).GetMethod();
		}
	}
	
	public static class LogManager
	{
		private static LogSettings SettingsPrototype;
	
		static LogManager()
		{
			SettingsPrototype = new LogSettings();
		}
	
		internal static ILog Create(int traceOffset)
		{
			return new Logger(SettingsPrototype.Clone() as LogSettings, traceOffset);
		}

		public static ILog Create()
		{
			return new Logger(SettingsPrototype.Clone() as LogSettings);
		}
		
		/// <summary>
		/// Stores a clone, so later edits to the argument don't reach the prototype. Only loggers
		/// created afterwards see the new settings.
		/// </summary>
		public static void InitWith(LogSettings settings)
		{
			SettingsPrototype = settings.Clone() as LogSettings;
		}
	}
}
