/*
 * Exposes an ILog for writing entries, with Connect taking an ILoggingService and a parameterless
 * Initialize.
 */
using Calvalin.Logging;

using Veltenex.Client.Common.Logic.Services.Logging;

namespace Veltenex.Client.Common.Logic.Controllers.Logging
{
    public interface ILoggingController
    {
        ILog Log { get; }

		void Connect(ILoggingService loggingService);

		void Initialize();
    }
}
