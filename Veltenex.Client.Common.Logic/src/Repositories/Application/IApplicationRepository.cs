/*
 * Gives read-only access to the application's id, name and version strings, plus an Initialize
 * method.
 */
namespace Veltenex.Client.Common.Logic.Repositories.Application
{
    public interface IApplicationRepository
    {
		#region properties

		string ApplicationId { get; }

		string ApplicationName { get; }

		string ApplicationVersion { get; }

		#endregion

		void Initialize();
    }
}
