namespace Veltenex.Client.Common.Logic.Controllers.Logging
{
    /// <summary>
    /// Универсальный контроллер для работы с логами.
    /// </summary>
    public class UniversalLoggingController : BaseLoggingController
    { }
}
