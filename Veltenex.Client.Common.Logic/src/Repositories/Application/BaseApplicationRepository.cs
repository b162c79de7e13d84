/*
 * Supplies the app's id, name and version by lazy loading. Each public property calls its abstract
 * getter, which a platform subclass implements, on first access. It then keeps the result in a
 * private field for later reads.
 */
namespace Veltenex.Client.Common.Logic.Repositories.Application
{
    /// <summary>
    /// Репозиторий для хранения данных приложения.
    /// </summary>
    public abstract class BaseApplicationRepository : IApplicationRepository
    {
        #region Fields (Private)

        /// <summary>
        /// Null means not loaded yet, so a getter that returns null is called again on every access
        /// instead of being cached.
        /// </summary>
        private string _applicationId;
        private string _applicationName;
        private string _applicationVersion;

        #endregion

        #region Methods (Protected)

        protected abstract string GetApplicationId();

        protected abstract string GetApplicationName();

        protected abstract string GetApplicationVersion();

        #endregion

        #region Properties (Public)

        /// <summary>
        /// Id приложения.
        /// </summary>
        public string ApplicationId
        {
            // The assignment inside ?? both stores the loaded value and yields it, so the first
            // read loads and returns in one step. ApplicationName and ApplicationVersion below
            // work the same way.
            get { return _applicationId ?? (_applicationId = GetApplicationId()); }
        }

        /// <summary>
        /// Название приложения.
        /// </summary>
        public string ApplicationName
        {
            get { return _applicationName ?? (_applicationName = GetApplicationName()); }
        }

        /// <summary>
        /// Версия приложения.
        /// </summary>
        public string ApplicationVersion
        {
            get { return _applicationVersion ?? (_applicationVersion = GetApplicationVersion()); }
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
