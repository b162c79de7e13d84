/*
 * Turns calls for each app screen and user action into analytics records sent through an
 * IAnalyticsService. Connect stores the service in a shared field, and the tracking methods use
 * that field, so Connect must run before any Track call that records something. Each public method
 * may first add dimensions such as user id, product or price. It then calls one of two helpers:
 * TrackEvent sends an event under a fixed category and label with the given action name, and
 * TrackViewEvent sends that same event and then a screen view. Only the action string changes
 * between calls, and it always comes from the private constants.
 */
using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Analytics.Indices;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Controllers.Analytics
{
    /// <summary>
    /// Abstract base that implements IAnalyticsController and holds all of the tracking logic.
    /// Initialize is the only virtual member, so it is the only thing a subclass can override.
    /// </summary>
    public abstract class BaseAnalyticsController : IAnalyticsController
    {
        /*  Event Category    — группа, произошедшее событие принадлежит
            [e.g. «Игровое видео», «Обратная связь» или «Видео с e-Commerce»].
            Event Action      — действие, тип события
            [e.g. «Воспроизведение», «Пауза», «Перемотка назад», «Закрыть» или «Покупка»].
            Event Label       — необязательный параметр.
                              — дополнительное атрибутирование, помогающее вычленить группу
                              для последующего анализа.
                              [e.g. «Название видео», «Текст для фидбека»].
            Event value       — числовой аналог параметра Label.
            В приведённых выше примерах Event value не отслеживается, что является явным упущением.
            Он может быть применен для сегментирования пользователей.
            Например, подсчет того, какая доля пользователей дошла в просмотре видео до определённой
            секунды (или другом столкновении с внутренней системой сайта, которая может выступать
            в качестве отдельной единицы, от пола до определённой величины).
        */

        #region Константы

        // Event Category
        private const string StandardEventCategory = "Стандартная категория";

        // Event Label
        private const string StandardEventLabel = "Стандартный ярлык";

        // Event Action
        private const string DebugEvent = "Тестовое событие";
        /// <summary>
        /// Screen constants like this one go to TrackViewEvent and serve as both the event action
        /// and the view name. Action constants such as Registration or Bet go only to TrackEvent.
        /// </summary>
        private const string DebugViewEvent = "Форма отладки аналитики";
        private const string CitySelectScreen = "Форма №3 Выбор города";
        private const string SettingScreen = "Форма №11 Настройки";
        private const string LoginSelectScreen = "Форма №2. Выбор входа";
        private const string SalesScreen = "Форма №5. Акции";
        private const string SidebarScreen = "Форма №1. Боковая панель";
        private const string Registration = "Регистрация пользователя";
        private const string Login = "Вход пользователя";
        private const string RegistrationScreen = "Форма №2.1 Регистрация";
        private const string LoginScreen = "Форма №2.2 Вход";
        
        private const string ProductInfoScreen = "Форма №10.3 Товара";
        private const string AuctionScreen = "Форма №5.2 Аукцион";
        private const string ProductSetScreen = "Форма №8.1 Набор товаров";
        
        /// <summary>
        /// Each pairing below has a screen constant, used by one method through TrackViewEvent, and
        /// an action constant, used by another method through TrackEvent.
        /// </summary>
        private const string BetScreen = "Форма № 5.2.1 Сделать ставку";
        private const string Bet = "Ставка на аукционе";

        private const string FastBuyScreen = "Форма № 7.1 Быстрая покупка";
        private const string FastBuy = "Быстрая покупка";

        private const string BuyScreen = "Форма №7 Корзина";
        private const string PlaceOrder = "Оформление заказа";

        private const string OrderInfoScreen = "Форма 4.1 Просмотр заказа";
        private const string RetryOrder = "Повтор заказа";
        private const string CancelOrder = "Отмена заказа";

        private const string MyOrdersScreen = "Форма №4 Мои заказы";
        private const string ShopsScreen = "Форма №6 Адреса магазинов";
        private const string SelectDeliveryScreen = "Форма №7.4 Выбор доставки";
        private const string SelectBillingScreen = "Форма №7.7 Выбор способа оплаты";
        private const string NewAddressScreen = "Форма №7.4.2 Новый адрес доставки";
        private const string SocialScreen = "Форма №5.1.1 Социальные сети";
        private const string Share = "Отправка в социальную сеть";

        private const string AuctionRules = "Форма №5.2.2 Правила аукциона";
        private const string CatalogScreen = "Форма №10. Каталог товаров";
        private const string CategoriesScreen = "Форма №10.1. Категории товаров";
        private const string ProductListScreen = "Форма №10.2. Товары";

        private const string SpecificationsScreen = "Форма №10.4. Характеристики";
        private const string ReviewsScreen = "Форма №10.5. Отзывы";
        private const string AddReviewScreen = "Форма №10.6. Оставить отзывы";

        private const string SearchScreen = "Форма №9. Поиск";
        private const string SearchCodeScreen = "Форма №9.1. Поиск по штрихкоду";

        private const string CompareScreen = "Форма №12. Сравнение товаров";

        #endregion

        /// <summary>
        /// Set only by Connect and null until then. It is protected, so subclasses reach the same
        /// service. Every Track method that records anything dereferences it, so calling one before
        /// Connect throws NullReferenceException.
        /// </summary>
        protected IAnalyticsService _analyticsService;

        /// <summary>
        /// Replaces any service passed earlier, and later calls go to the new one. There is no null
        /// check, so passing null puts the controller back in its state before Connect.
        /// </summary>
        public void Connect(IAnalyticsService analyticsService)
        {
            _analyticsService = analyticsService;
        }

        /// <summary>
        /// Empty here and not called anywhere in this class; it is the hook for subclasses.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// TrackDebugEvent sends only an event, while TrackDebugViewEvent below sends an event plus
        /// a view.
        /// </summary>
        public void TrackDebugEvent()
        {
            TrackEvent(DebugEvent);
        }

        public void TrackDebugViewEvent()
        {
            TrackViewEvent(DebugViewEvent);
        }

        public void TrackCitySelectScreen(int? userId)
        {
            // A null userId only skips the dimension; the screen is still tracked. For example,
            // userId 42 adds the dimension "42" through int.ToString. This class never removes
            // dimensions, so whether an earlier user id stays attached is up to the service.
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }

            TrackViewEvent(CitySelectScreen);
        }
        
        public void TrackFirstLaunch()
        {
        }
        
        public void TrackFirstSetup()
        {
        }
        
        public void TrackLaunch()
        {
        }

        /// <summary>
        /// Uses the same optional user id step as TrackCitySelectScreen before recording the view.
        /// </summary>
        public void TrackSidebarScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }

            TrackViewEvent(SidebarScreen);
        }
        
        public void TrackSalesScreen()
        {
            TrackViewEvent(SalesScreen);
        }
        
        public void TrackLoginSelectScreen()
        {
            TrackViewEvent(LoginSelectScreen);
        }

        /// <summary>
        /// Registration and Login record events only. Their screens are tracked by the separate
        /// Screen methods, which also add a view.
        /// </summary>
        public void TrackRegistration()
        {
            TrackEvent(Registration);
        }
        
        public void TrackRegistrationScreen()
        {
            TrackViewEvent(RegistrationScreen);
        }
        
        public void TrackLogin()
        {
            TrackEvent(Login);
        }
        
        public void TrackLoginScreen()
        {
            TrackViewEvent(LoginScreen);
        }

        public void TrackProductInfoScreen(int? userId, string product, string action)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }

            // Product and action are added unconditionally, even when null; only userId is
            // checked.
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Action, action);

            TrackViewEvent(ProductInfoScreen);
        }

        /// <summary>
        /// Product and auction are added without null checks, and then the screen is recorded as an
        /// event plus a view.
        /// </summary>
        public void TrackAuctionScreen(int? userId, string product, string auction)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }

            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Auction, auction);

            TrackViewEvent(AuctionScreen);
        }
        
        public void TrackProductSetScreen(int? userId, string productSet)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }

            _analyticsService.AddDimension(AnalyticsDimensionIndex.Auction, productSet);

            TrackViewEvent(ProductSetScreen);
        }
        
        public void TrackBetScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(BetScreen);
        }
        
        /// <summary>
        /// Unlike TrackBetScreen, this records an event only, with no view. It adds product and
        /// auction first.
        /// </summary>
        public void TrackBet(int? userId, string product, string auction)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }

            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Auction, auction);

            TrackEvent(Bet);
        }
        
        public void TrackFastBuyScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(FastBuyScreen);
        }

        /// <summary>
        /// Takes no user id. All four values arrive as strings formatted by the caller and are
        /// forwarded unchanged; for example, price "199.90" and count "2".
        /// </summary>
        public void TrackFastBuy(string product, string action, string price, string count)
        {
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Action, action);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Price, price);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductCount, count);

            TrackEvent(FastBuy);
        }
        
        public void TrackBuyScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(BuyScreen);
        }
        
        /// <summary>
        /// The five order-level dimensions are always added. The address dimensions depend on
        /// address being non-null.
        /// </summary>
        public void TrackPlaceOrder(string productName, string price, string count, string shippingMethod, string billingMethod, LooseAddress address)
        {
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, productName);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Price, price);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductCount, count);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ShippingMethod, shippingMethod);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.BillingMethod, billingMethod);

            // A null address skips all four shipping address dimensions, but the order event is
            // still sent. Null fields inside a non-null address are passed through as they are.
            if (address != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.ShippingCity, address.City);
                _analyticsService.AddDimension(AnalyticsDimensionIndex.ShippingStreet, address.Street);
                _analyticsService.AddDimension(AnalyticsDimensionIndex.ShippingHouse, address.HouseNumber);
                _analyticsService.AddDimension(AnalyticsDimensionIndex.ShippingFlat, address.FlatNumber);
            }

            TrackEvent(PlaceOrder);
        }
        
        public void TrackOrderInfoScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(OrderInfoScreen);
        }
        
        /// <summary>
        /// Adds the same five dimensions as TrackRetryOrder; the two differ only in the action name
        /// they send.
        /// </summary>
        public void TrackCancelOrder(string product, string price, string count, string discount, string city)
        {
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Price, price);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductCount, count);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Discount, discount);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.OrderCity, city);

            TrackEvent(CancelOrder);
        }

        public void TrackRetryOrder(string product, string price, string count, string discount, string city)
        {
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Price, price);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductCount, count);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Discount, discount);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.OrderCity, city);

            TrackEvent(RetryOrder);
        }

        public void TrackMyOrdersScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(MyOrdersScreen);
        }
        
        public void TrackShopsScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(ShopsScreen);
        }
        
        public void TrackSelectDeliveryScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(SelectDeliveryScreen);
        }
        
        public void TrackSelectBillingScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(SelectBillingScreen);
        }
        
        public void TrackNewAddressScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(NewAddressScreen);
        }
        
        public void TrackSocialScreen(int? userId)
        {
            if (userId != null)
            {
                _analyticsService.AddDimension(AnalyticsDimensionIndex.UserId, userId.Value.ToString());
            }
            
            TrackViewEvent(SocialScreen);
        }

        /// <summary>
        /// Adds six dimensions and then records an event only, with no screen view.
        /// </summary>
        public void TrackShare(string product, string action, string price, string discount, string city, string socialNetwork)
        {
            _analyticsService.AddDimension(AnalyticsDimensionIndex.ProductName, product);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Action, action);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Price, price);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.Discount, discount);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.OrderCity, city);
            _analyticsService.AddDimension(AnalyticsDimensionIndex.SocialName, socialNetwork);

            TrackEvent(Share);
        }

        /// <summary>
        /// Every screen method from here to the end takes no parameters and adds no dimensions.
        /// </summary>
        public void TrackAuctionRulesScreen()
        {
            TrackViewEvent(AuctionRules);
        }
        
        public void TrackCatalogScreen()
        {
            TrackViewEvent(CatalogScreen);
        }
        
        public void TrackCategoriesScreen()
        {
            TrackViewEvent(CategoriesScreen);
        }
        
        public void TrackProductListScreen()
        {
            TrackViewEvent(ProductListScreen);
        }
        
        public void TrackAddReviewScreen()
        {
            TrackViewEvent(AddReviewScreen);
        }
        
        public void TrackReviewsScreen()
        {
            TrackViewEvent(ReviewsScreen);
        }
        
        public void TrackSpecificationsScreen()
        {
            TrackViewEvent(SpecificationsScreen);
        }
        
        public void TrackSearchScreen()
        {
            TrackViewEvent(SearchScreen);
        }
        
        public void TrackSearchCodeScreen()
        {
            TrackViewEvent(SearchCodeScreen);
        }

        public void TrackSettingScreen()
        {
            TrackViewEvent(SettingScreen);
        }

        public void TrackCompareScreen()
        {
            TrackViewEvent(CompareScreen);
        }

        #region Вспомогательные методы

        /// <summary>
        /// Category and label are always the fixed constants, so the action string is the only
        /// argument that differs between calls.
        /// </summary>
        private void TrackEvent(string action)
        {
            _analyticsService.TrackEvent(StandardEventCategory, action, StandardEventLabel);
        }

        /// <summary>
        /// Each screen produces two records with the same name: an event sent first, then a view.
        /// For example, TrackSearchScreen yields one event whose action is SearchScreen's text and
        /// one view under that same text.
        /// </summary>
        private void TrackViewEvent(string action)
        {
            TrackEvent(action);
            _analyticsService.TrackView(action);
        }

        #endregion
    }
}
