/*
 * Identifies an additional service by its numeric id alone, with no name or price.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AdditionalService
    {
        private int _serviceId;

        public int ServiceId
        {
            get { return _serviceId; }
            set { _serviceId = value; }
        }
    }
}
