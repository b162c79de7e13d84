using Veltenex.Client.Common.Logic.Repositories.Settings;

namespace Veltenex.Client.Common.Logic.Services.PushNotification
{
	/// <summary>
	/// Service interface receipt to push notifications 
	/// </summary>
	public interface IPushNotificationService
	{
		/// <summary>
		/// Sets references to repositories for internal use of them
		/// </summary>
	    /// <param name="settingsRepository">Repository for application settings.</param>
		void Connect(ISettingsRepository settingsRepository);

		/// <summary>
		/// All initialization actions must be defined here
		/// </summary>
		void Initialize();
	}
}
