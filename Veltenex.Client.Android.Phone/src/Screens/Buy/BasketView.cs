/*
 * Runs the basket screen: it lists the stored basket products through its own list-adapter code,
 * then takes the buyer's contact fields, the delivery choice and the payment choice, and submits
 * the order. Every talk with the store service goes through CommunicationController.PlaceOrder.
 * The first calls are probes built from partial parameters, and the error codes or option lists
 * that come back reveal the shipping methods, the pickup stores, the delivery zones, the billing
 * methods and the delivery cost. The chain runs in order: delivery button, methods, stores, zones,
 * the delivery form, the cost, the payment form, and then the real order. Replies arrive through
 * callbacks that use Post to get back onto the UI thread. The chosen options are kept in fields,
 * and GetState and SetState copy them to and from a serializable State, together with the state of
 * any sub-screen that is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

using Android.Database;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Catalog;
using Veltenex.Client.Android.Phone.Screens.Orders;
using Veltenex.Client.Common.Helpers;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Buy
{
    /// <summary>
    /// One screen is both the view and the adapter of its own ListView, with _products as the data
    /// source. The button chain is gated by UpdateOrder: delivery, then billing, then order. The
    /// sidebar uses TryOpen and NotifyCount.
    /// </summary>
    public class BasketView : CustomScreenView, IListAdapter, SidebarContainerView.IOpenable, SidebarContainerView.ICountable
    {
        #region Private Constants

        private const string ScreenTitle = "Корзина";
        private const string BuyOneClickButtonTitle = "Купить в один клик";
        private const string LongBuyButtonTitle = "Указать способ доставки и оплаты";
        private const string IncorrectPhoneNumberMessage = "Некорректный номер телефона";
        private const string NameNotSetMessage = "Не указаны имя и фамилия";
        private const string NameNotFullMessage = "Не указано имя или фамилия";
        private const string EmailNotSetMessage = "Не задана электронная почта";
        private const string IncorrectEmailMessage = "Некорректный адрес";
        private const string EmailHint = "Электронная почта";
        private const string NameHint = "Имя и Фамилия";
        private const string MakeOrderButtonTitle = "Оформить";

        private const string DeliveryTitle = "Способ получения";
        private const string PaymentTitle = "Оплата";

        private const string UnknownMakeorderErrorMessage = "Не удалось оформить заказ из за неизвестной ошибки";
        /// <summary>
        /// The four Latin constants below are error codes that the service returns. They are
        /// compared against response fields and used as dictionary keys, and are never shown to the
        /// user. The Cyrillic constants around them are user-facing text.
        /// </summary>
        private const string OutOfStockError = "OutOfStock";
        private const string RequestedTooMuchError = "RequestedTooMuch";
        private const string ChooseShippingMethodError = "ChooseShippingMethod";
        private const string ChooseBillingMethodError = "ChooseBillingMethod";
        private const string IncorrectItemListMessage = "Некоректный список товаров";
        private const string IncorrectShippingMethodMessage = "Некорректный метод доставки";
        private const string IncorrectBillingMethodMessage = "Некорректный метод оплаты";
        private const string IncorrectShippingAddressMessage = "Некорректный адрес доставки";
        private const string NoBillingMethodsMessage = "Нет доступных способов оплаты";
        private const string BillingToCourier = "Наличными курьеру";
        private const string BillingCash = "Наличными";
        private const string BillingCard = "Подарочная карта #";

        private const string NoSippingMethodListMessage = "Не удалось получить списки методов доставки и оплаты";
        private const string NotResponseSippingMethodsMessage = "Не получены доступные методы достаки";
        private const string NoSippingMethodsMessage = "Нет доступных способов доставки";
        private const string NotReceiveDeliveryCost = "Не удалось получить стоимость доставки";
        private const string NotReceivedBillingMethodsMessage = "Не получены доступные методы оплаты";

        private const string SippingMethodCoirier = "Курьерская доставка";
        private const string SippingMethodPickup = "Самовывоз";

        /// <summary>
        /// Both formats go through Html.FromHtml, so &lt;b&gt; bolds the amount and &lt;br&gt;
        /// breaks the line. In OrderCountFormat, {0} takes the product-count wording from
        /// FormatHelper.ProductsCount and {1} takes the goods total without shipping.
        /// </summary>
        private const string OrderCostFormat = "Итого: <b>{0}</b>";
        private const string OrderCountFormat = "{0} на сумму<br>\n<b>{1}</b>";
        #endregion

        /// <summary>
        /// Maps service error codes to user messages for ShowErrorFromDictionary. Any code that is
        /// not listed falls back to the message passed by the caller. Adding a new server code here
        /// is enough to get a specific message.
        /// </summary>
        private readonly Dictionary<string, string> _errorMessages = new Dictionary<string, string>
        {
            {"InvalidRegionId", "Указан несуществующий регион."},
            {"CartIsEmpty", "Не было прислано ни одного товара."},
            {"CantMixWithPreorder", "В заказе смешаны товары по предзаказу и по обычному."},
            {"InvalidCouponCode", "Указан несуществующий купон."},
            {"CouponCodeUnapplicable", "Указанный купон нельзя применить к текущей корзине."},
            {"CouponCodeExpired", "Указанный купон больше не действует."},
            {"InvalidLoyaltyCard", "Указанный номер несуществующей карты лояльности."},
            {"InvalidProductId", "Указан несуществующий продукт."},
            {"InvalidQtyValue", "Указано некорректное значение количества."},
            {OutOfStockError, "Нет на складе."},
            {RequestedTooMuchError, "Уменьшите количество товара."},
            {"InvalidServiceId", "Указан идентификатор несуществующей услуги."},
            {"InvalidStoreId", "Указан идентификатор несуществующего магазина."},
            {"ChooseStoreId", "Необходимо указать магазин."},
            {ChooseShippingMethodError, "Выберите метод доставки."},
            {"InvalidShippingMethod", "Неверный способ доставки."},
            {"UnavailableShippingMethod", "Выбранный метод доставки недоступен."},
            {ChooseBillingMethodError, "Выберите метод оплаты."},
            {"InvalidBillingMethod", "Неверный способ оплаты."},
            {"UnavailableBillingMethod", "Выбранный метод оплаты недоступен."},
            {"InvalidEmail", "Некорректный E-mail"},
            {"InvalidFirstName", "Пришло пустое имя"},
            {"InvalidLastName", "Пришла пустая фамилия"},
            {"AlreadyRegistered", "E-mail уже зарегистрирован"},
            {"InvalidPhoneNumber", IncorrectPhoneNumberMessage}
        };

        /// <summary>
        /// Lazily created single instance, reached only through Instance because the constructor is
        /// private.
        /// </summary>
        private static BasketView _instance;
        private TextView _countLabel;
        private EditPhone _phoneField;
        private EditTextWithError _nameField;
        private EditTextWithError _emailField;
        private TextView _summaryPriceLabel;

        /// <summary>
        /// Holds the very list object that the settings repository returned when this instance was
        /// built. UpdateOrder assigns it back to SettingsRepository.Basket, so every change to the
        /// basket is written back there.
        /// </summary>
        private List<ProductDetails> _products = VeltenexApplication.Logic.SettingsRepository.Basket;

        /// <summary>
        /// The sub-screen (SelectDeliveryView or PaymentView) opened from here. OnAttachedToWindow
        /// uses it to tell a return from that sub-screen apart from a fresh visit, and GetState
        /// uses it to save the sub-screen's state.
        /// </summary>
        private CustomScreenView _nextView;

        /// <summary>
        /// Observers registered by the ListView live here. NotifyChanged makes the list re-query
        /// Count and GetView.
        /// </summary>
        DataSetObservable _dataSetObservable = new DataSetObservable();

        ListView _listView;
        Button _deliveryButton;
        Button _billingButton;
        Button _orderButton;

        /// <summary>
        /// The delivery choice from the last accepted SelectDeliveryView. DeliveryType.None means
        /// nothing is chosen yet and keeps the billing button disabled.
        /// </summary>
        DeliveryType _selectedShippingMethod;
        int? _selectedStoreId;
        LooseAddress _detailedAddress;
        string _deliveryAddress;


        BillingType _paymentMethod;
        string _cardNumber;

        /// <summary>
        /// Raw method names from the service. SafeParseMethods later keeps only the names that
        /// match the enum.
        /// </summary>
        List<string> _shippingMethods;
        List<string> _billingMethods;

        /// <summary>
        /// The pending PlaceOrder request, if any. OnDetachedFromWindow aborts it, and each handler
        /// clears it when its reply arrives.
        /// </summary>
        IRequestAsyncHandle _requestHandle;

        decimal _shippingCost;
        /// <summary>
        /// Store IDs that are offered to SelectDeliveryView. UpdateOrder first fills this from
        /// stock levels, and the pickup probe or an InvalidStoreId order reply replaces it with the
        /// service's store list.
        /// </summary>
        IEnumerable<int> _storesIds;

        int _zoneId;
        /// <summary>
        /// Zone options from the delivery-zone probe. They are passed to SelectDeliveryView
        /// together with the _zoneId chosen there.
        /// </summary>
        IEnumerable<ShippingOption> _pickUpZones;

        LinearLayout _bottomLayer;
        private TextView _noItemsLabel;

        /// <summary>
        /// Creates the screen on first access and returns the same instance afterwards, so the
        /// basket and the chosen options outlive navigation.
        /// </summary>
        public static BasketView Instance
        {
            get
            {
                _instance = _instance ?? new BasketView();
                return _instance;
            }
        }

        /// <summary>
        /// Records which sub-screen was open when state was saved, so that SetState can reopen it.
        /// </summary>
        public enum NextScreen
        {
            SelectDelivery,
            SelectPayment
        }

        /// <summary>
        /// Builds the layout. The product list takes the weighted space, and its footers hold the
        /// contact fields and the delivery and payment buttons. A bottom bar holds the totals and
        /// the order button, and an empty-basket label sits in place of the list when needed. The
        /// adapter is attached last, and then ResetState and UpdateOrder set the button texts, the
        /// visibility and the enabled flags for the stored basket.
        /// </summary>
        private BasketView() :
            base(false)
        {
            this.Title = ScreenTitle;

            //Корзина с товарами
            this._listView = new ListView(Context);
            this._listView.VerticalFadingEdgeEnabled = false;
            this._listView.Divider = null;
            this._listView.DividerHeight = 0;
            this._listView.CacheColorHint = Color.Transparent;
            this._listView.ChoiceMode = ChoiceMode.Single;
            // A transparent selector and cache hint stop rows from flashing a highlight or a dark
            // background while the list scrolls.
            this._listView.Selector = new ColorDrawable(Color.Transparent);
            this._listView.ItemClick += HandleItemClick;
            UiHelper.SetPaddingInDp(this._listView, 0, 14, 0, 0);

            // With clipping turned off, rows scroll through the 14 dp top padding instead of being
            // cut off at it.
            this._listView.SetClipToPadding(false);
            UiHelper.AddViewInDpWithWeight(this.ContentView, this._listView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);

            LinearLayout listFooter = new LinearLayout(this.Context);

            UiHelper.SetPaddingInDp(listFooter, 0, 13);
            listFooter.Orientation = Orientation.Vertical;
            // Passing false as isSelectable keeps the footer from being clicked as a list item.
            // Footer positions still come after the products, which is why HandleItemClick checks
            // the position.
            this._listView.AddFooterView(listFooter, null, false);


            this._phoneField = new EditPhone(Context);
            this._phoneField.Typeface = FontsHelper.RobotoRegular;
            // The phone is checked each time the field loses focus, so the error marker shows up
            // before the user reaches the order step. The name and e-mail fields below do the
            // same.
            this._phoneField.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {
                if (!e.HasFocus)
                    CheckPhone();
            };

            UiHelper.AddViewWithMarginsInDp(listFooter, this._phoneField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

            this._nameField = new EditTextWithError(Context);
            this._nameField.Typeface = FontsHelper.RobotoRegular;
            this._nameField.Hint = NameHint;
            this._nameField.InputType = InputTypes.ClassText | InputTypes.TextVariationPersonName;
            this._nameField.SetSingleLine();
            this._nameField.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {
                if (!e.HasFocus)
                    CheckName();
            };

            UiHelper.AddViewWithMarginsInDp(listFooter, this._nameField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

            this._emailField = new EditTextWithError(Context);
            this._emailField.Typeface = FontsHelper.RobotoRegular;
            this._emailField.Hint = EmailHint;
            this._emailField.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            this._emailField.SetSingleLine();
            this._emailField.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {
                if (!e.HasFocus)
                    CheckMail();
            };

            UiHelper.AddViewWithMarginsInDp(listFooter, this._emailField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

            //Способ получения и оплаты
            LinearLayout deliveryPaymentLayer = new LinearLayout(this.Context);
            deliveryPaymentLayer.Orientation = Orientation.Vertical;
            this._listView.AddFooterView(deliveryPaymentLayer, null, false);

            //Способ получения
            _deliveryButton = new Button(this.Context);
            _deliveryButton.Typeface = FontsHelper.RobotoRegular;
            this._deliveryButton.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            this._deliveryButton.Click += OnDeliveryButtonClicked;
            this._deliveryButton.SetBackgroundDrawable(UiHelper.CreateRectDrawable(0, 1));
            UiHelper.SetPaddingInDp(this._deliveryButton, 11, 7);

            this._deliveryButton.SetMinHeight(UiHelper.DpToPixels(60));
            this._deliveryButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.choices, 0);
            UiHelper.AddViewWithMarginsInDp(deliveryPaymentLayer, this._deliveryButton, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 0);

            //Способ оплаты
            _billingButton = new Button(this.Context);
            _billingButton.Typeface = FontsHelper.RobotoRegular;
            _billingButton.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            // Billing stays disabled until a delivery choice exists. UpdateOrder and
            // HandleDeliverySelected enable it.
            _billingButton.Enabled = false;
            _billingButton.Click += OnPaymentButtonClicked;
            _billingButton.SetBackgroundDrawable(UiHelper.CreateRectDrawable(0, 1));
            UiHelper.SetPaddingInDp(_billingButton, 11, 7);
            _billingButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.choices, 0);
            UiHelper.AddViewWithMarginsInDp(deliveryPaymentLayer, _billingButton, ViewGroup.LayoutParams.MatchParent, 60, 14, 20);

            this._bottomLayer = new LinearLayout(Context);
            this._bottomLayer.SetBackgroundResource(Resource.Drawable.top_shadow);
            this._bottomLayer.SetMinimumHeight(UiHelper.DpToPixels(61));
            UiHelper.AddViewInDp(this.ContentView, this._bottomLayer, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            LinearLayout summaryPriceLayer = new LinearLayout(Context);
            summaryPriceLayer.Orientation = Orientation.Vertical;
            UiHelper.AddViewInDpWithWeight(this._bottomLayer, summaryPriceLayer, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);

            this._countLabel = new TextView(this.Context);
            UiHelper.SetPaddingInDp(this._countLabel, 14, 2, 14, 0);
            this._countLabel.Typeface = FontsHelper.RobotoRegular;
            this._countLabel.SetTextSize(ComplexUnitType.Sp, 14);
            UiHelper.AddViewInDpWithWeight(summaryPriceLayer, this._countLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);

            this._summaryPriceLabel = new TextView(this.Context);
            UiHelper.SetPaddingInDp(this._summaryPriceLabel, 14, 0, 14, 2);
            this._summaryPriceLabel.Typeface = FontsHelper.RobotoRegular;
            this._summaryPriceLabel.SetTextSize(ComplexUnitType.Sp, 14);
            summaryPriceLayer.AddView(this._summaryPriceLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            this._orderButton = new Button(this.Context);
            this._orderButton.Text = MakeOrderButtonTitle;
            this._orderButton.SetTextSize(ComplexUnitType.Sp, 14);
            // The order button stays disabled until a payment method is accepted.
            this._orderButton.Enabled = false;
            this._orderButton.Click += OnMakeOrderClicked;
            this._orderButton.SetBackgroundResource(Resource.Drawable.buy_button_background);
            UiHelper.SetPaddingInDp(this._orderButton, 14, 0);
            this._orderButton.Typeface = FontsHelper.RobotoMedium;
            UiHelper.AddViewWithMarginsInDp(this._bottomLayer, this._orderButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 14, 7);

            _noItemsLabel = new TextView(Context);
            UiHelper.SetPaddingInDp(_noItemsLabel, 14);
            _noItemsLabel.Typeface = FontsHelper.RobotoRegular;
            _noItemsLabel.SetTextSize(ComplexUnitType.Sp, 14);
            _noItemsLabel.Visibility = ViewStates.Gone;
            _noItemsLabel.Gravity = GravityFlags.CenterHorizontal;
            _noItemsLabel.Text = "Корзина пуста";
            ContentView.AddView(_noItemsLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            _listView.Adapter = this;

            // ResetState must run before UpdateOrder, because UpdateOrder only resets the texts
            // when the basket is empty and otherwise relies on the titles set here.
            ResetState();
            UpdateOrder();

        }


        /// <summary>
        /// Counts distinct basket lines, not summed quantities. Two units of one product give 1.
        /// </summary>
        public int NotifyCount
        {
            get
            {
                return this._products.Count;
            }
        }

        #region IListAdapter implementation

        /// <summary>
        /// Product rows only. The ListView adds the footer positions itself.
        /// </summary>
        public int Count
        {
            get
            {
                return this._products.Count;
            }
        }

        /// <summary>
        /// Stable IDs hold because GetItemId returns each product's Id.
        /// </summary>
        public bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.Count == 0;
            }
        }

        public int ViewTypeCount
        {
            get
            {
                return 1;
            }
        }

        #endregion

        #region IOpenable implementation

        /// <summary>
        /// Refuses to open the basket from the sidebar when it has no products, and shows an alert
        /// instead.
        /// </summary>
        public bool TryOpen()
        {
            if (this._products.Count == 0)
            {
                AlertHelper.ShowAlert("Корзина пуста. Сначала добавьте в неё хотя бы один товар.");
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Opens product details for product rows. Positions at or past _products.Count belong to
        /// the footers, so they are ignored.
        /// </summary>
        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (e.Position < this._products.Count)
                new ProductInfoView("О товаре", this._products[e.Position].Id).Navigate();

        }


        /// <summary>
        /// Puts the plain titles back on the delivery and payment buttons at 15 sp. The
        /// chosen-option texts use 12 sp.
        /// </summary>
        private void ResetState()
        {
            this._deliveryButton.Text = DeliveryTitle;
            this._deliveryButton.SetTextSize(ComplexUnitType.Sp, 15);
            this._billingButton.Text = PaymentTitle;
            this._billingButton.SetTextSize(ComplexUnitType.Sp, 15);
        }

        /// <summary>
        /// Pre-fills the contact fields once, but only when a user is known. Values saved in
        /// settings win over the account's values. The name falls back to "First Last" trimmed, so
        /// a missing last name leaves just the first name.
        /// </summary>
        protected override void OnFirstLoad()
        {
            base.OnFirstLoad();

            var userInfo = VeltenexApplication.Logic.UserInfo;

            if (userInfo != null)
            {
                var settingsRepository = VeltenexApplication.Logic.SettingsRepository;
                this._phoneField.Text = settingsRepository.PhoneNumber ?? userInfo.PhoneNumber;
                this._emailField.Text = settingsRepository.Email ?? userInfo.Email;
                this._nameField.Text = settingsRepository.Customer ?? $"{userInfo.FirstName} {userInfo.LastName}".Trim();
            }
        }

        /// <summary>
        /// Replaces the basket with a product set. If the basket is not empty, the user is asked
        /// first; on "Yes" the basket is cleared and the method calls itself again, which now takes
        /// the else branch. The else branch adds the products, drops the delivery choice, payment
        /// choice and shipping cost with their button titles, recalculates, and switches to this
        /// screen.
        /// </summary>
        public void AddProducts(IEnumerable<ProductDetails> products)
        {
            if (this._products.Count > 0)
                AlertHelper.ShowAlert(
                    "Корзина не пуста, заменить её содержимое?",
                    () =>
                    {
                        this._products.Clear();
                        this.AddProducts(products);
                    },
                    "Да",
                    null,
                    null,
                    "Нет");
            else
            {
                this._products.AddRange(products);
                //сброс состояний меню способа доставки и оплаты
                _selectedShippingMethod = DeliveryType.None;
                _paymentMethod = BillingType.None;
                _shippingCost = 0;
                ResetState();
                this.UpdateOrder();

                //Сразу переходим к корзине
                VeltenexApplication.NavigationController.SwitchToScreen<BasketView>();
            }
        }


        /// <summary>
        /// Adds one unit of a product. If a product with the same Id is already in the basket, only
        /// its count goes up. Otherwise the given object is added with count 1 and the sidebar is
        /// refreshed for the new line. Changing the basket drops the shipping and payment choices
        /// and their button titles before the recalculation, because the service must price the new
        /// contents again. The user is then offered a jump to the basket.
        /// </summary>
        public void AddProduct(ProductDetails product, Action<CustomScreenView> onNavigate)
        {
            var productInBasket = this._products.Find(p => p.Id == product.Id);

            if (productInBasket != null)
                productInBasket.CountInBasket += 1;
            else
            {
                this._products.Add(product);
                product.CountInBasket = 1;
                VeltenexApplication.NavigationController.UpdateSidebar();
            }

            //сброс состояний меню способа доставки и оплаты
            _selectedShippingMethod = DeliveryType.None;
            _paymentMethod = BillingType.None;
            _shippingCost = 0;
            ResetState();

            this.UpdateOrder();

            AlertHelper.ShowAlert(
                "Товар добавлен в корзину, перейти к корзине?",
                () =>
                {
                    //Сразу переходим к корзине
                    VeltenexApplication.NavigationController.SwitchToScreen<BasketView>();
                },
                "Да",
                null,
                null,
                "Нет");
        }

        /// <summary>
        /// Recalculates the totals and drives the visible state. Example: prices 100 and 250.5,
        /// counts 2 and 1, shipping 300. Then totalPrice = 200 + 250.5 = 450.5, the count label
        /// shows 3 products for 450.5, and the summary shows 750.5. A null OnlinePrice counts as 0.
        /// Afterwards it sets the visibility, the button chain, the list refresh, the sidebar
        /// refresh and the saved basket.
        /// </summary>
        private void UpdateOrder()
        {
            var totalProductsCount = this._products.Sum(p => p.CountInBasket);
            var totalPrice = this._products.Sum(p => (p.OnlinePrice ?? 0) * p.CountInBasket);
            var orderCost = totalPrice + _shippingCost;

            // The format "#,#0.##" groups thousands and keeps up to two decimals, so 1234.5 gives
            // 1,234.5, with the separator taken from the culture. The quoted part is appended as
            // literal text.
            this._summaryPriceLabel.TextFormatted = Html.FromHtml(string.Format(OrderCostFormat, orderCost.ToString("#,#0.##' \uf888'")));
            this._countLabel.TextFormatted = Html.FromHtml(string.Format(OrderCountFormat, Veltenex.Client.Android.Helpers.FormatHelper.ProductsCount(totalProductsCount), totalPrice.ToString("#,#0.##' \uf888'")));

            if (totalProductsCount == 0)
            {
                //Сбрасываем информацию о методе доставки и оплаты, т.к. при пустой корзине она быть не может
                ResetState();

                _listView.Visibility = ViewStates.Gone;
                _bottomLayer.Visibility = ViewStates.Gone;
                _noItemsLabel.Visibility = ViewStates.Visible;
            }
            else
            {
                _listView.Visibility = ViewStates.Visible;
                _bottomLayer.Visibility = ViewStates.Visible;
                _noItemsLabel.Visibility = ViewStates.Gone;
            }

            // This is a deferred LINQ query. It is evaluated again over the current _products each
            // time it is enumerated, until something assigns a new value. GetState stores it with
            // ToList.
            _storesIds = this._products.SelectMany(p => p.StockLevels).Select(sl=>sl.StoreId).Distinct();

            // A chain of enabled flags. Delivery needs at least one unit. Billing needs delivery
            // enabled and a chosen shipping method. Order needs billing enabled and a chosen
            // payment method.
            _deliveryButton.Enabled = (totalProductsCount != 0);
            _billingButton.Enabled = _deliveryButton.Enabled && _selectedShippingMethod != DeliveryType.None;
            _orderButton.Enabled = _billingButton.Enabled && _paymentMethod != BillingType.None;
                
            this._dataSetObservable.NotifyChanged();
            VeltenexApplication.NavigationController.UpdateSidebar();

            // Writes the basket back to settings on every recalculation.
            VeltenexApplication.Logic.SettingsRepository.Basket = _products;
        }

        #region Long Buy

        /// <summary>
        /// Validates the phone with FormatHelper.IsCorrectPhone. It shows or clears the field error
        /// and returns whether the value is valid.
        /// </summary>
        private bool CheckPhone()
        {
            if (!Veltenex.Client.Android.Helpers.FormatHelper.IsCorrectPhone(_phoneField.Text))
            {
                _phoneField.Error = IncorrectPhoneNumberMessage;
                return false;
            }


            _phoneField.Error = null;
            return true;
        }

        /// <summary>
        /// A name that is only whitespace counts as missing. Whether both first and last name are
        /// present is not checked here.
        /// </summary>
        private bool CheckName()
        {
            if (String.IsNullOrWhiteSpace(_nameField.Text))
            {
                _nameField.Error = NameNotSetMessage;
                return false;
            }
            _nameField.Error = null;

            return true;
        }

        /// <summary>
        /// Runs two checks in order. An empty field gives the "not set" message, and only a
        /// non-empty field is checked for format.
        /// </summary>
        private bool CheckMail()
        {
            if (String.IsNullOrEmpty(_emailField.Text))
            {
                _emailField.Error = EmailNotSetMessage;
                return false;
            }
            if (!Veltenex.Client.Android.Helpers.FormatHelper.IsCorrectEmail(_emailField.Text))
            {
                _emailField.Error = IncorrectEmailMessage;
                return false;
            }
            _emailField.Error = null;
            return true;
        }

        /// <summary>
        /// Validates all three contact fields and saves them to settings. It then builds the
        /// complete order: items, shipping method with options, the address where one is needed,
        /// and billing with options. The order is sent with PlaceOrder, and HandlePlaceOrder
        /// handles the reply.
        /// </summary>
        private void OnMakeOrderClicked(object sender, EventArgs e)
        {
            // Each check runs on its own rather than in an && chain, so all three fields get their
            // error markers at once. The ternaries only keep the result false after any check
            // fails.
            var areCorrect = this.CheckPhone();
            areCorrect = this.CheckMail() ? areCorrect : false;
            areCorrect = this.CheckName() ? areCorrect : false;
            if (areCorrect)
            {
                //Дополнительяно сохраняем информацию о пользователе
                VeltenexApplication.Logic.SettingsRepository.Customer = _nameField.Text;
                VeltenexApplication.Logic.SettingsRepository.PhoneNumber = _phoneField.Text;
                VeltenexApplication.Logic.SettingsRepository.Email = _emailField.Text;

                var requestParams = new PlaceOrderParameters() { RegionId = VeltenexApplication.Logic.UserRegion.Id };

                foreach (var product in this._products)
                    requestParams.Items.Add(new OrderItem() { ProductId = product.Id, Qty = product.CountInBasket });

                requestParams.Shipping = new ShippingInfo { Method = _selectedShippingMethod.ToString() };

                // Courier delivery sends the zone and the full address. The contact fields are
                // combined with the street parts that SelectDeliveryView supplied. Pickup sends
                // only the store and the contact data.
                if (_selectedShippingMethod == DeliveryType.Courier)
                {
                    requestParams.Shipping.Options = new ShippingMethodOptions { ZoneId = _zoneId };
                    requestParams.ShippingAddress = new LooseAddress
                    {
                        Customer = _nameField.Text,
                        PhoneNumber = _phoneField.Text,
                        Email = _emailField.Text,
                        City = _detailedAddress.City,
                        Street = _detailedAddress.Street,
                        HouseNumber = _detailedAddress.HouseNumber,
                        FlatNumber = _detailedAddress.FlatNumber,
                    };
                }
                else if (_selectedShippingMethod == DeliveryType.StorePickup)
                {
                    requestParams.Shipping.Options = new ShippingMethodOptions { StoreId = _selectedStoreId };
                    requestParams.ShippingAddress = new LooseAddress
                    {
                        Customer = _nameField.Text,
                        PhoneNumber = _phoneField.Text,
                        Email = _emailField.Text
                    };
                }

                requestParams.Billing = new BillingInfo
                {
                    Method = _paymentMethod.ToString()
                };
                // Only a gift card needs extra billing options, namely the card number taken from
                // PaymentView.
                if (_paymentMethod == BillingType.GiftCard)
                    requestParams.Billing.Options = new BillingMethodOptions
                    {
                        CardNumber = _cardNumber
                    };

                this.StartWait(false);

                // The handle is kept so that leaving the screen can abort the request.
                this._requestHandle = VeltenexApplication.Logic.CommunicationController.PlaceOrder(requestParams,
                                                                                                    HandlePlaceOrder);

            }
        }

        /// <summary>
        /// Checks the order reply in a fixed order: request error, per-item errors, shipping and
        /// billing section errors, method errors, and then the returned address. The first failure
        /// shows an alert and stops. Only a reply that passes every check clears the basket and
        /// opens MyOrdersView.
        /// </summary>
        private void HandlePlaceOrder(Response<OrderResultInfo> response, object state)
        {
            this._requestHandle = null;
            // StopWait is posted because this callback can run off the UI thread.
            this.Post(this.StopWait);
            
            if (response.Error != null)
            {
                this.ShowErrorFromDictionary(response.Error, UnknownMakeorderErrorMessage);
                return;
            }

            if (!this.CheckItemError(response.Result.Items))
            {
                return;
            }

            if (response.Result.Shipping.Error != null)
            {
                this.ShowErrorFromDictionary(response.Result.Shipping.Error, IncorrectShippingMethodMessage);
                return;
            }

            if (response.Result.Billing.Error != null)
            {
                this.ShowErrorFromDictionary(response.Result.Billing.Error, IncorrectBillingMethodMessage);
                return;
            }

            if (response.Result.Shipping.Method.Error != null)
            {
                string mes = IncorrectShippingMethodMessage;
                // InvalidStoreId means the chosen store cannot serve these items. The store list
                // is replaced with the options in the reply, so the next delivery form shows only
                // valid stores.
                if (response.Result.Shipping.Method.Error == "InvalidStoreId")
                {
                    mes = "Текущий список товаров нельзя забрать в выбранном магазине, пожалуйста выберите магазин из обновленного списка либо измените список товаров.";
                    _storesIds = response.Result.Shipping.Method.Options.Select(o => o.StoreId);
                }
                AlertHelper.ShowAlertOnUiThread(mes);
                return;
            }

            if (response.Result.Billing.Method.Error != null)
            {
                AlertHelper.ShowAlertOnUiThread(IncorrectBillingMethodMessage);
                return;
            }

            // Any non-null field in the returned address, the Id included, is taken as a rejected
            // address, and one generic message is shown.
            var shippingAddress = response.Result.ShippingAddress;
            if (shippingAddress.Id != null || shippingAddress.Customer != null || shippingAddress.PhoneNumber != null
                || shippingAddress.Email != null || shippingAddress.City != null || shippingAddress.Street != null ||
                shippingAddress.HouseNumber != null ||
                shippingAddress.FlatNumber != null)
            {
                AlertHelper.ShowAlertOnUiThread(IncorrectShippingAddressMessage);
                return;
            }


            // The success work is posted because it touches views and navigation.
            this.Post(() =>
                    { // Заказ успешно оформлен
                        this._products.Clear();
                        UpdateOrder();

                        VeltenexApplication.NavigationController.UpdateSidebar();
                        VeltenexApplication.NavigationController.SwitchToScreen<MyOrdersView>();
                    });
        }

        /// <summary>
        /// Marks each product that the service flagged with a BuyError text, which ProructCell
        /// shows on the count button. OutOfStock and RequestedTooMuch get specific texts, and any
        /// other code gets a generic one. Any flagged item makes the result false. The list is then
        /// refreshed on the UI thread and scrolled to the first flagged product.
        /// </summary>
        private bool CheckItemError(List<OrderItemResult> items)
        {
            bool res = true;
            foreach (var item in items)
            {
                if (item.Error != null)
                {
                    var product = _products.Find(p => p.Id == item.ProductId);
                    if (item.Error == OutOfStockError && product != null)
                    {
                        product.BuyError = "Нет в наличии";
                        res = false;
                    }
                    else if (item.Error == RequestedTooMuchError && product != null)
                    {
                        product.BuyError = "Уменьшите количество товара";
                        res = false;
                    }
                    else
                    {
                        if (product != null) product.BuyError = "С этим товаром произошла ошибка";
                        res = false;
                    }
                }
            }
            if (!res)
            {
                this.Post(() =>
                    {
                        this._dataSetObservable.NotifyChanged();
                        this.UpdateOrder();
                        // Scrolls to the first product that still carries a BuyError, so the user
                        // sees what needs changing.
                        int i = this._products.FindIndex(p => p.BuyError != null);
                        if (i != -1)
                        {
                            this._listView.SmoothScrollToPosition(i);
                        }

                    });
            }
            return res;
        }

        /// <summary>
        /// Opens PaymentView for the billing methods that came from the delivery-cost reply. The
        /// current card number is passed so the field is pre-filled. When the view is accepted, the
        /// choice goes to HandlePaymentAccept.
        /// </summary>
        private void OnPaymentButtonClicked(object sender, EventArgs e)
        {
            BillingType paymentType;


            // If the methods are missing, or none of them parse into BillingType, only the "no
            // payment methods" alert is shown.
            if (_billingMethods != null && SafeParseMethods(_billingMethods, out paymentType))
            {
                var pView = new PaymentView(paymentType, _cardNumber);

                pView.Accept += () => HandlePaymentAccept(pView.PaymentMethod, pView.CardNumber);

                pView.Navigate();

                _nextView = pView;
            }
            else
            {
                AlertHelper.ShowAlertOnUiThread(NoBillingMethodsMessage);
            }
        }

        /// <summary>
        /// Keeps only the strings that match names of enum T. It joins them as "A, B" and lets
        /// Enum.TryParse combine the comma-separated names into one value. Example: ["Cash", "Foo",
        /// "GiftCard"] becomes "Cash, GiftCard", and "Foo" is dropped. The return value is
        /// TryParse's result.
        /// </summary>
        private bool SafeParseMethods<T>(List<string> methods, out T methodsEnum)
             where T : struct
        {
            return Enum.TryParse(string.Join(", ", methods.Intersect(Enum.GetNames(typeof(T)))), out methodsEnum);
        }

        /// <summary>
        /// Stores the payment choice and shows it on the billing button. The order button needs
        /// products, at least one store ID and a payment method other than None. The default case
        /// covers None and values that are not listed, puts back the plain title and keeps ordering
        /// disabled. SetState also calls this method to restore the choice.
        /// </summary>
        private void HandlePaymentAccept(BillingType paymentMethod, string cardNumber)
        {
            _paymentMethod = paymentMethod;
            _cardNumber = cardNumber;
            _orderButton.Enabled = _products.Count > 0 && _storesIds.Any() && _paymentMethod != BillingType.None;
            string paymentMethodText = string.Empty;

            switch (_paymentMethod)
            {
                case BillingType.CashOnDelivery:
                    paymentMethodText = BillingToCourier;
                    break;
                case BillingType.Store:
                    paymentMethodText = BillingCash;
                    break;
                case BillingType.GiftCard:
                    // The button shows the gift-card label followed by the card number entered in
                    // PaymentView.
                    paymentMethodText = BillingCard + _cardNumber;
                    break;
                default:
                    paymentMethodText = PaymentTitle;
                    _orderButton.Enabled = false;
                    break;
            }

            this._billingButton.Text = paymentMethodText;
            this._billingButton.SetTextSize(ComplexUnitType.Sp, 12);
        }

        /// <summary>
        /// Starts the probe chain for delivery options. It first needs valid contact fields, and
        /// the non-short-circuit | runs all three checks so every field shows its error. The first
        /// PlaceOrder carries only the region and items, and the reply lists the available shipping
        /// methods.
        /// </summary>
        private void OnDeliveryButtonClicked(object sender, EventArgs e)
        {
            if (!CheckPhone() | !CheckMail() | !CheckName()) return;
            var requestParams = new PlaceOrderParameters() { RegionId = VeltenexApplication.Logic.UserRegion.Id };

            foreach (var product in this._products)
                requestParams.Items.Add(new OrderItem() { ProductId = product.Id, Qty = product.CountInBasket });

            this.StartWait(false);

            this._requestHandle = VeltenexApplication.Logic.CommunicationController.PlaceOrder(requestParams, HandleGetShippingAndBillingMethods);
        }


        /// <summary>
        /// Handles the first probe. ChooseShippingMethod is the expected "no method chosen yet"
        /// answer and is not an error. After saving the methods, pickup stores are asked for when
        /// Pickup is offered; otherwise the chain goes straight to GetZone.
        /// </summary>
        private void HandleGetShippingAndBillingMethods(Response<OrderResultInfo> response, object state)
        {
            VeltenexApplication.Logic.LoggingController.Log.Trace();

            this._requestHandle = null;
            this.Post(this.StopWait);

            if (response.Error != null)
            {
                this.ShowErrorFromDictionary(response.Error, NoSippingMethodListMessage);
                return;
            }

            if (!this.CheckItemError(response.Result.Items))
            {
                return;
            }

            // Any other shipping error aborts the chain with a mapped or fallback message.
            if (response.Result.Shipping.Error != null && response.Result.Shipping.Error != ChooseShippingMethodError)
            {
                this.ShowErrorFromDictionary(response.Result.Shipping.Error, NotResponseSippingMethodsMessage);
                return;
            }

            _shippingMethods = response.Result.Shipping.Methods;

            var requestParams = new PlaceOrderParameters() { RegionId = VeltenexApplication.Logic.UserRegion.Id };

            foreach (var product in this._products)
                requestParams.Items.Add(new OrderItem() { ProductId = product.Id, Qty = product.CountInBasket });
            requestParams.Shipping = new ShippingInfo();

            // StopWait was posted above, so this posted StartWait runs after it on the UI queue.
            // That keeps the wait indicator showing during the follow-up requests.
            this.Post(() => this.StartWait(false));

            if (_shippingMethods.Contains(DeliveryType.StorePickup.ToString()))
            {
                requestParams.Shipping.Method = DeliveryType.StorePickup.ToString();

                this._requestHandle = VeltenexApplication.Logic.CommunicationController.PlaceOrder(requestParams, HandleGetStores);
            }
            else
            {
                
                GetZone();
            }

        }

        /// <summary>
        /// The pickup probe sends Pickup without a store. A reply whose method error is
        /// ChooseStoreId is the expected success, and its options carry the store IDs. Any other
        /// outcome stops the wait, shows an error and ends the chain.
        /// </summary>
        private void HandleGetStores(Response<OrderResultInfo> response, object state)
        {
            _requestHandle = null;

            if (response.Error != null || response.Result.Shipping.Method == null || response.Result.Shipping.Method.Error != "ChooseStoreId")
            {
                this.Post(this.StopWait);

                var errorMessage = "Не удалось получить список магазинов для самовывоза.";
                if (response.Error != null)
                    this.ShowErrorFromDictionary(response.Error, errorMessage);
                else
                    AlertHelper.ShowAlertOnUiThread(errorMessage);

                return;
            }

            // Replaces the stock-level store IDs with the stores that the service offers for this
            // basket.
            _storesIds = response.Result.Shipping.Method.Options.Select(o => o.StoreId);
            
            this.GetZone();
        }
        /// <summary>
        /// Метод получения Зоны доставки
        /// </summary>
        private void GetZone()
        {
            // Asks for delivery zones only when Delivery is among the offered methods. The reply
            // goes to HandleGetZones. Otherwise the delivery form is posted directly, and
            // ShowSelectDeliveryForm stops the wait itself because no handler has done it.
            var requestParams = new PlaceOrderParameters() { RegionId = VeltenexApplication.Logic.UserRegion.Id };

            foreach (var product in this._products)
                requestParams.Items.Add(new OrderItem() { ProductId = product.Id, Qty = product.CountInBasket });
            requestParams.Shipping = new ShippingInfo();
            if (_shippingMethods.Contains(DeliveryType.Courier.ToString()))
            {
                requestParams.Shipping.Method = DeliveryType.Courier.ToString();
                this._requestHandle = VeltenexApplication.Logic.CommunicationController.PlaceOrder(requestParams, HandleGetZones);
            }
            else
            {
                this.Post(ShowSelectDeliveryForm);
            }
        }

        /// <summary>
        /// Stores the zone options when the reply has a method section, then posts the delivery
        /// form. When the section is missing, the previous options stay in place.
        /// </summary>
        private void HandleGetZones(Response<OrderResultInfo> response, object state)
        {
            _requestHandle = null;
            this.Post(this.StopWait);

            if (response.Error != null)
            {
                this.ShowErrorFromDictionary(response.Error, "Не удалось получить список зон доставки.");
                return;
            }

            if(response.Result.Shipping.Method!=null)
                _pickUpZones = response.Result.Shipping.Method.Options;
        
            this.Post(ShowSelectDeliveryForm);
        }

        /// <summary>
        /// Runs on the UI thread, reached through Post or SetState. StopWait comes first because
        /// one path arrives here with the wait still showing.
        /// </summary>
        private void ShowSelectDeliveryForm()
        {
            this.StopWait();

            DeliveryType deliveryType;

            // The shipping names are parsed into a combined DeliveryType, which the form uses to
            // decide which options to offer. The contact fields are saved before leaving this
            // screen.
            if ((_shippingMethods != null && SafeParseMethods(_shippingMethods, out deliveryType)))
            {
                VeltenexApplication.Logic.SettingsRepository.Customer = _nameField.Text;
                VeltenexApplication.Logic.SettingsRepository.PhoneNumber = _phoneField.Text;
                VeltenexApplication.Logic.SettingsRepository.Email = _emailField.Text;
                
                // The current choices are passed in so the form reopens with the earlier
                // selection.
                var deliveryView = new SelectDeliveryView(deliveryType, _storesIds, _selectedShippingMethod, _pickUpZones, _zoneId, _selectedStoreId, _detailedAddress);

                deliveryView.Accept += () => HandleDeliverySelected(deliveryView.DeliveryType, deliveryView.StoreId, deliveryView.DeliveryDetailAddress, deliveryView.DeliveryAddress, deliveryView.ZoneId);
                deliveryView.Navigate();

                _nextView = deliveryView;
            }
            else
            {
                AlertHelper.ShowAlert(NoSippingMethodsMessage);
            }
        }

        /// <summary>
        /// Stores the delivery choice from the form and enables billing. For a courier order, the
        /// probe carries the zone and the detailed address; for pickup, it carries the store. With
        /// fromRestore true, only the fields are set and no request is sent, which is what SetState
        /// relies on.
        /// </summary>
        private void HandleDeliverySelected(DeliveryType selectedShippingMethod, int? selectedStoreId, LooseAddress detailedAddress,
            string deliveryAddress, int zoneId, bool fromRestore = false)
        {
            _billingButton.Enabled = true;
            _selectedShippingMethod = selectedShippingMethod;
            _selectedStoreId = selectedStoreId;
            _detailedAddress = detailedAddress;
            _deliveryAddress = deliveryAddress;
            _zoneId = zoneId;
            var requestParams = new PlaceOrderParameters { RegionId = VeltenexApplication.Logic.UserRegion.Id };

            foreach (var product in this._products)
                requestParams.Items.Add(new OrderItem() { ProductId = product.Id, Qty = product.CountInBasket });
            requestParams.Shipping = new ShippingInfo {Method = _selectedShippingMethod.ToString()};
            if (_selectedShippingMethod == DeliveryType.Courier)
            {
                requestParams.Shipping.Options = new ShippingMethodOptions
                    {
                        ZoneId = _zoneId
                    };

                requestParams.ShippingAddress = _detailedAddress;
            }
            else if (_selectedShippingMethod == DeliveryType.StorePickup)
            {
                requestParams.Shipping.Options = new ShippingMethodOptions
                    {
                        StoreId = _selectedStoreId
                    };
            }

            if (!fromRestore)
            {
                this.StartWait(false);
                this._requestHandle = VeltenexApplication.Logic.CommunicationController.PlaceOrder(requestParams, HandleGetDeliveryCost);
            }
        }

        /// <summary>
        /// Handles the delivery-cost probe. ChooseBillingMethod is expected because no payment is
        /// chosen yet, while any other billing error aborts. The billing methods and the shipping
        /// cost are saved, and the delivery button text and the totals are updated on the UI
        /// thread.
        /// </summary>
        private void HandleGetDeliveryCost(Response<OrderResultInfo> response, object state)
        {
            _requestHandle = null;
            this.Post(this.StopWait);

            if (response.Error != null)
            {
                this.ShowErrorFromDictionary(response.Error, NotReceiveDeliveryCost);
                return;
            }

            if (!CheckItemError(response.Result.Items))
            {
                return;
            }


            // Shipping must now be fully accepted, so every shipping error aborts, with no
            // exception for ChooseShippingMethod.
            if (response.Result.Shipping.Error != null)
            {
                this.ShowErrorFromDictionary(response.Result.Shipping.Error, IncorrectShippingMethodMessage);
                return;
            }

            if (response.Result.Billing.Error != null && response.Result.Billing.Error != ChooseBillingMethodError)
            {
                this.ShowErrorFromDictionary(response.Result.Billing.Error, NotReceivedBillingMethodsMessage);
                return;
            }
            _billingMethods = response.Result.Billing.Methods;

            string deliveryButtonText = string.Empty;
            if (_selectedShippingMethod == DeliveryType.Courier)
                deliveryButtonText = SippingMethodCoirier;
            else if (_selectedShippingMethod == DeliveryType.StorePickup)
                deliveryButtonText = SippingMethodPickup;
            // A missing cost counts as 0.
            _shippingCost = response.Result.ShippingCost ?? 0;
            // The button text is built line by line. Example: courier delivery with cost 300 gives
            // the courier label, then "300 руб.", then the address. A zero cost leaves out the
            // middle line.
            var deliveryInfo = deliveryButtonText+"\n";
            if(_shippingCost>0)
                deliveryInfo += _shippingCost.ToString("#,#0.##") + " руб.\n";
            deliveryInfo += _deliveryAddress;
            this.Post(() =>
            {
                _deliveryButton.Text = deliveryInfo;
                _deliveryButton.SetTextSize(ComplexUnitType.Sp, 12);
                UpdateOrder();
            });
        }

        /// <summary>
        /// Looks up the code in _errorMessages, falls back to unknownMessage if it is not there,
        /// and shows the result through ShowAlertOnUiThread, so callbacks may call this from any
        /// thread.
        /// </summary>
        private void ShowErrorFromDictionary(string errorCode, string unknownMessage)
        {
            string message;

            if (!this._errorMessages.TryGetValue(errorCode, out message))
                message = unknownMessage;

            AlertHelper.ShowAlertOnUiThread(message);
        }

        /// <summary>
        /// Tracks the visit in analytics. The product refresh starts only when the screen is not
        /// coming back from a sub-screen, since returning from the delivery or payment form should
        /// keep the basket as it is. _nextView is cleared so that the next attach counts as a fresh
        /// visit.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            VeltenexApplication.Logic.AnalyticsController.TrackBuyScreen(VeltenexApplication.Logic.UserId);

            if (_nextView == null)
                this.StartUpdateProducts();

            _nextView = null;


            var userInfo = VeltenexApplication.Logic.UserInfo;


            if (userInfo != null)
            {
                var settingsRepository = VeltenexApplication.Logic.SettingsRepository;
                // The saved or account phone is filled in only while the field is empty or holds the
                // same text that FormatHelper.FormatPhone gives for no input, so digits the user
                // typed are never overwritten. An empty e-mail or name field is filled in the same way.
                if (String.IsNullOrEmpty(_phoneField.Text) || _phoneField.Text == Veltenex.Client.Android.Helpers.FormatHelper.FormatPhone(""))
                {
                    _phoneField.Text = settingsRepository.PhoneNumber ?? userInfo.PhoneNumber;
                }
                
                _emailField.Text = String.IsNullOrEmpty(this._emailField.Text) ? settingsRepository.Email ?? userInfo.Email : this._emailField.Text;
                _nameField.Text = String.IsNullOrEmpty(this._nameField.Text) ? settingsRepository.Customer ?? $"{userInfo.FirstName} {userInfo.LastName}".Trim() : this._nameField.Text;
            }
        }

        /// <summary>
        /// Aborts any pending PlaceOrder when the screen leaves the window, so its handler does not
        /// run against a detached screen.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (this._requestHandle != null)
            {
                this._requestHandle.Abort();
                this._requestHandle = null;
            }
        }

        /// <summary>
        /// Refreshes every basket product from the service, one request at a time. The enumerator
        /// goes out as request state, and each reply starts the next request. A wait is shown
        /// unless the basket is empty.
        /// </summary>
        private void StartUpdateProducts()
        {
            if (this._products.Count == 0)
                return;

            this.StartWait(true);

            int regionId = VeltenexApplication.Logic.UserRegion.Id;
            // The enumerator walks over a copy made with ToList, so removing and inserting in
            // _products during the refresh does not break iteration.
            var productEnumerator = this._products.ToList().GetEnumerator();
            productEnumerator.MoveNext();
            var product = productEnumerator.Current;

            VeltenexApplication.Logic.CommunicationController.GetProductDetails(
                regionId,
                product.Id,
                this.UiResponseHandler<ProductDetails>(HandleProductUpdate),
                productEnumerator);
        }

        /// <summary>
        /// Swaps the old product object for the fresh details at the same index and keeps its
        /// basket count. If the request failed or returned a different Id, the product stays
        /// removed and the user is told. When the enumerator runs out, the totals are recalculated
        /// and the wait ends; otherwise the next product is requested with the same state.
        /// </summary>
        private void HandleProductUpdate(Response<ProductDetails> response, object state)
        {
            // List<T>.Enumerator is a struct, so unboxing gives a copy. MoveNext advances this
            // copy, and the advanced copy is what goes into the next request.
            var productEnumerator = (List<ProductDetails>.Enumerator)state;
            var product = productEnumerator.Current;
            var productIndex = this._products.IndexOf(product);

            this._products.RemoveAt(productIndex);

            if (response.Error != null || product.Id != response.Result.Id)
                AlertHelper.ShowAlert(
                    "Не удалось плучить информацию о " + product.NameWithBrand +
                    ", данный товар был удален из корзины.");
            else
            {
                response.Result.CountInBasket = product.CountInBasket;
                this._products.Insert(productIndex, response.Result);
            }

            if (!productEnumerator.MoveNext())
            {
                this.UpdateOrder();
                this.StopWait();
            }
            else
            {
                VeltenexApplication.Logic.CommunicationController.GetProductDetails(
                    VeltenexApplication.Logic.UserRegion.Id,
                    productEnumerator.Current.Id,
                    this.UiResponseHandler<ProductDetails>(HandleProductUpdate),
                    productEnumerator);
            }
        }

        #endregion

        /// <summary>
        /// Opens a quantity dialog for one product with minus and plus buttons around a numeric
        /// field. Opening it clears the product's BuyError, which removes the error mark from the
        /// row. OK applies the count, removes the product at 0 and recalculates.
        /// </summary>
        private void HandleCountClick(ProductDetails product)
        {
            product.BuyError = null;
            
            LinearLayout view = new LinearLayout(this.Context);
            view.SetHorizontalGravity(GravityFlags.CenterHorizontal);

            Button minusBtn = new Button(this.Context);
            minusBtn.PaintFlags |= PaintFlags.FakeBoldText;
            minusBtn.SetBackgroundResource(Resource.Drawable.buy_button_background);
            minusBtn.Text = "-";
            UiHelper.AddViewWithMarginsInDp(view, minusBtn, 43, 43, 7);

            EditText editCount = new EditText(this.Context);
            editCount.Text = product.CountInBasket.ToString();
            editCount.InputType = InputTypes.ClassNumber;
            editCount.Gravity = GravityFlags.Center;
            editCount.Typeface = FontsHelper.RobotoMedium;
            editCount.SetTextSize(ComplexUnitType.Sp, 18);
            // The length filter allows at most two digits, which matches the 0–99 clamp in
            // ChangeCount.
            editCount.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(2) });
            UiHelper.AddViewWithMarginsInDp(view, editCount, 55, 43, 7);

            Button plusBtn = new Button(this.Context);
            plusBtn.PaintFlags |= PaintFlags.FakeBoldText;
            plusBtn.SetBackgroundResource(Resource.Drawable.buy_button_background);
            plusBtn.Text = "+";
            UiHelper.AddViewWithMarginsInDp(view, plusBtn, 43, 43, 7);

            minusBtn.Click += (object sender, EventArgs e) =>
            {
                ChangeCount(editCount, -1);
            };

            plusBtn.Click += (object sender, EventArgs e) =>
            {
                ChangeCount(editCount, +1);
            };

            AlertHelper.ShowAlert(
                null,
                () =>
                {
                    // Text that cannot be parsed, such as an empty field, gives 0, and 0 removes
                    // the product from the basket.
                    int count = 0;
                    int.TryParse(editCount.Text, out count);
                    if (count == 0)
                    {
                        this._products.Remove(product);
                    }
                    {
                        product.CountInBasket = count;
                    }

                    this._dataSetObservable.NotifyChanged();
                    this.UpdateOrder();
                },
                "OK",
                "Количество товара",
                null,
                null,
                view);
        }

        /// <summary>
        /// Adds inc to the field's number and clamps the result to 0–99. Unparsable text counts as
        /// 0. Examples: "99" plus 1 gives 99, and "" minus 1 gives 0.
        /// </summary>
        private void ChangeCount(EditText editText, int inc)
        {
            int count = 0;
            int.TryParse(editText.Text, out count);
            count += inc;
            count = Math.Max(0, count);
            count = Math.Min(99, count);
            editText.Text = count.ToString();
        }
        #region CustomScreenView Members

        /// <summary>
        /// Copies the contact fields and all the choices and option lists into a State. Deferred
        /// sequences are turned into lists so that the saved value is a fixed snapshot. When a
        /// sub-screen is open, its own state and its kind are saved too.
        /// </summary>
        public override CustomView.ViewState GetState()
        {
            var state = new State()
                {
                    Email = _emailField.Text,
                    Name = _nameField.Text,
                    Phone = _phoneField.Text,
                    SelectedShippingMethod = _selectedShippingMethod,
                    SelectedStoreId = _selectedStoreId,
                    DetailedAddress = _detailedAddress,
                    DeliveryAddress = _deliveryAddress,
                    PaymentMethod = _paymentMethod,
                    CardNumber = _cardNumber,
                    ShippingMethods = _shippingMethods,
                    BillingMethods = _billingMethods,
                    ShippingCost = _shippingCost,
                    StoresIds = _storesIds==null?null:_storesIds.ToList(),
                    ZoneId = _zoneId,
                    PickUpZones = _pickUpZones==null?null:_pickUpZones.ToList()
                };

            if (_nextView != null)
            {
                state.NextViewState = _nextView.GetState();
            }
            if (_nextView is SelectDeliveryView)
            {
                state.NextScreenType = NextScreen.SelectDelivery;
            }
            else if (_nextView is PaymentView)
            {
                state.NextScreenType = NextScreen.SelectPayment;
            }

            return state;
        }

        /// <summary>
        /// Restores fields and option lists first, then replays the delivery choice (fromRestore,
        /// so no request) and the payment choice to rebuild the button texts and flags. If a
        /// sub-screen was open, the form is opened again and its saved state is applied to the new
        /// _nextView.
        /// </summary>
        public override void SetState(CustomView.ViewState state)
        {
            var s = state as State;

            if (s != null)
            {
                _emailField.Text = s.Email;
                _nameField.Text = s.Name;
                _phoneField.Text = s.Phone;
                _shippingMethods = s.ShippingMethods;
                _billingMethods = s.BillingMethods;
                _shippingCost = s.ShippingCost;
                _storesIds = s.StoresIds;
                _zoneId = s.ZoneId;
                _pickUpZones = s.PickUpZones;
                // The delivery address doubles as the marker that a delivery choice had been
                // accepted.
                if (s.DeliveryAddress != null)
                    HandleDeliverySelected(s.SelectedShippingMethod, s.SelectedStoreId, s.DetailedAddress, s.DeliveryAddress, s.ZoneId,true);
                // The delivery button text as HandleGetDeliveryCost builds it.
                if (s.DeliveryAddress != null && s.SelectedShippingMethod != DeliveryType.None)
                {
                    _deliveryButton.Text = (s.SelectedShippingMethod == DeliveryType.Courier ? SippingMethodCoirier : SippingMethodPickup) + "\n"
                        + (_shippingCost > 0 ? _shippingCost.ToString("#,#0.##") + " руб.\n" : "") + s.DeliveryAddress;
                    _deliveryButton.SetTextSize(ComplexUnitType.Sp, 12);
                }
                if (s.PaymentMethod != BillingType.None)
                    HandlePaymentAccept(s.PaymentMethod, s.CardNumber);
                if (s.NextScreenType != null)
                {
                    switch (s.NextScreenType)
                    {
                        case NextScreen.SelectDelivery:
                            ShowSelectDeliveryForm();
                            break;
                        case NextScreen.SelectPayment:
                            OnPaymentButtonClicked(null,null);
                            break;
                    }
                    _nextView.SetState(s.NextViewState);
                }
            }
        }
        #endregion

        #region Adapter


        public bool AreAllItemsEnabled()
        {
            return true;
        }

        public bool IsEnabled(int position)
        {
            return true;
        }


        /// <summary>
        /// Returns null. Rows are built straight from _products in GetView, and IDs come from
        /// GetItemId.
        /// </summary>
        public Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The product Id serves as the row ID, which is what HasStableIds promises.
        /// </summary>
        public long GetItemId(int position)
        {
            return this._products[position].Id;
        }

        public int GetItemViewType(int position)
        {
            return 0;
        }

        /// <summary>
        /// Reuses convertView when it is a ProructCell and otherwise builds a new one. Binding a
        /// product refreshes every part of the row. The count callback is set again on each bind
        /// because the cell may have been reused.
        /// </summary>
        public View GetView(int position, View convertView, ViewGroup parent)
        {
            var proructCell = convertView as ProructCell ?? new ProructCell(this.Context);
            proructCell.Product = this._products[position];
            proructCell.CountClick = HandleCountClick;

            return proructCell;
        }


        /// <summary>
        /// ListView registers here, and _dataSetObservable.NotifyChanged then reaches it.
        /// </summary>
        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            this._dataSetObservable.RegisterObserver(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            this._dataSetObservable.UnregisterObserver(observer);
        }
        #endregion

        /// <summary>
        /// A basket row showing the photo, the name, the count button with an error mark, and the
        /// unit online price. The count button passes the row's product to CountClick.
        /// </summary>
        public class ProructCell : LinearLayout
        {
            #region Controls

            WebImageView _productPhoto;
            TextView _productNameLabel;
            Button _countButton;
            TextView _itemPriceLabel;

            #endregion

            ProductDetails _product;


            public Action<ProductDetails> CountClick
            {
                get;
                set;
            }

            public ProructCell(Context context) :
                base(context)
            {
                this.SetBackgroundResource(Resource.Drawable.basket_item_background);
                this.Orientation = Orientation.Horizontal;
                this.SetVerticalGravity(GravityFlags.CenterVertical);
                UiHelper.SetPaddingInDp(this, 14, 0);

                this._productPhoto = new WebImageView(Context);
                UiHelper.SetPaddingInDp(this._productPhoto, 14, 7);
                UiHelper.AddViewInDp(this, this._productPhoto, 70, 60);

                // Название
                var priceLayer = new LinearLayout(Context);
                priceLayer.Orientation = Orientation.Vertical;
                UiHelper.AddViewWithMarginsAndWeightInDp(this, priceLayer, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0, 3, 1);

                this._productNameLabel = new TextView(this.Context);
                this._productNameLabel.Typeface = FontsHelper.RobotoRegular;
                this._productNameLabel.SetTextSize(ComplexUnitType.Sp, 14);
                this._productNameLabel.SetLines(2);
                UiHelper.AddViewInDpWithWeight(priceLayer, this._productNameLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);

                this._countButton = new ButtonWithError(this.Context);
                this._countButton.Typeface = FontsHelper.RobotoMedium;
                this._countButton.SetTextSize(ComplexUnitType.Sp, 12);
                this._countButton.SetBackgroundResource(Resource.Drawable.item_count_button_background);
                UiHelper.SetPaddingInDp(this._countButton, 0);
                this._countButton.Click += this.HandleCountClick;
                // A focusable button inside a list row would keep the ListView from getting row
                // clicks. Making it non-focusable keeps both the button click and HandleItemClick
                // working.
                this._countButton.Focusable = false;

                UiHelper.AddViewWithMarginsInDp(this, this._countButton, 30, 23, 14);

                // Стоимость
                this._itemPriceLabel = new TextView(Context);
                this._itemPriceLabel.Typeface = FontsHelper.RobotoBold;
                this._itemPriceLabel.SetTextSize(ComplexUnitType.Sp, 14);
                priceLayer.AddView(this._itemPriceLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }

            void HandleCountClick(object sender, EventArgs e)
            {
                if (CountClick != null)
                    CountClick(_product);
            }

            /// <summary>
            /// Setting the product refreshes every view right away, so the product must not be
            /// null.
            /// </summary>
            public ProductDetails Product
            {
                get
                {
                    return this._product;
                }
                set
                {
                    this._product = value;
                    this.Update();
                }

            }


            public void Update()
            {
                this._productNameLabel.Text = this._product.NameWithBrand;
                this._productPhoto.SetImageUrl(this._product.PreviewSmallPhoto);

                this._countButton.Text = "x" + this._product.CountInBasket;
                // Shows the BuyError set by CheckItemError, and clears the mark when BuyError is
                // null.
                this._countButton.Error = this._product.BuyError;

                if (this._product.OnlinePrice != null)
                {
                    this._itemPriceLabel.Text = this._product.OnlinePrice.Value.ToString("#,#0.##' \uf888'");
                }
                else
                {
                    this._itemPriceLabel.Text = string.Empty;
                }
            }
        }

        #region State
        /// <summary>
        /// A snapshot of the screen for saving and restoring. It holds the contact fields, the
        /// choices, the service option lists and the state of any open sub-screen. The last four
        /// members are public fields, not properties.
        /// </summary>
        [Serializable]
        public class State : ViewState
        {
            /// <summary>
            /// Null when no sub-screen was open. SetState then neither reopens a sub-screen nor
            /// applies NextViewState.
            /// </summary>
            public NextScreen? NextScreenType { get; set; }

            public String Phone
            {
                get;
                set;
            }

            public String Name
            {
                get;
                set;
            }

            public String Email
            {
                get;
                set;
            }

            public DeliveryType SelectedShippingMethod
            {
                get;
                set;
            }

            public int? SelectedStoreId
            {
                get;
                set;
            }

            public LooseAddress DetailedAddress
            {
                get;
                set;
            }

            public string DeliveryAddress
            {
                get;
                set;
            }


            public BillingType PaymentMethod
            {
                get;
                set;
            }

            public string CardNumber
            {
                get;
                set;
            }

            public List<string> ShippingMethods { get; set; }

            public List<string> BillingMethods { get; set; }

            public decimal ShippingCost;

            public List<int> StoresIds;

            public int ZoneId;

            public List<ShippingOption> PickUpZones;

        }
        #endregion
    }
}
