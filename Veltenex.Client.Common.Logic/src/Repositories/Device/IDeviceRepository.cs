/*
 * Gives read-only access to the device id and model and the system name and version, plus an
 * Initialize method.
 */
namespace Veltenex.Client.Common.Logic.Repositories.Device
{
    public interface IDeviceRepository
    {
		#region properties

		string DeviceId { get; }

		string DeviceModel { get; }

		string SystemName { get; }

		string SystemVersion { get; }

		#endregion

		void Initialize();
    }
}
