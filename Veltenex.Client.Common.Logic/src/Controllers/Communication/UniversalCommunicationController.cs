namespace Veltenex.Client.Common.Logic.Controllers.Communication
{
    /// <summary>
    /// Универсальный контроллер для работы с сетью.
    /// </summary>
    public class UniversalCommunicationController : BaseCommunicationController
    { }
}
