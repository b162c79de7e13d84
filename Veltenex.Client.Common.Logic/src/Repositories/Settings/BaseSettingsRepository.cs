/*
 * Keeps the app's settings behind typed properties. Each property becomes calls on abstract get
 * and set primitives, keyed by string, that a platform subclass implements over its own storage.
 * Most user values are read from storage once and cached in a field, with null or a sentinel
 * meaning not loaded yet. Setters update the field and storage together, and four of them then
 * raise change events. Fixed configuration values come from constants and are never stored. Search
 * history is kept to the most recent distinct requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using RegionInfo = Veltenex.Client.Common.Logic.Services.Communication.Protocol.RegionInfo;

namespace Veltenex.Client.Common.Logic.Repositories.Settings
{
    /// <summary>
    /// Репозиторий для хранения данных о настройках приложения.
    /// </summary>
    public abstract class BaseSettingsRepository : ISettingsRepository
    {
        #region Constants (Private)

        /// <summary>
        /// Fixed values returned by properties below. None of them is read from or written to
        /// storage.
        /// </summary>
        private const string DefaultApplicationNameForLogging = "Veltenex";

        private const int DefaultProtocolVersion = 1;

        /// <summary>
        /// Storage keys. Saved values are found only by these exact strings, so renaming a key
        /// leaves earlier saved values unreachable, and the property behaves as if nothing were
        /// stored.
        /// </summary>
        private const string AuthorizationTypeSettingKey = "AuthorizationType";
        private const string LastLocationSettingKey = "LastLocation";
        private const string RegionsSettingKey = "Regions";
        /// <summary>
        /// Flag key paired with UserRegionsIdSettingKey, because an int slot alone cannot record
        /// that no region was chosen.
        /// </summary>
        private const string HasUserRegionsIdSettingKey = "HasUserRegionsId";
        private const string UserRegionsIdSettingKey = "UserRegionsId";
        private const string ServerUrlSettingKey = "ServerUrl";
        private const string SessionKeySettingKey = "SessionKey";
        private const string PushNotificationSettingKey = "PushNotification";

        private const string DefaultVkontakteScope = "wall";

        private const string DefaultTwitterCallbackUrl = "http://stampsy.com";

        private const string SearchRequestSettingsKey = "SearchRequestList";
        /// <summary>
        /// Upper bound on the search history. AddSearchRequest drops the oldest entries beyond it.
        /// </summary>
        private const int SearchRequestsMaximumCount = 5;

        private const uint DefaultDaysUntilRate = 0;
        private const uint DefaultUsesUntilRate = 3;
        private const uint DefaultRateRemindPeriod = 0;

        private const int DefaultRegionMonitorRadius = 500;

        /// <summary>
        /// ShoppingCart and Basket use different keys, so the dictionary cart and the product list
        /// are stored separately and never reflect each other.
        /// </summary>
        private const string ShoppingCartSettingsKey = "ShoppingCartKey";

        private const string ComparisonSettingKey = "ComparingProducts";
        private const string CustomerSettingKey = "Customer";
        private const string PhoneNumberSettingKey = "PhoneNumber";
        private const string EmailSettingKey = "Email";
        private const string MonitoringShopsSettingKey = "MonitoringShops";

        private const string RegionMonitorEnabledSettingKey = "RegionMonitorEnabled";

        private const string ProductOfTheDaySettingKey = "ProductOfTheDay";
        private const string RadarNotifyTimeSettingKey = "RadarNotifyTime";
        /// <summary>
        /// Shared by the getter and setter of LastRadarNotifyTime. T and Z are literal characters,
        /// and the F digits omit trailing zeros of the fraction. Changing this format makes earlier
        /// stored times fail to parse, and the getter then returns DateTime.MinValue for them.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd\\THH:mm:ss.FFFFFFF\\Z";

        // Корзина
        private const string BasketSettingKey = "Basket";
        private const int MaximumProductCountToBuy = 99;

        #region Default Settings

        private const string DefaultFacebookClientId = "YOUR_FACEBOOK_CLIENT_ID";
        private const string DefaultVkontakteClientId = "YOUR_VKONTAKTE_CLIENT_ID";
        private const string DefaultVkontakteClientSecret = "YOUR_VKONTAKTE_CLIENT_SECRET";
        private const string DefaultTwitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
        private const string DefaultTwitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
        private const string DefaultServerUrl = "http://api.store.example/";
        private const string DefaultAnalyticsTrackingId = "YOUR_ANALYTICS_TRACKING_ID";
        private const string DefaultApplicationIdForNetwork = "TI[Live]";
        private const int DefaultNetworkTimeout = 30000;

        #endregion

        #endregion

        #region Fields (Private)

        /// <summary>
        /// Cache fields: null means not loaded from storage yet. Each getter reads storage on first
        /// use and reuses the field afterwards. A value that loads as null stays null and is read
        /// again next time.
        /// </summary>
        private AuthorizationType? _authorizationType;
        private Location _lastLocation;
        private List<RegionInfo> _regions;
        /// <summary>
        /// Null means two things at once: not loaded, and no region chosen. When no region is
        /// chosen, the getter therefore checks the stored flag on every read.
        /// </summary>
        private int? _userRegionId;
        private string _serverUrl;
        private string _sessionKey;
        private string _pushNotificationToken;

        private string _customer;
        private string _phoneNumber;
        private string _email;

        private string _monitoringShops;
        private bool? _regionMonitorEnabled;

        /// <summary>
        /// DateTime.MinValue marks not loaded. It is also what the getter returns when nothing
        /// valid is stored.
        /// </summary>
        private DateTime _lastRadarNotifyTime = DateTime.MinValue;

        /// <summary>
        /// Basket is the only collection cached here. ShoppingCart, ComparingProducts and
        /// SearchRequests go to storage on every access.
        /// </summary>
        private List<ProductDetails> _basket;
        
        private ProductInfo _lastProductOfTheDay;

        #endregion

        #region Events

        /// <summary>
        /// Произошло изменение типа авторизации.
        /// </summary>
        public event Action AuthorizationTypeChanged;

        /// <summary>
        /// Произошло изменение последней известной позиции пользователя.
        /// </summary>
        public event Action LastLocationChanged;

        /// <summary>
        /// Произошло изменение URL-сервера.
        /// </summary>
        public event Action ServerUrlChanged;

        /// <summary>
        /// Произошло изменение ключа сессии.
        /// </summary>
        public event Action SessionKeyChanged; 

        #endregion

        #region Methods (Protected, Abstract)

        /// <summary>
        /// Storage primitives for a platform subclass. Every property below reads and writes only
        /// through these, using the string keys above.
        /// </summary>
        protected abstract bool GetBoolValue(string key);

        protected abstract void SetBoolValue(string key, bool value);

        protected abstract int GetIntValue(string key);

        protected abstract void SetIntValue(string key, int value);

        protected abstract string GetStringValue(string key);

        protected abstract void SetStringValue(string key, string value);

        protected abstract T GetObjectValue<T>(string key);

        protected abstract void SetObjectValue(string key, object value);

        /// <summary>
        /// Called only by the ServerUrl setter in this class.
        /// </summary>
        protected abstract void ClearValues();

        /// <summary>
        /// Called by ClearSearchRequests.
        /// </summary>
        protected abstract void RemoveValue(string key);

        #endregion

        #region Properties (Public)

        /// <summary>
        /// Id проекта для аналитики.
        /// </summary>
        public string AnalyticsTrackingId
        {
            // These properties are not virtual and ignore storage. A subclass cannot change these
            // values by overriding, and every instance returns the same constants.
            get { return DefaultAnalyticsTrackingId; }
        }

        /// <summary>
        /// Id приложения для использования в сети.
        /// </summary>
        public string ApplicationIdForNetwork
        {
            get { return DefaultApplicationIdForNetwork; }
        }

        /// <summary>
        /// Название приложения для логгирования.
        /// </summary>
        public string ApplicationNameForLogging
        {
            get { return DefaultApplicationNameForLogging; }
        }

        /// <summary>
        /// Тип авторизации.
        /// </summary>
        public AuthorizationType AuthorizationType
        {
            get
            {
                // Reads storage only on first access. The stored int is cast to the enum with no
                // range check, so any stored number becomes an AuthorizationType value.
                if (_authorizationType == null)
                    _authorizationType = (AuthorizationType) GetIntValue(AuthorizationTypeSettingKey);

                return _authorizationType.Value;
            }
            set
            {
                // Order is cache, then storage, then event, so handlers that read
                // AuthorizationType see the new value. The event fires even when the value has not
                // changed.
                _authorizationType = value;
                SetIntValue(AuthorizationTypeSettingKey, (int) value);

                OnAuthorizationTypeChanged();
            }
        }

        /// <summary>
        /// Последняя известная позиция пользователя.
        /// </summary>
        public Location LastLocation
        {
            // A null stored location is not cached, so storage is read on each get until a
            // location is set.
            get { return _lastLocation ?? (_lastLocation = GetObjectValue<Location>(LastLocationSettingKey)); }
            set
            {
                _lastLocation = value;
                // The event is raised only after both the field and storage hold the new location.
                SetObjectValue(LastLocationSettingKey, value);

                OnLastLocationChanged();
            }
        }

        /// <summary>
        /// Список доступных регионов.
        /// </summary>
        public List<RegionInfo> Regions
        {
            // The getter hands out the cached list itself. Changes made to it stay in memory only,
            // until a list is assigned through the setter, which writes storage.
            get { return _regions ?? (_regions = GetObjectValue<List<RegionInfo>>(RegionsSettingKey)); }
            set
            {
                _regions = value;
                SetObjectValue(RegionsSettingKey, value);
            }
        }

        /// <summary>
        /// Id региона, выбранного пользователем.
        /// </summary>
        public int? UserRegionId
        {
            get
            {
                if (_userRegionId == null)
                {
                    // The flag decides whether the int slot means anything. Without it, a region
                    // id left in storage after clearing would be returned.
                    if (GetBoolValue(HasUserRegionsIdSettingKey))
                        _userRegionId = GetIntValue(UserRegionsIdSettingKey);
                    else
                        _userRegionId = null;
                }

                return _userRegionId;
            }
            set
            {
                _userRegionId = value;

                // For null, only the flag is cleared. The old id stays in storage but is ignored,
                // because the getter checks the flag first.
                if (value != null)
                    SetIntValue(UserRegionsIdSettingKey, value.Value);

                SetBoolValue(HasUserRegionsIdSettingKey, value != null);
            }
        }

        /// <summary>
        /// Значение сетевого таймаута.
        /// </summary>
        public int NetworkTimeout
        {
            get { return DefaultNetworkTimeout; }
        }

        /// <summary>
        /// URL сервера.
        /// </summary>
        public string ServerUrl
        {
            get
            {
                // Fallback chain: cached field, then stored string, then DefaultServerUrl. The
                // default is cached but not written to storage, so storage stays empty until the
                // setter runs.
                if (_serverUrl == null)
                    _serverUrl = GetStringValue(ServerUrlSettingKey);

                if (_serverUrl == null)
                    _serverUrl = DefaultServerUrl;

                return _serverUrl;
            }

            set
            {
                // Runs before the new URL is stored, so the URL written next is kept whatever
                // ClearValues removes. The cache fields are reset with it, so getters read storage again.
                ClearValues();
                _authorizationType = null;
                _lastLocation = null;
                _regions = null;
                _userRegionId = null;
                _sessionKey = _pushNotificationToken = _customer = _phoneNumber = _email = _monitoringShops = null;
                _regionMonitorEnabled = null;
                _lastRadarNotifyTime = DateTime.MinValue;
                _basket = null;
                _lastProductOfTheDay = null;

                _serverUrl = value;
                SetStringValue(ServerUrlSettingKey, value);

                // Raised after the new URL is cached and stored, so handlers reading ServerUrl get
                // the new value.
                OnServerUrlChanged();
            }
        }

        /// <summary>
        /// Версия протокола, использующегося в приложении.
        /// </summary>
        public int ProtocolVersion
        {
            get { return DefaultProtocolVersion; }
        }

        /// <summary>
        /// Ключ текущей сессии.
        /// </summary>
        public string SessionKey
        {
            // A null stored key is not cached, so storage is read on each get until a key is set.
            // A setter call with null has the same effect.
            get { return _sessionKey ?? (_sessionKey = GetStringValue(SessionKeySettingKey)); }
            set
            {
                _sessionKey = value;
                SetStringValue(SessionKeySettingKey, value);

                // Raised after both writes. As with the other change events, it fires even when
                // the key is the same as before.
                OnSessionKeyChanged();
            }
        }

        /// <summary>
        /// Токен для регистрации приложения для получения push-уведомлений.
        /// </summary>
        public string PushNotificationToken
        {
            get { return _pushNotificationToken ?? (_pushNotificationToken = GetStringValue(PushNotificationSettingKey)); }
            set
            {
                _pushNotificationToken = value;
                SetStringValue(PushNotificationSettingKey, value);
            }
        }

        /// <summary>
        /// Id приложения для авторизации через Facebook.
        /// </summary>
        public string FacebookClientId
        {
            get { return DefaultFacebookClientId; }
        }

        /// <summary>
        /// Id приложения для авторизации через Вконтакте.
        /// </summary>
        public string VkontakteClientId
        {
            get { return DefaultVkontakteClientId; }
        }

        /// <summary>
        /// Secret приложения для авторизации через Вконтакте.
        /// </summary>
        public string VkontakteClientSecret
        {
            get { return DefaultVkontakteClientSecret; }
        }

        /// <summary>
        /// Scope для авторизации через Вконтакте.
        /// </summary>
        public string VkontakteScope
        {
            get { return DefaultVkontakteScope; }
        }

        /// <summary>
        /// Consumer key для авторизации через Twitter.
        /// </summary>
        public string TwitterConsumerKey
        {
            get { return DefaultTwitterConsumerKey; }
        }

        /// <summary>
        /// Consumer secret для авторизации через Twitter.
        /// </summary>
        public string TwitterConsumerSecret
        {
            get { return DefaultTwitterConsumerSecret; }
        }

        /// <summary>
        /// Ссылка, на которую будут перенаправлены после авторизации.
        /// </summary>
        public string TwitterCallbackUrl
        {
            get { return DefaultTwitterCallbackUrl; }
        }

        public Dictionary<int, int> ShoppingCart 
        {
            get 
            {
                // No cache field here, so storage is read on every access. Changes to the returned
                // dictionary are saved only by assigning it back through the setter.
                var shoppingCart = GetObjectValue<Dictionary<int, int>>(ShoppingCartSettingsKey);

                if (shoppingCart == null)
                    shoppingCart = new Dictionary<int, int>();

                return shoppingCart;
            }
            set { SetObjectValue(ShoppingCartSettingsKey, value);}
        }

        public HashSet<int> ComparingProducts
        {
            get
            {
                // Unlike ShoppingCart, there is no default, so callers must handle null when
                // nothing is stored.
                return GetObjectValue<HashSet<int>>(ComparisonSettingKey);
            }
            set
            {
                SetObjectValue(ComparisonSettingKey, value);
            }
        }

        /// <summary>
        /// Список последний запросов, по которым осуществлялся поиск.
        /// </summary>
        public List<string> SearchRequests
        { 
            get
            {
                return GetObjectValue<List<string>>(SearchRequestSettingsKey);
            }

            // Private, so only AddSearchRequest writes the history. ClearSearchRequests removes
            // the key instead.
            private set
            {
                SetObjectValue(SearchRequestSettingsKey, value);
            }
        }

        /// <summary>
        /// Количество дней до предложения пользователю оценить работу приложения.
        /// </summary>
        public uint DaysUntilRate
        {
            get { return DefaultDaysUntilRate; }
        }

        /// <summary>
        /// Количество запусков приложения до предложения пользователю оценить работу приложения.
        /// </summary>
        public uint UsesUntilRate
        {
            get { return DefaultUsesUntilRate; }
        }

        /// <summary>
        /// Количество дней до следующего (после отказа пользователя) предложения оценить приложение.
        /// </summary>
        public uint RateRemindPeriod
        {
            get { return DefaultRateRemindPeriod; }
        }

        /// <summary>
        /// Выбранный пользователем род занятий.
        /// </summary>
        public string Customer
        {
            // Same lazy pattern as SessionKey, without an event. PhoneNumber, Email,
            // LastProductOfTheDay and MonitoringShops below work the same way.
            get { return _customer ?? (_customer = GetStringValue(CustomerSettingKey)); }
            set
            {
                _customer = value;
                SetStringValue(CustomerSettingKey, value);
            }
        }

        /// <summary>
        /// Телефон, указанный пользователем.
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber ?? (_phoneNumber = GetStringValue(PhoneNumberSettingKey)); }
            set
            {
                _phoneNumber = value;
                SetStringValue(PhoneNumberSettingKey, value);
            }
        }

        /// <summary>
        /// Электронная почта, указанная пользователем.
        /// </summary>
        public string Email
        {
            get { return _email ?? (_email = GetStringValue(EmailSettingKey)); }
            set
            {
                _email = value;
                SetStringValue(EmailSettingKey, value);
            }
        }

        /// <summary>
        /// Интересующий пользователя продукт дня.
        /// </summary>
        public ProductInfo LastProductOfTheDay 
        {
            get { return _lastProductOfTheDay ?? (_lastProductOfTheDay = GetObjectValue<ProductInfo>(ProductOfTheDaySettingKey)); }
            set
            {
                _lastProductOfTheDay = value;
                SetObjectValue(ProductOfTheDaySettingKey, value);
            }
        }

        /// <summary>
        /// Последнее время показа уведомления при нахождении в магазине.
        /// </summary>
        public DateTime LastRadarNotifyTime
        {
            get
            {
                // MinValue also means not loaded. While nothing valid is stored, every read goes
                // back to storage and parses again.
                if (_lastRadarNotifyTime == DateTime.MinValue)
                {
                    var time = GetStringValue(RadarNotifyTimeSettingKey);
                    // Parses with the invariant culture and the same TimeFormat as the setter.
                    // AssumeUniversal with AdjustToUniversal yields a UTC DateTime for the literal
                    // Z text.
                    if (time == null ||
                        !DateTime.TryParseExact(time,
                            TimeFormat,
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                            out _lastRadarNotifyTime))
                    {
                        // A missing string and a string that fails to parse both end here with
                        // MinValue.
                        _lastRadarNotifyTime = DateTime.MinValue;
                    }
                }

                return _lastRadarNotifyTime;
            }
            set
            {
                _lastRadarNotifyTime = value;
                // The cache keeps the value as given, while storage gets UTC text. For example, a
                // local 14:00 three hours ahead of UTC is stored as 11:00 and reads back as 11:00
                // UTC in a new instance. ToUniversalTime treats a value of unspecified kind as
                // local.
                SetStringValue(RadarNotifyTimeSettingKey, value.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Fixed values, not stored and not used anywhere else in this class.
        /// </summary>
        public double RadarNotifyMinimalInterval
        {
            get { return 6; }
        }

        public int RadarNotifyMinimalHour
        {
            get { return 9; }
        }

        public int RadarNotifyMaximalHour
        {
            get { return 20; }
        }

        /// <summary>
        /// Магазины, в которых пользователь хочет получать уведомления о нахождении в магазине.
        /// </summary>         
        public string MonitoringShops
        {
            get { return _monitoringShops ?? (_monitoringShops = GetStringValue(MonitoringShopsSettingKey)); }
            set
            {
                _monitoringShops = value;
                SetStringValue(MonitoringShopsSettingKey, value);
            }
        }

        /// <summary>
        /// Включено ли получение уведомлений о нахождении в магазине.
        /// </summary> 
        public bool RegionMonitorEnabled 
        {
            // ?? binds more loosely than .Value, so .Value applies only to the freshly loaded
            // result. A stored false is cached just like true, because the field is a nullable
            // bool.
            get { return _regionMonitorEnabled ?? (_regionMonitorEnabled = GetBoolValue(RegionMonitorEnabledSettingKey)).Value; }
            set
            {
                _regionMonitorEnabled = value;
                SetBoolValue(RegionMonitorEnabledSettingKey, value);
            }
        }
        
        /// <summary>
        /// Максимально возможное количество товара 1 наименования,
        /// для покупки.
        /// </summary>        
        public int MaxProductCount
        {
            get { return MaximumProductCountToBuy; }
        }

        /// <summary>
        /// Радиус поиска магазинов, в которых нужно отслеживать приближение пользователя.
        /// </summary> 
        public int RegionMonitorRadius
        {
            get { return DefaultRegionMonitorRadius; }
        }

        /// <summary>
        /// Товары, добавленные пользователем в корзину.
        /// </summary> 
        public List<ProductDetails> Basket
        {
            // A missing basket becomes a new empty list that is cached but not stored. Items added
            // to the returned list persist only when Basket is assigned.
            get { return _basket ?? (_basket = GetObjectValue<List<ProductDetails>>(BasketSettingKey) ?? new List<ProductDetails>()); }
            set
            {
                _basket = value;
                SetObjectValue(BasketSettingKey, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Добавляет запрос, информация по которому была запрошена пользователем.
        /// </summary>
        /// <param name="request">запрос просмотренный пользователем</param>
        public void AddSearchRequest(string request)
        {
            // Starts from the stored list, or from an empty one when no history exists yet.
            var requests = SearchRequests ?? new List<string>();
            // A repeated request is neither added again nor moved to the end. In either case the
            // list is written back at the end.
            if (!requests.Contains(request))
            {
                requests.Add(request);

                // обрезаем массив, если он набрал слишком большой размер
                if (requests.Count > SearchRequestsMaximumCount)
                {
                    // Removes entries from the front, where the oldest requests sit. With five
                    // stored, adding a sixth makes Count 6 and startIndex 1, so the first entry is
                    // dropped and the five newest remain.
                    var startIndex = requests.Count - SearchRequestsMaximumCount;
                    requests.RemoveRange(0, startIndex);
                }
            }
            SearchRequests = requests;
        }

        /// <summary>
        /// Очищает историю поиска запросов.
        /// </summary>
        public void ClearSearchRequests()
        {
            // There is no cache to reset, because SearchRequests reads storage on each access, so
            // the next read already sees the removal.
            RemoveValue(SearchRequestSettingsKey);
        }

        /// <summary>
        /// Инициализирует репозиторий.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #endregion

        #region Methods (On)

        /// <summary>
        /// Вызывается при изменении типа авторизации.
        /// </summary>
        protected virtual void OnAuthorizationTypeChanged()
        {
            // The null check skips raising when nothing is subscribed. Handlers run synchronously
            // inside the property setter that changed the value, and the three methods below
            // behave the same.
            if (AuthorizationTypeChanged != null)
                AuthorizationTypeChanged();
        }

        /// <summary>
        /// Вызывается при изменении последней известной позиции пользователя.
        /// </summary>
        protected virtual void OnLastLocationChanged()
        {
            if (LastLocationChanged != null)
                LastLocationChanged();
        }

        /// <summary>
        /// Вызывается при изменении URL-сервера.
        /// </summary>
        protected virtual void OnServerUrlChanged()
        {
            if (ServerUrlChanged != null)
                ServerUrlChanged();
        }

        /// <summary>
        /// Вызывается при изменении ключа сессии.
        /// </summary>
        protected virtual void OnSessionKeyChanged()
        {
            if (SessionKeyChanged != null)
                SessionKeyChanged();
        }
        #endregion
    }
}
