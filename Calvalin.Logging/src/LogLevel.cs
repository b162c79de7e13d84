/*
 * Bit flags, so settings can enable any combination of levels.
 */
using System;

namespace Calvalin.Logging
{	
	[Flags]
	public enum LogLevel
	{
		Off = 0,
		
		Trace = 1,
		Debug = 2,
		Error = 4,
		Fatal = 8,
		
		All = Trace | Debug | Error | Fatal
	}
}
