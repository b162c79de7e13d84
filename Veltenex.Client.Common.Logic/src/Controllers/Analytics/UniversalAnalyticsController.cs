/*
 * Concrete analytics controller that uses every base behaviour with no overrides.
 */
namespace Veltenex.Client.Common.Logic.Controllers.Analytics
{
    public class UniversalAnalyticsController : BaseAnalyticsController
    {
    }
}
