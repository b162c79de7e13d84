/*
 * Logging contract with one method per level; Trace takes no message.
 */
using System;

namespace Calvalin.Logging
{
	public interface ILog
	{
		void Trace();

		void Debug(string text = "", params object[] opt);
		
		void Error(string text = "", params object[] opt);
		
		void Fatal(Exception ex);
	}
}
