/*
 * Android rate service that adds nothing to the shared base behaviour.
 */
using Veltenex.Client.Common.Logic.Services.Rate;

namespace Veltenex.Client.Android.Logic.Services.Rate
{
    public class AndroidRateService : BaseRateService
    {
        public AndroidRateService()
        {
        }
    }
}
