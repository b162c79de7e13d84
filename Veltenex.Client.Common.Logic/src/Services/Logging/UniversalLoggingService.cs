/*
 * A concrete logging service that adds nothing to BaseLoggingService beyond making it
 * instantiable.
 */
namespace Veltenex.Client.Common.Logic.Services.Logging
{
    public class UniversalLoggingService : BaseLoggingService
    {
    }
}
