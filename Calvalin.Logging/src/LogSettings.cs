/*
 * Logger configuration: app, OS and device identity, enabled levels, output, and an optional
 * allow-list of caller types. Clone copies references, so clones share the same output and type
 * list.
 */
using System;
using System.Collections.Generic;

namespace Calvalin.Logging
{
	public class LogSettings : ICloneable
	{
		private const string DeviceIdKey = "Calvalin.Logging.LogSettings.DeviceId";
	
		/// <summary>
		/// Enables all levels by default; Clone uses the private constructor to skip that default.
		/// </summary>
		public LogSettings() : this(initialize: true)
		{
		}
	
		private LogSettings(bool initialize)
		{
			if (initialize)
				Initialize();
		}
		
		public string OSName { get; set; }
		
		public string OSVersion { get; set; }
		
		public string AppName { get; set; }
		
		public string AppVersion { get; set; }
		
		public string DeviceId { get; set; }
		
		public string DeviceModel { get; set; }
		
		public LogLevel LogLevel { get; set; }
		
		public ILogOutput LogOutput { get; set; }
		
		/// <summary>
		/// When non-null, only calls from listed types are logged, except Fatal.
		/// </summary>
		public IEnumerable<Type> TypeConstrains { get; set; }
	
		public object Clone()
		{
			var clone = new LogSettings(initialize: false);
		
			clone.LogLevel = LogLevel;
		
			clone.AppName = AppName;
			clone.AppVersion = AppVersion;
		
			clone.OSName = OSName;
			clone.OSVersion = OSVersion;
					
			clone.DeviceId = DeviceId;
			clone.DeviceModel = DeviceModel;
		
			clone.LogOutput = LogOutput;
			clone.TypeConstrains = TypeConstrains;
		
			return clone;
		}
		
		private static string GetDeviceId(IUserPreferences preferences)
		{
			var deviceId = preferences.Get(DeviceIdKey);
		
			if (string.IsNullOrEmpty(deviceId))
			{
				deviceId = System.Guid.NewGuid().ToString();
				preferences.Set(DeviceIdKey, deviceId);
			}
			
			return deviceId;
		}
		
		private void Initialize()
		{	
			// Enabled levels alone write nothing while LogOutput stays unset.
			LogLevel = LogLevel.All;
		}
	}
}
