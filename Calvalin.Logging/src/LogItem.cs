/*
 * Record of one log event: identity fields copied from settings, plus the caller, level, tag and
 * text. It renders as JSON for upload or as one console line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Calvalin.Logging
{
	public class LogItem
	{	
		/// <summary>
		/// Copies device, app and OS identity; the logger fills the per-event fields afterwards.
		/// </summary>
		public LogItem(LogSettings settings)
		{
			SourceId = settings.DeviceId;
			DeviceModel = settings.DeviceModel;
			AppName = settings.AppName;
			AppVersion = settings.AppVersion;
			OSName = settings.OSName;
			OSVersion = settings.OSVersion;
		}
	
		public string Tag { get; set; }
		
		public string Text { get; set; }
		
		public LogLevel Level { get; set; }
		
		public string AppName { get; set; }
		
		public string AppVersion { get; set; }
		
		public string SourceId { get; set; }
		
		public string DeviceModel { get; set; }
		
		public string OSName { get; set; }
		
		public string OSVersion { get; set; }
		
		/// <summary>
		/// Empty when no caller is set, so ToJson still works without caller info.
		/// </summary>
		public string SourceTypeName
		{
			get
			{
				return SourceType != null ? SourceType.Name : string.Empty;
			}
		}
		
		public string MethodName
		{
			get
			{
				return MethodInfo != null ? MethodInfo.Name : string.Empty;
			}
		}
		
		public MethodBase MethodInfo { get; set; }
		
		public Type SourceType { get; set; }
		
		public int ThreadId { get; set; }
		
		public string ToJson()
		{
			// Braces are doubled to escape string.Format. Every value, Level included, is written
			// as a quoted escaped string, giving eleven string properties.
			return string.Format(
				"{{" + 
					"\"Tag\":{0}, " +
					"\"Text\":{1}, " +
					"\"Level\":{2}, " +
					"\"AppName\":{3}, " +
					"\"AppVersion\":{4}, " +
					"\"SourceId\":{5}, " +
					"\"DeviceModel\":{6}, " +
					"\"OSName\":{7}, " +
					"\"OSVersion\":{8}, " +
					"\"SourceTypeName\":{9}, " +
					"\"MethodName\":{10}" +
				"}}",
				Quote(Tag),
				Quote(Text),
				Quote(Level.ToString()),
				Quote(AppName),
				Quote(AppVersion),
				Quote(SourceId),
				Quote(DeviceModel),
				Quote(OSName),
				Quote(OSVersion),
				Quote(SourceTypeName),
				Quote(MethodName));
		}
		
		/// <summary>
		/// The true argument adds surrounding double quotes; null becomes an empty quoted string.
		/// </summary>
		private static string Quote(string value)
		{
			return HttpUtility.JavaScriptStringEncode(value ?? string.Empty, true);
		}
		
		/// <summary>
		/// Needs MethodInfo and SourceType set and lists only parameter names, e.g. "#5 [Debug:
		/// Program] Main(args) hello".
		/// </summary>
		public override string ToString()
		{
			var parameters = string.Join(", ", MethodInfo.GetParameters().Select(p => p.Name));
		
			return string.Format("#{0} [{1}: {2}] {3}({4}) {5}",
				ThreadId,
                Tag,
                SourceType.Name,
                MethodInfo.Name,
                parameters,
                Text);
		}
	}
}
