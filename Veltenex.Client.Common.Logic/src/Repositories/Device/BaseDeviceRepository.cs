/*
 * Supplies the device id, the model and the OS name and version, each loaded once on first read
 * and cached in a private field. Model and OS details come from abstract getters that a platform
 * subclass implements. By default the id is the hardware address of the network interface named
 * en0, found through System.Net.NetworkInformation.
 */
using System;
using System.Net.NetworkInformation;

namespace Veltenex.Client.Common.Logic.Repositories.Device
{
    /// <summary>
    /// Репозиторий для доступа к данным устройства.
    /// </summary>
    public abstract class BaseDeviceRepository : IDeviceRepository
    {
        #region Constants (Private)

        private const string FailedToRetrieveMacAddressExceptionMessage = "Не удалось получить MAC-адрес.";

        /// <summary>
        /// Compared exactly, and case-sensitively, with NetworkInterface.Name. Only this interface
        /// is used for the id.
        /// </summary>
        private const string FirstNetworkInterfaceName = "en0";

        #endregion

        #region Fields (Private)

        /// <summary>
        /// Null means not loaded, so a load that fails or returns null leaves the field null and
        /// the next read tries again.
        /// </summary>
        private string _deviceId;
        private string _deviceModel;
        private string _systemName;
        private string _systemVersion;

        #endregion

        #region Methods (Protected)

        protected abstract string GetDeviceModel();

        protected abstract string GetSystemName();

        protected abstract string GetSystemVersion();

        #endregion

        #region Properties (Public)

        /// <summary>
        /// Id устройства.
        /// </summary>
        public string DeviceId
        {
            // If GetDeviceId throws, the exception leaves this getter and nothing is cached.
            get { return _deviceId ?? (_deviceId = GetDeviceId()); }
        }

        /// <summary>
        /// Модель устройства.
        /// </summary>
        public string DeviceModel
        {
            get { return _deviceModel ?? (_deviceModel = GetDeviceModel()); }
        }

        /// <summary>
        /// Название операционной системы на устройстве.
        /// </summary>
        public string SystemName
        {
            get { return _systemName ?? (_systemName = GetSystemName()); }
        }

        /// <summary>
        /// Версия операционной системы на устройстве.
        /// </summary>
        public string SystemVersion
        {
            get { return _systemVersion ?? (_systemVersion = GetSystemVersion()); }
        }

        #endregion

        #region Methods (Protected)

        protected virtual string GetDeviceId()
        {
            // Returns on the first interface whose name matches. PhysicalAddress.ToString gives
            // the address as uppercase hex digits with no separators.
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.Name == FirstNetworkInterfaceName)
                    return networkInterface.GetPhysicalAddress().ToString();
            }

            // Reached when no interface has that name, including when the list is empty. Readers
            // of DeviceId then receive this plain Exception.
            throw new Exception(FailedToRetrieveMacAddressExceptionMessage);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Инициализирует репозиторий.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #endregion
    }
}
