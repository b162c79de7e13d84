/*
 * Provides the client's central logic: it takes repositories and platform services from an
 * IPlatformLogic, wires them together, and then manages the session, user info, region detection
 * and store lists. Initialize runs fixed phases in order: repositories, then services connected to
 * those repositories, then controllers connected to those services, and finally event hooks. The
 * session key held in SettingsRepository is the shared state. AuthStatus is derived from it, and
 * every change to it raises AuthStatusUdated. Server replies come back through callbacks such as
 * ResponseSession and ResponseUserInfo, which update UserInfo and raise the public events.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Veltenex.Client.Common.Logic.Controllers.Analytics;
using Veltenex.Client.Common.Logic.Controllers.Communication;
using Veltenex.Client.Common.Logic.Controllers.Logging;
using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Cart;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Client.Common.Logic.Services.Comparison;
using Veltenex.Client.Common.Logic.Services.LocationService;
using Veltenex.Client.Common.Logic.Services.Logging;
using Veltenex.Client.Common.Logic.Services.PushNotification;
using Veltenex.Client.Common.Logic.Services.Rate;
using Veltenex.Client.Common.Logic.Services.Social;

#endregion

namespace Veltenex.Client.Common.Logic
{
    public class ApplicationLogic : IApplicationLogic
    {
        #region Instance variables

        /// <summary>
        /// Store lists cached by region id. Only GetStores fills it, and only when a server result
        /// is non-null. Nothing here removes entries, so a region's list stays for the lifetime of
        /// this object.
        /// </summary>
        private readonly Dictionary<Int32, StoreList> _stores = new Dictionary<Int32, StoreList>();

        private IApplicationRepository _applicationRepository;
        private IDeviceRepository _deviceRepository;
        private ISettingsRepository _settingsRepository;

        private IAnalyticsService _analyticsService;
        private ICommunicationService _communicationService;
        private ILocationService _locationService;
        private ILoggingService _loggingService;
        private IPushNotificationService _pushNotificationService;
        private ISocialService _socialService;
        private IRateService _rateService;
        private ICartService _cartService;
        private IComparisonService _comparisonService;

        /// <summary>
        /// True while a device-session request is outstanding, so GetSession sends at most one at a
        /// time. ResponseSession clears it before checking for errors, so a failed reply still
        /// allows a retry.
        /// </summary>
        private Boolean _sessionInitializing;
        /// <summary>
        /// Set only on a first run, meaning no region was saved. It stays set until
        /// FirstSettingsUpdated tracks the first-setup analytics event, which therefore happens at
        /// most once per run.
        /// </summary>
        private Boolean _canFirstSetting;

        #endregion

        #region Constructor



        /// <summary>
        /// Copies the repositories and most services from platformLogic. The logging, cart and
        /// comparison services and the three controllers are created here instead. Nothing is
        /// initialized or connected until Initialize runs.
        /// </summary>
        public ApplicationLogic(IPlatformLogic platformLogic)
        {
            this._applicationRepository = platformLogic.ApplicationRepository;
            this._deviceRepository = platformLogic.DeviceRepository;
            this._settingsRepository = platformLogic.SettingsRepository;
            this._analyticsService = platformLogic.AnalyticsService;
            this._communicationService = platformLogic.CommunicationService;
            this._locationService = platformLogic.LocationService;
            this._loggingService = new UniversalLoggingService();
            this._pushNotificationService = platformLogic.PushNotificationService;
            this._socialService = platformLogic.SocialService;
            this._rateService = platformLogic.RateService;
            this._cartService = new UniversalCartService();
            this._comparisonService = new UniversalComparisonService();

            this.AnalyticsController = new UniversalAnalyticsController();
            this.CommunicationController = new UniversalCommunicationController();
            this.LoggingController = new UniversalLoggingController();
        }

        #endregion

        #region Public Factories

        /// <summary>
        /// Получить контроллер аналитики
        /// </summary>
        public IAnalyticsController AnalyticsController { get; private set; }

        /// <summary>
        /// Получить контроллер коммуникации
        /// </summary>
        public ICommunicationController CommunicationController { get; private set; }

        /// <summary>
        /// Получить контроллер логирования
        /// </summary>
        public ILoggingController LoggingController { get; private set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Получить сервис приложения
        /// </summary>
        public IApplicationRepository ApplicationRepository
        {
            get { return this._applicationRepository; }
        }

        /// <summary>
        /// Получить сервис устройства
        /// </summary>
        public IDeviceRepository DeviceRepository
        {
            get { return this._deviceRepository; }
        }

        /// <summary>
        /// Получить репозиторий настроек
        /// </summary>
        public ISettingsRepository SettingsRepository
        {
            get { return this._settingsRepository; }
        }

        /// <summary>
        /// Получить сервис аналитики
        /// </summary>
        public IAnalyticsService AnalyticsService
        {
            get { return this._analyticsService; }
        }

        /// <summary>
        /// Получить сервис коммуникационных протоколов
        /// </summary>
        public ICommunicationService CommunicationService
        {
            get { return this._communicationService; }
        }

        /// <summary>
        ///  Получить сервис геопозиционирования
        /// </summary>
        public ILocationService LocationService
        {
            get { return this._locationService; }
        }

        /// <summary>
        /// Получить сервис логирования
        /// </summary>
        public ILoggingService LoggingService
        {
            get { return this._loggingService; }
        }

        /// <summary>
        /// Получить сервис соц. сетей
        /// </summary>
        public ISocialService SocialService
        {
            get { return this._socialService; }
        }

        /// <summary>
        /// Получить сервис оценки приложения
        /// </summary>
        public IRateService RateService
        {
            get { return this._rateService; }
        }

        /// <summary>
        /// Получить сервис корзины
        /// </summary>
        public ICartService CartService
        {
            get { return this._cartService; }
        }

        /// <summary>
        /// Получить сервис списка сравнения
        /// </summary>
        public IComparisonService ComparisonService
        {
            get { return this._comparisonService; }
        }

        #endregion

        #region Public's Events

        /// <summary>
        /// Событие завершения инициализации, TRUE - первый запуск
        /// </summary>
        public event Action<Boolean> LogicInitialized;

        /// <summary>
        /// Событие, регион автоматически изменился
        /// </summary>
        public event Action<Int32?> UserRegionChanged;

        /// <summary>
        /// Событие, регион автоматически определен
        /// </summary>
        public event Action<Int32?> RegionDetected;

        /// <summary>
        /// Регион пользователя установлен
        /// </summary>
        public event Action UserCitySetted;

        /// <summary>
        /// Тригер при обновлении информации о пользователе
        /// </summary>
        public event Action UserInfoUdated;

        /// <summary>
        /// Тригер при обновлении информации о текущем авторизационном статусе пользователя
        /// </summary>
        public event Action AuthStatusUdated;

        #endregion

        #region Public Properties (Dynamics)

        public UserInfo UserInfo { get; private set; }

        /// <summary>
        /// Id выбранного региона
        /// </summary>
        public Int32? UserRegionId
        {
            get { return this.SettingsRepository.UserRegionId; }
        }

        /// <summary>
        /// Регион пользователя
        /// </summary>
        public RegionInfo UserRegion
        {
            get
            {
                // Returns null when no region list is loaded or no region is chosen. It also
                // returns null when the saved id is not in the list.
                if (this.SettingsRepository.Regions == null || !this.SettingsRepository.UserRegionId.HasValue)
                    return null;

                return this.SettingsRepository.Regions.FirstOrDefault(r => r.Id == this.SettingsRepository.UserRegionId.Value);
            }
        }

        /// <summary>
        /// Получить состояние авторизации
        /// </summary>
        public AuthorizationType AuthStatus
        {
            get
            {
                // The session key decides first. A null or empty key means None, whatever
                // AuthorizationType is stored. For example, after Logout clears the key, the
                // status stays None until ResponseSession stores a new device key.
                if (String.IsNullOrEmpty(this.SettingsRepository.SessionKey))
                    return AuthorizationType.None;

                if (this.SettingsRepository.AuthorizationType == AuthorizationType.User)
                    return AuthorizationType.User;

                // Any stored type other than User, as long as a key exists, counts as a device
                // session.
                return AuthorizationType.Device;
            }
        }

        /// <summary>
        /// Авторизован?
        /// </summary>
        public Boolean LoggedIn
        {
            get { return this.AuthStatus == AuthorizationType.User; }
        }

        /// <summary>
        /// Id пользователя (экивалент UserInfo.Id за исключением ошибок работы)
        /// </summary>
        public Int32? UserId
        {
            get
            {
                // Stays null until ResponseUserInfo or SetUserInfo supplies user info, so it can
                // be null even while LoggedIn is true.
                if (this.AuthStatus != AuthorizationType.User || this.UserInfo == null)
                    return null;

                return this.UserInfo.Id;
            }
        }

        #endregion

        #region Public Methods Initialization

        /// <summary>
        /// Инициализировать, конфигурация определится автоматически 
        /// </summary>
        public void Initialize()
        {
            // The order matters. Repositories must be initialized before services are connected to
            // them, services are connected before they are initialized, and controllers are
            // connected only to services that are already initialized. The event hooks come last.
            this.InitializeRepositories();
            this.ConnectRepositoriesToServices();
            this.InitializeServices();
            this.ConnectServicesToControllers();
            this.InitializeControllers();
            this.InitializeLogic();
        }

        private void InitializeRepositories()
        {
            this._applicationRepository.Initialize();
            this._deviceRepository.Initialize();
            this._settingsRepository.Initialize();
        }

        private void ConnectRepositoriesToServices()
        {
            // Only the analytics, communication and logging services receive all three
            // repositories. The others receive only the settings repository.
            this._analyticsService.Connect(this._applicationRepository, this._deviceRepository, this._settingsRepository);
            this._communicationService.Connect(this._applicationRepository, this._deviceRepository, this._settingsRepository);
            this._locationService.Connect(this._settingsRepository);
            this._loggingService.Connect(this._applicationRepository, this._deviceRepository, this._settingsRepository);
            this._pushNotificationService.Connect(this._settingsRepository);
            this._socialService.Connect(this._settingsRepository);
            this._rateService.Connect(this._settingsRepository);
            this._cartService.Connect(this._settingsRepository);
            this._comparisonService.Connect(this._settingsRepository);
        }

        private void InitializeServices()
        {
            this._analyticsService.Initialize();
            this._communicationService.Initialize();
            this._locationService.Initialize();
            this._loggingService.Initialize();
            this._pushNotificationService.Initialize();
            this._socialService.Initialize();
            this._rateService.Initialize();
            this._cartService.Initialize();
            this._comparisonService.Initialize();
        }

        private void ConnectServicesToControllers()
        {
            // Only these three services get a controller. The rest are used directly through the
            // properties.
            this.AnalyticsController.Connect(this._analyticsService);
            this.CommunicationController.Connect(this._communicationService);
            this.LoggingController.Connect(this._loggingService);
        }

        private void InitializeControllers()
        {
            this.AnalyticsController.Initialize();
            this.CommunicationController.Initialize();
            this.LoggingController.Initialize();
        }

        public void InitializeLogic()
        {
            // A change in location availability can complete the first-setup conditions, so
            // FirstSettingsUpdated is checked again.
            this.LocationService.AvailableChanged += this.FirstSettingsUpdated;
            // AuthStatus is derived from the session key, so any key change raises
            // AuthStatusUdated. This covers login, logout and a new device session.
            this.SettingsRepository.SessionKeyChanged += () =>
            {
                if (this.AuthStatusUdated != null)
                    this.AuthStatusUdated();
            };
        }

        public void FinishRunning()
        {
            // A first run is detected by the absence of a saved region. Without a session key, a
            // device session is requested; with one, user info is fetched for it. LogicInitialized
            // is raised right away, without waiting for either reply.
            this.LoggingController.Log.Trace();

            Boolean firstRun = !this.SettingsRepository.UserRegionId.HasValue;

            this._canFirstSetting = firstRun;

            // Only null counts as having no key here. An empty key takes the GetUserInfo path,
            // although AuthStatus treats it as None.
            if (this.SettingsRepository.SessionKey == null)
                this.GetSession();
            else
                this.CommunicationController.GetUserInfo(this.ResponseUserInfo);

            this.OnLogicInitialized(firstRun);

            if (!firstRun)
            {
                // For a returning user, UserRegionId has a value, which ActivateRegionMonitoring
                // relies on. The location is also compared against the previous fix to detect a
                // region change.
                this.BeginCheckUserCityChanged();

                if (this.SettingsRepository.RegionMonitorEnabled)
                    this.ActivateRegionMonitoring();
            }
            else
            {
                // On a first run, the monitoring flag is stored from the location service's
                // availability check, and the first launch is tracked.
                this.SettingsRepository.RegionMonitorEnabled = this.LocationService.CheckRegionMonitorAvailable(false);
                this.AnalyticsController.TrackFirstLaunch();
            }
        }

        public void DropUsesCountForRate()
        {
            this.RateService.DropCount();
        }

        #endregion

        #region Public Methods Regions

        public void BeginCheckUserCityChanged()
        {
            this.LoggingController.Log.Trace();

            // OnLocationDetected removes its own subscription, so it handles one update only. If
            // TryUpdateLocation returns false, the handler is called directly with null. It then
            // unsubscribes and returns without raising anything.
            this.LocationService.LocationUpdated += this.OnLocationDetected;

            if (!this.LocationService.TryUpdateLocation())
                this.OnLocationDetected(null);
        }

        public void BeginDetectCity()
        {
            this.LoggingController.Log.Trace();

            // Same one-shot pattern as BeginCheckUserCityChanged. Here, however, a failed update
            // still raises RegionDetected with null, provided a region list is loaded.
            this.LocationService.LocationUpdated += this.OnCityDetected;

            if (!this.LocationService.TryUpdateLocation())
                this.OnCityDetected(null);
        }

        #endregion

        #region Public Methods Authorization

        public void GetSession()
        {
            this.LoggingController.Log.Trace();

            // Drops repeated calls while a request is pending. The flag is reset only in
            // ResponseSession.
            if (this._sessionInitializing)
                return;
            this._sessionInitializing = true;

            this.CommunicationController.GetSessionForDevice(this.DeviceRepository.DeviceId, this.ResponseSession);
        }

        public void SetUserRegionId(Int32? userRegionId)
        {
            this.LoggingController.Log.Trace();

            // Saving a region can be the last missing first-setup condition, so
            // FirstSettingsUpdated is checked right after.
            this.SettingsRepository.UserRegionId = userRegionId;
            this.FirstSettingsUpdated();

            if (this.UserCitySetted != null)
                this.UserCitySetted();

            // Monitoring needs a region id. Clearing the region with null therefore never starts
            // it.
            if (this.SettingsRepository.RegionMonitorEnabled && userRegionId.HasValue)
                this.ActivateRegionMonitoring();
        }

        public void UpdateRegionList(List<RegionInfo> regionList)
        {
            this.LoggingController.Log.Trace();

            // A null list is ignored and the previous list is kept. An empty list is stored.
            if (regionList == null)
                return;

            this.SettingsRepository.Regions = regionList;
        }

        public void FirstSettingsUpdated()
        {
            // All three must hold: a first run still pending, location availability known (true or
            // false), and a region chosen. For example, on a first run the user picks a region
            // before availability is known, so this returns. When AvailableChanged later fires,
            // the event is tracked and the flag is cleared.
            if (!this._canFirstSetting || !this.LocationService.Available.HasValue || !this.SettingsRepository.UserRegionId.HasValue)
                return;
            this._canFirstSetting = false;

            this.AnalyticsController.TrackFirstSetup();
        }

        public void SetUserInfo(UserInfo userInfo)
        {
            // Replaces the user info without a server call and always raises UserInfoUdated, even
            // for null.
            this.UserInfo = userInfo;

            if (this.UserInfoUdated != null)
                this.UserInfoUdated();
        }

        public void Logout()
        {
            // Marks the stored type as Device and clears the key, so AuthStatus reads None until
            // GetSession's reply stores a new device key.
            this.SettingsRepository.AuthorizationType = AuthorizationType.Device;

            this.ChangeSessionKey(null);
            this.GetSession();
        }

        public void UserRegistered(String sessionKey)
        {
            this.LoggingController.Log.Trace();

            this.AnalyticsController.TrackRegistration();

            // A previous session is dropped on the server, and the reply is ignored, before the
            // new user key replaces it locally.
            if (this.SettingsRepository.SessionKey != null)
                this.CommunicationController.DropSession((r, s) => { });

            // The type is set before the key, so AuthStatus already reads User once the new key is
            // stored and listeners react to the change.
            this.SettingsRepository.AuthorizationType = AuthorizationType.User;
            this.ChangeSessionKey(sessionKey);
        }

        public void UserLoggedIn(String sessionKey)
        {
            this.LoggingController.Log.Trace();

            this.AnalyticsController.TrackLogin();

            if (this.SettingsRepository.SessionKey != null)
                this.CommunicationController.DropSession((r, s) => { });

            this.SettingsRepository.AuthorizationType = AuthorizationType.User;
            this.ChangeSessionKey(sessionKey);
        }

        #endregion

        #region Protected Methods Events

        protected virtual void OnLogicInitialized(Boolean firstRun)
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call.
            var handler = this.LogicInitialized;
            if (handler != null) handler(firstRun);
        }

        #endregion

        #region Private Methods Authorization

        /// <summary>
        /// Stores the key and drops any cached user info. UserInfoUdated is raised only if user
        /// info was present. For a non-null key, user info is then requested.
        /// </summary>
        private void ChangeSessionKey(String sessionKey)
        {
            this.LoggingController.Log.Trace();

            this.SettingsRepository.SessionKey = sessionKey;

            if (this.UserInfo != null)
            {
                this.UserInfo = null;

                if (this.UserInfoUdated != null)
                    this.UserInfoUdated();
            }

            if(sessionKey != null)
                this.CommunicationController.GetUserInfo(this.ResponseUserInfo);
        }

        private void ResponseSession(Response<Session> response, Object state)
        {
            this._sessionInitializing = false;

            // Server errors are raised as ProtocolErrorException inside the callback, after the
            // pending flag is cleared.
            if (response.Error != null)
                throw new ProtocolErrorException(ProtocolMethod.GetSessionForDevice, response.Error);

            // If a user logged in while this device request was pending, the device key is
            // discarded, so it never overwrites the user's key.
            if (this.AuthStatus != AuthorizationType.User)
            {
                this.SettingsRepository.AuthorizationType = AuthorizationType.Device;
                this.ChangeSessionKey(response.Result.SessionKey);
            }
        }

        private void ResponseUserInfo(Response<UserInfo> response, Object state)
        {
            this.LoggingController.Log.Trace();

            if (response.Error != null)
                throw new ProtocolErrorException(ProtocolMethod.GetUserInfo, response.Error);

            // The result is stored as received, even if null, and listeners are notified.
            this.UserInfo = response.Result;

            if (this.UserInfoUdated != null)
                this.UserInfoUdated();
        }

        #endregion

        #region Private Methods Events

        private void OnLocationDetected(Location loc)
        {
            this.LoggingController.Log.Trace();

            // One-shot handler: it unsubscribes on its first call, whatever the outcome.
            this.LocationService.LocationUpdated -= this.OnLocationDetected;

            // Without a location or a region list, no comparison is made and LastLocation stays
            // unchanged.
            if (loc == null || this.SettingsRepository.Regions == null)
                return;

            Location lastLocation = this.SettingsRepository.LastLocation;
            this.SettingsRepository.LastLocation = loc;

            // Compares the nearest region of the previous fix with that of the new fix. With no
            // previous fix, the saved region is used as the baseline. For example, if the saved
            // region is 5, the last fix is nearest to 5 and the new fix is nearest to 7,
            // UserRegionChanged(7) is raised. If the user had already chosen 7, nothing is raised.
            Int32? lastRegionId = lastLocation == null ? this.SettingsRepository.UserRegionId : this.LocationService.GetNearestRegion(lastLocation).Id;
            Int32 regionId = this.LocationService.GetNearestRegion(loc).Id;

            if (lastRegionId != regionId)
                if (this.UserRegionId != regionId && this.UserRegionChanged != null)
                    this.UserRegionChanged(regionId);
        }

        private void OnCityDetected(Location loc)
        {
            this.LoggingController.Log.Trace();

            this.LocationService.LocationUpdated -= this.OnCityDetected;

            // Returns without raising RegionDetected or storing the location when no region list
            // is loaded.
            if (this.SettingsRepository.Regions == null)
                return;

            if (loc != null)
                this.SettingsRepository.LastLocation = loc;

            // A null location yields a null region id, so listeners still learn that detection did
            // not succeed.
            Int32? regionId = loc == null ? null : (Int32?)this.LocationService.GetNearestRegion(loc).Id;

            if (this.RegionDetected != null)
                this.RegionDetected(regionId);
        }

        #endregion

        #region Public Stores

        /// <summary>
        /// Активировать отслеживание региона относительно магазинов
        /// </summary>
        public void ActivateRegionMonitoring(Action<Boolean> resultCallback = null)
        {
            // A no-op default, so callers may omit the callback and the code below can call it
            // unconditionally.
            if(resultCallback == null)
                resultCallback = result => { /* Empty callback */ };

            // Reads UserRegionId.Value, so a region must be set. This request goes straight to the
            // controller and bypasses the _stores cache. An error or a missing store list reports
            // false. Otherwise the location service receives the stores and reports the result
            // itself.
            this.CommunicationController.GetStores(this.UserRegionId.Value, (response, state) =>
            {
                if(response.Error != null || response.Result == null || response.Result.Stores == null)
                {
                    resultCallback(false);
                    return;
                }

                this.LocationService.StartRegionMonitor(response.Result.Stores, resultCallback);
            });
        }

        /// <summary>
        /// Запросить список магазинов
        /// </summary>
        /// <param name="regionId">ID региона</param>
        /// <param name="callback">Обратный вызов после получения списка магазинов</param>
        /// <param name="state">Пользовательское состояние, передаваемое в обратный вызов</param>
        /// <returns>(<b>IRequestAsyncHandle</b>) - если второй запрос асинхронного обработчика был успешно размещен. null в противном случае (например, результаты были переданы из кэша)</returns>
        public IRequestAsyncHandle GetStores(Int32 regionId, RequestCallback<StoreList> callback, Object state = null)
		{
            this.LoggingController.Log.Trace();

            var response = new StoreList();
            // On a cache hit, the callback runs synchronously with the cached list and the
            // caller's state, and null is returned because no request was placed.
            if (this._stores.TryGetValue(regionId, out response))
            {
                callback(new Response<StoreList> { Result = response }, state);
                return null;
            }
            else return this.CommunicationController.GetStores(regionId, (result, state2) =>
            {
                // Only non-null results are cached, so a failed region is fetched again on the
                // next call. The callback still receives every response, including errors, with
                // the state passed through the request.
                if (result.Result != null)
                    this._stores[regionId] = result.Result;
                callback(result, state2);
            }, state);
        }

        #endregion
    }
}
