using Veltenex.Client.Common.Logic.Repositories.Settings;

namespace Veltenex.Client.Common.Logic.Services.Rate
{
	public interface IRateService
	{
		/// <summary>
		/// Sets the links to the repositories.
		/// </summary>
		/// <param name="settingsRepository">Repository for application settings.</param>
		void Connect(ISettingsRepository settingsRepository);

		/// <summary>
		/// Start launch count 
		/// </summary>
		void DropCount();

		/// <summary>
		/// Initialization value.
		/// </summary>
		void Initialize();
	}
}
