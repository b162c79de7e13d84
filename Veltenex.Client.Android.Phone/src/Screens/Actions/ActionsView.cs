/*
 * Shows the current promotions as a scrolling list of cards, opens a detail or search screen on
 * tap, and saves which screen it opened so it can be rebuilt. On attach it asks the application's
 * communication controller for sales in the user's region. The reply callback posts to the UI
 * thread the rebuild of the list, which keeps only the first entry of each kind (product of the
 * day, new product, action), the change notice and the empty-label toggle. The screen is its own
 * list adapter, and nested SaleInfoView cards show each entry. GetState and SetState store and
 * rebuild the next screen by its title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Catalog;
using Veltenex.Client.Android.Phone.Screens.Search;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Object = Java.Lang.Object;

namespace Veltenex.Client.Android.Phone.Screens.Actions
{
    /// <summary>
    /// Acts as the IListAdapter for its own ListView, so _actionList is the single data source and
    /// _dataSetObservable carries the change notices to the list.
    /// </summary>
    public class ActionsView : CustomScreenView, IListAdapter
    {
        /// <summary>
        /// One promotion card: a header row with title and countdown, a divider, a photo that fills
        /// the spare height, a one-line name, and a price row with the struck-through retail price,
        /// plus a discount badge overlaid on the card.
        /// </summary>
        private class SaleInfoView : RelativeLayout
        {
            private WebImageView _actionImg;
            private ImageView _timeIcon;
            private TextView _title;
            private TextView _name;
            private TextView _sale;
            private TextView _time;
            private TextView _price;
            private TextView _oldPrice;

            public SaleInfoView(Context context)
                : base(context)
            {
                SetBackgroundDrawable(UiHelper.CreateRectDrawable(7, 1));
                SetClipToPadding(false);
                this.SetPaddingInDp(7);

                var layout = new LinearLayout(Context);
                layout.SetPaddingInDp(14, 0, 14, 14);
                layout.Orientation = Orientation.Vertical;
                layout.SetClipToPadding(false);
                // The inner column has a fixed height of 333 dp, so every card is the same size
                // whatever its content.
                AddView(layout, LayoutParams.MatchParent, UiHelper.DpToPixels(333));

                var top = new LinearLayout(Context);
                top.SetVerticalGravity(GravityFlags.CenterVertical);
                layout.AddViewInDp(top, LayoutParams.MatchParent, 31);

                _title = new TextView(Context);
                _title.SetTextColor(UiHelper.RgbColor(0x787878));
                _title.SetTextSize(ComplexUnitType.Sp, 16);
                _title.Typeface = FontsHelper.RobotoItalic;
                top.AddView(_title);

                _timeIcon = new ImageView(Context);
                _timeIcon.SetImageResource(Resource.Drawable.time_icon);
                _timeIcon.SetPaddingInDp(10, 1, 6, 0);
                top.AddView(_timeIcon);

                _time = new TextView(Context);
                _time.SetTextColor(UiHelper.RgbColor(0x787878));
                _time.SetTextSize(ComplexUnitType.Sp, 15);
                _time.Typeface = FontsHelper.RobotoItalic;
                top.AddView(_time);

                var splitter = new global::Android.Views.View(Context);
                splitter.SetBackgroundColor(UiHelper.RgbColor(0xc8c8c8));
                layout.AddViewWithMarginsInDp(splitter, LayoutParams.MatchParent, 1, -14, 0);

                _actionImg = new WebImageView(Context);
                // Weight 1 with wrap-content height lets the photo take whatever height the
                // header, name and price rows leave free in the fixed-height column.
                layout.AddViewWithMarginsAndWeightInDp(_actionImg, LayoutParams.MatchParent, LayoutParams.WrapContent, 0, 14, 1);

                _name = new TextView(Context);
                _name.SetTextSize(ComplexUnitType.Sp, 14);
                _name.Typeface = FontsHelper.RobotoRegular;
                _name.SetSingleLine();
                _name.Ellipsize = TextUtils.TruncateAt.End;
                layout.AddView(_name, LayoutParams.MatchParent, LayoutParams.WrapContent);

                var bottom = new LinearLayout(Context);
                layout.AddView(bottom, LayoutParams.MatchParent, LayoutParams.WrapContent);

                _price = new TextView(Context);
                _price.SetTextSize(ComplexUnitType.Sp, 14);
                _price.Typeface = FontsHelper.RobotoBold;
                _price.SetMaxLines(3);
                _price.Ellipsize = TextUtils.TruncateAt.End;
                bottom.AddView(_price, LayoutParams.WrapContent, LayoutParams.WrapContent);

                _oldPrice = new TextView(Context);
                _oldPrice.Typeface = FontsHelper.RobotoRegular;
                _oldPrice.SetTextColor(UiHelper.RgbColor(0x979a9d));
                _oldPrice.SetTextSize(ComplexUnitType.Sp, 11);
                _oldPrice.SetPaddingInDp(7, 0);
                _oldPrice.PaintFlags |= PaintFlags.StrikeThruText;
                bottom.AddView(_oldPrice, LayoutParams.WrapContent, LayoutParams.WrapContent);

                _sale = new TextView(Context);
                _sale.Typeface = FontsHelper.RobotoMedium;
                _sale.SetTextSize(ComplexUnitType.Sp, 12);
                _sale.SetTextColor(Color.White);
                _sale.Gravity = GravityFlags.Center;
                _sale.SetBackgroundResource(Resource.Drawable.actions_selection_sale);
                // The badge is added to the RelativeLayout itself, not to the column, so it floats
                // over the card: 5 dp left of the card's padding edge and 36 dp from the top, just
                // under the header row.
                var saleLayoutParams = new LayoutParams(UiHelper.DpToPixels(50), UiHelper.DpToPixels(29));
                saleLayoutParams.AlignWithParent = true;
                saleLayoutParams.LeftMargin = UiHelper.DpToPixels(-5);
                saleLayoutParams.TopMargin = UiHelper.DpToPixels(36);
                AddView(_sale, saleLayoutParams);
            }

            public string Sale
            {
                get
                {
                    return _sale.Text;
                }

                set
                {
                    _sale.Text = value;
                }
            }

            public string Time
            {
                get
                {
                    return _time.Text;
                }

                set
                {
                    _time.Text = value;
                }
            }

            public string Title
            {
                get
                {
                    return _title.Text;
                }

                set
                {
                    _title.Text = value;
                }
            }

            public string Name
            {
                get
                {
                    return _name.Text;
                }

                set
                {
                    _name.Text = value;
                }
            }

            public string Price
            {
                get
                {
                    return _price.Text;
                }

                set
                {
                    // The text is parsed as HTML, so markup in the value (for example an action
                    // description) is rendered. The getter returns the resulting plain text, not
                    // the markup that was set.
                    _price.TextFormatted = Html.FromHtml(value);
                }
            }

            public string OldPrice
            {
                get
                {
                    return _oldPrice.Text;
                }

                set
                {
                    _oldPrice.Text = value;
                }
            }

            public bool SaleVisible
            {
                get
                {
                    return _sale.Visibility == ViewStates.Visible;
                }

                set
                {
                    // Gone rather than Invisible, so a hidden badge takes no space.
                    _sale.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }

            public bool TimeVisible
            {
                get
                {
                    return _time.Visibility == ViewStates.Visible;
                }

                set
                {
                    _time.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                    // The clock icon always copies the countdown's visibility, so the two appear
                    // and hide together.
                    _timeIcon.Visibility = _time.Visibility;
                }
            }

            public void SetImageUrl(string url)
            {
                // Null or empty URLs are ignored, so the view keeps whatever image it already
                // holds.
                if (!string.IsNullOrEmpty(url))
                    _actionImg.SetImageUrl(url);
            }

            protected override void OnDetachedFromWindow()
            {
                // Frees the loaded image when the card leaves the window, before the base detach
                // runs.
                _actionImg.FreeImage();

                base.OnDetachedFromWindow();
            }
        }

        /// <summary>
        /// Serializable navigation snapshot: whether the next screen was search, the id it was
        /// opened for, and its title. The title is what SetState uses to tell the product screens
        /// apart.
        /// </summary>
        [Serializable]
        public class State : ViewState
        {
            public bool NextScreenIsSearch { get; set; }

            public int NextScreenInitId { get; set; }

            public string NextScreenTitle { get; set; }
        }

        private const string ScreenTitle = "Акции";
        private const string DataLoadErrorMessage = "Не удалось загрузить список акций";
        private const string OldPriceSuffix = " в рознице";
        /// <summary>
        /// Used both as the card title and as the title of the detail screen, so GetState and
        /// SetState can recognise a product-of-the-day screen by comparing titles.
        /// </summary>
        public const string ProductInfoTitleForProductOfTheDay = "Товар дня";
        private const string ProductInfoTitleForNewProducts = "Новинки";
        /// <summary>
        /// Handle of the in-flight sales request. It is cleared when the reply arrives and aborted
        /// on detach.
        /// </summary>
        private IRequestAsyncHandle _requestHandle;

        private ListView _saleList;
        private ProductInfo _productOfTheDay;
        private ProductInfo _newProduct;
        private ActionInfo _action;
        /// <summary>
        /// Holds ProductInfo and ActionInfo objects, at most one of each kind from a reply, in the
        /// order product of the day, new product, action. GetView tells them apart by type, and the
        /// click handler by reference.
        /// </summary>
        private List<object> _actionList;
        private DataSetObservable _dataSetObservable;
        /// <summary>
        /// The screen most recently opened from here. It is null after attach until a tap or a
        /// restored state sets it, and GetState saves nothing while it is null.
        /// </summary>
        private CustomScreenView _nextScreen;
        private TextView _noActionsLabel;

        public ActionsView()
            : base(LeftButtonTypes.Menu)
        {
            _dataSetObservable = new DataSetObservable();
            _actionList = new List<object>();
            Title = ScreenTitle;

            AddActionButton(Resource.Drawable.action_search, OnSearchButtonClick);
            AddMainMenuButton();

            _saleList = new ListView(Context);
            // The screen itself is the adapter, so the ListView reads Count and GetView from the
            // members below.
            _saleList.Adapter = this;
            _saleList.VerticalFadingEdgeEnabled = false;
            _saleList.Divider = null;
            _saleList.DividerHeight = 0;
            _saleList.CacheColorHint = Color.Transparent;
            _saleList.ItemClick += HandleItemClick;
            _saleList.SetPaddingInDp(7);
            _saleList.SetClipToPadding(false);
            _saleList.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            ContentView.AddView(_saleList, LayoutParams.MatchParent, LayoutParams.MatchParent);

            _noActionsLabel = new TextView(Context);
            _noActionsLabel.Text = "Сожалеем, в вашем городе нет акций";
            _noActionsLabel.Gravity = GravityFlags.Center;
            _noActionsLabel.Typeface = FontsHelper.RobotoMedium;
            _noActionsLabel.Visibility = ViewStates.Gone;
            ContentView.AddViewWithMarginsInDp(_noActionsLabel, LayoutParams.MatchParent, LayoutParams.WrapContent, 28);
        }

        public int Count
        {
            get
            {
                return _actionList.Count;
            }
        }

        /// <summary>
        /// Ids are just positions (see GetItemId), which change whenever the list is rebuilt, so
        /// they are reported as unstable.
        /// </summary>
        public bool HasStableIds
        {
            get
            {
                return false;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        public int ViewTypeCount
        {
            get
            {
                return 1;
            }
        }

        private void OnSearchButtonClick()
        {
            _nextScreen = new MainSearchView();
            _nextScreen.Navigate();
        }

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Compares by reference against the three stored items, so a tapped row opens the
            // detail screen for whichever kind it holds.
            var item = _actionList[e.Position];
            if (item == _productOfTheDay)
            {
                _nextScreen = new ProductInfoView(ProductInfoTitleForProductOfTheDay, _productOfTheDay.Id);
            }
            else if (item == _newProduct)
            {
                _nextScreen = new ProductInfoView(ProductInfoTitleForNewProducts, _newProduct.Id);
            }
            else if (item == _action)
            {
                _nextScreen = new ActionInfoView(_action.Id, _action.Name);
            }

            // If the item matches none of the three, _nextScreen keeps its previous value, and
            // that screen is the one navigated to.
            if (_nextScreen != null)
                _nextScreen.Navigate();
        }

        private void BeginLoadActions()
        {
            // Without a region nothing is requested and no wait indicator is started, so the list
            // stays as it was.
            if (VeltenexApplication.Logic.UserRegionId != null)
            {
                StartWait();
                // Turns off auctions and passes 1 for each of the other three kinds. Only the
                // first element of each returned list is used below.
                var saleTypes = new SaleTypes { Auction = false, ProductsOfTheDayMobile = 1, NewProducts = 1, Actions = 1 };
                _requestHandle = VeltenexApplication.Logic.CommunicationController.GetSales(VeltenexApplication.Logic.UserRegionId.Value, saleTypes, OnActionsLoad);
            }
        }

        private void OnActionsLoad(Response<Veltenex.Client.Common.Logic.Services.Communication.Protocol.Sales> response, object state)
        {
            _requestHandle = null;

            if (response.Error != null)
            {
                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, onOk: null);
                Post(StopWait);
            }
            else
            {
                // The list is the adapter's data, so it is rebuilt on the view's thread, together
                // with the notice to observers, stopping the wait indicator and switching between
                // the list and the "no actions" label.
                Post(() =>
                {
                    // On success the list is always rebuilt from scratch. On error it keeps the
                    // previous contents, an alert is shown and the wait indicator stops.
                    _actionList.Clear();

                    if (response.Result.ProductsOfTheDayMobile != null && response.Result.ProductsOfTheDayMobile.Count > 0)
                    {
                        _productOfTheDay = response.Result.ProductsOfTheDayMobile[0];
                        _actionList.Add(_productOfTheDay);
                    }
                    else
                        _productOfTheDay = null;
                    // Written on every successful reply, so a reply with no product of the day stores
                    // null and overwrites the previous value.
                    VeltenexApplication.Logic.SettingsRepository.LastProductOfTheDay = _productOfTheDay;

                    if (response.Result.NewProducts != null && response.Result.NewProducts.Count > 0)
                    {
                        _newProduct = response.Result.NewProducts[0];
                        _actionList.Add(_newProduct);
                    }
                    else
                        _newProduct = null;

                    if (response.Result.Actions != null && response.Result.Actions.Count > 0)
                    {
                        _action = response.Result.Actions[0];
                        _actionList.Add(_action);
                    }
                    else
                        _action = null;

                    _dataSetObservable.NotifyChanged();
                    StopWait();

                    if (_actionList.Count == 0)
                    {
                        _noActionsLabel.Visibility = ViewStates.Visible;
                        _saleList.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        _noActionsLabel.Visibility = ViewStates.Gone;
                        _saleList.Visibility = ViewStates.Visible;
                    }
                });
            }
        }

        /// <summary>
        /// Every attach starts a fresh load and forgets the previously opened screen. When the user
        /// returns from a detail screen, the list is reloaded.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            VeltenexApplication.Logic.AnalyticsController.TrackSalesScreen();

            _nextScreen = null;
            BeginLoadActions();
        }

        /// <summary>
        /// Aborts a request still pending on detach, so its callback does not fill a screen that is
        /// gone.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }
        }

        public bool AreAllItemsEnabled()
        {
            return true;
        }

        public bool IsEnabled(int position)
        {
            return true;
        }

        public Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The position doubles as the id. Paired with HasStableIds returning false.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }

        public int GetItemViewType(int position)
        {
            return 0;
        }

        /// <summary>
        /// Fills one card for the item at the position. There is only one view type, so any
        /// recycled convertView is always a SaleInfoView and is reused by the cast.
        /// </summary>
        public View GetView(int position, View convertView, ViewGroup parent)
        {
            SaleInfoView result = (SaleInfoView)convertView ?? new SaleInfoView(Context);
            var product = _actionList[position] as ProductInfo;
            var action = _actionList[position] as ActionInfo;
            var auction = _actionList[position] as AuctionInfo;

            if (product != null)
            {
                result.Name = product.NameWithBrand;
                // The shown price falls back from OnlinePrice to OldPrice to OfflinePrice. The
                // format adds group separators, at most two decimals and a quoted literal suffix:
                // 12345.5 becomes "12,345.5" plus the suffix, with separators from the current
                // culture.
                var price = product.OnlinePrice ?? product.OldPrice ?? product.OfflinePrice;
                if (price != null)
                    result.Price = price.Value.ToString("#,#0.##' \uf888'");
                else
                    result.Price = string.Empty;

                result.SetImageUrl(product.Image.Original);

                // The retail price and discount badge appear only when both OldPrice and
                // OnlinePrice exist. Otherwise both texts are cleared so a recycled card shows no
                // stale values.
                if (product.OldPrice != null && product.OnlinePrice != null)
                {
                    result.OldPrice = product.OldPrice.Value.ToString("#,#0.##' Р'") + OldPriceSuffix;
                    result.Sale = GetSaleValue(product.OldPrice.Value, product.OnlinePrice.Value);
                    result.SaleVisible = true;
                }
                else
                {
                    result.OldPrice = string.Empty;
                    result.Sale = string.Empty;
                    result.SaleVisible = false;
                }

                // The new product never gets a countdown. Any other product shows one only when it
                // has an OnSale period.
                result.TimeVisible = product != _newProduct && product.OnSale != null;
                if (result.TimeVisible)
                {
                    // Time left until OnSale.To. A period already over is clamped to zero, so it
                    // shows "00:00:00".
                    var time = product.OnSale.To - DateTime.Now;
                    if (time.TotalSeconds < 0)
                        time = new TimeSpan(0);
                    result.Time = FormatTime(time);
                }

                // Any product that is not _newProduct is titled as the product of the day.
                if (product != _newProduct)
                    result.Title = ProductInfoTitleForProductOfTheDay;
                else
                    result.Title = ProductInfoTitleForNewProducts;
            }
            else if (action != null)
            {
                result.Title = "Набор товаров";
                result.Name = action.Name;
                result.Price = action.Description ?? string.Empty;
                result.SetImageUrl(action.Image);
                result.OldPrice = string.Empty;
                result.SaleVisible = false;
                
                // For an action, the countdown runs to the earliest OnSale.To among its products
                // that have a sale period. If Products is null, or none has OnSale, the query
                // throws and the catch hides the countdown.
                result.TimeVisible = true;
                try
                {
                    var currentProduct = action.Products.Where(p => p.OnSale != null).OrderBy(p => p.OnSale.To).First();
                    var time = currentProduct.OnSale.To - DateTime.Now;
                    result.Time = FormatTime(time);
                }
                catch
                {
                    result.TimeVisible = false;
                }
            }
            else if (auction != null)
            {
                result.Name = auction.Product.NameWithBrand;
                // Auction cards show the last bid price in the same format, and always show a
                // countdown to EndDate, clamped to zero. Title is not set here.
                result.Price = auction.LastPrice.ToString("#,#0.##' \uf888'");
                result.SetImageUrl(auction.Product.Image.Original);
                if (auction.Product.OldPrice != null && auction.Product.OnlinePrice != null)
                {
                    result.OldPrice = auction.Product.OldPrice.Value.ToString("#,#0.##' Р'") + OldPriceSuffix;
                    result.Sale = GetSaleValue(auction.Product.OldPrice.Value, auction.Product.OnlinePrice.Value);
                    result.SaleVisible = true;
                }
                else
                {
                    result.OldPrice = string.Empty;
                    result.Sale = string.Empty;
                    result.SaleVisible = false;
                }

                result.TimeVisible = true;
                var time = auction.EndDate - DateTime.Now;
                if (time.TotalSeconds < 0)
                    time = new TimeSpan(0);
                result.Time = FormatTime(time);
            }

            return result;
        }

        /// <summary>
        /// Under one day the time is shown as hours, minutes and seconds: 5 h 3 min 7 s gives
        /// "05:03:07". Longer spans go to FormatHelper with whole days and the remaining hours: 2
        /// days 5 h gives (2, 5).
        /// </summary>
        private string FormatTime(TimeSpan time)
        {
            if (time.TotalDays < 1)
                return time.ToString(@"hh\:mm\:ss");

            return FormatHelper.DaysAndHoursLong((int)time.TotalDays, time.Hours);
        }

        /// <summary>
        /// Relative change from the retail price to the current price. With oldPrice 1000 and price
        /// 800 it gives -0.2, formatted as a whole-number percentage such as "-20 %" in the current
        /// culture. A lower current price therefore shows as a negative percentage.
        /// </summary>
        private string GetSaleValue(decimal oldPrice, decimal price)
        {
            return ((price - oldPrice) / oldPrice).ToString("P0");
        }
        
        /// <summary>
        /// Observers registered here, such as the ListView's own, are notified by
        /// _dataSetObservable.NotifyChanged after each successful load.
        /// </summary>
        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.RegisterObserver(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.UnregisterObserver(observer);
        }

        /// <summary>
        /// Returns null when no screen was opened from here. Otherwise it stores the next screen's
        /// own state and title, and records which screen it was.
        /// </summary>
        public override CustomView.ViewState GetState()
        {
            var state = _nextScreen == null ? null : new State { NextViewState = _nextScreen.GetState(), NextScreenTitle = _nextScreen.Title };
            // The screen kind is recovered by type for search and by title for the others. A
            // product or product set screen stores the id it was opened for, which a restored
            // screen keeps although the list is not loaded.
            if (_nextScreen != null)
            {
                if (_nextScreen is MainSearchView)
                    state.NextScreenIsSearch = true;
                else if (_nextScreen.Title == ProductInfoTitleForNewProducts)
                    state.NextScreenInitId = ((ProductInfoView)_nextScreen).ProductId;
                else if (_nextScreen.Title == ProductInfoTitleForProductOfTheDay)
                    state.NextScreenInitId = ((ProductInfoView)_nextScreen).ProductId;
                else if (_nextScreen is ActionInfoView)
                    state.NextScreenInitId = ((ActionInfoView)_nextScreen).ActionId;
            }

            return state;
        }

        /// <summary>
        /// Rebuilds the next screen from the saved flag and title, navigates to it, and only then
        /// passes it its nested state. States of any other type are ignored.
        /// </summary>
        public override void SetState(CustomView.ViewState state)
        {
            var actionsState = state as State;
            if (actionsState == null)
                return;

            // Search is checked first. The two product screens are recognised by comparing the
            // saved title with the same constants used to create them; any other title is the
            // product set's name.
            if (actionsState.NextScreenIsSearch)
                _nextScreen = new MainSearchView();
            else if (actionsState.NextScreenTitle == ProductInfoTitleForNewProducts)
                _nextScreen = new ProductInfoView(ProductInfoTitleForNewProducts, actionsState.NextScreenInitId);
            else if (actionsState.NextScreenTitle == ProductInfoTitleForProductOfTheDay)
                _nextScreen = new ProductInfoView(ProductInfoTitleForProductOfTheDay, actionsState.NextScreenInitId);
            else
                _nextScreen = new ActionInfoView(actionsState.NextScreenInitId, actionsState.NextScreenTitle);

            // Navigate runs before SetState, so the restored screen receives its state after it
            // has been shown.
            if (_nextScreen != null)
            {
                _nextScreen.Navigate();
                _nextScreen.SetState(actionsState.NextViewState);
            }
        }
    }
}
