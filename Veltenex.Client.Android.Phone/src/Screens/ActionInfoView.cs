/*
 * Shows a promotion's products in an auto-fitting grid below a countdown bar, and serves as the
 * grid's own adapter over a list that it fills page by page. OnFirstLoad starts the first request.
 * Each response appends its products and asks for the next page, using the current count as the
 * offset, until the reported total is reached. The latest sale end date among the products then
 * drives the countdown, which a timer refreshes every five seconds while the view is attached.
 * Tapping a cell opens a product screen, and GetState and SetState save and rebuild that
 * navigation step. The nested cell view renders the name, the price, and the struck-through old
 * price with its percent discount.
 */
namespace Veltenex.Client.Android.Phone.Screens
{
    using Veltenex.Client.Android.Helpers;

    using global::Android.Content;
    using global::Android.Database;
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using global::Android.Text;
    using global::Android.Text.Style;
    using global::Android.Views;
    using global::Android.Widget;
    using System;
    using System.Linq;
    using Veltenex.Client.Android.Phone.Screens.Catalog;
    using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
    using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
    using Veltenex.Client.Android.Phone.Controls;
    using System.Collections.Generic;

    /// <summary>
    /// Count, GetItemId and GetView all read _products, and observers that the grid registers are
    /// told of changes through _dataSetObservable.
    /// </summary>
    public class ActionInfoView : CustomScreenView, IListAdapter
    {
        private const string DataLoadErrorMessage = "Не удалось загрузить набор товаров";

        private const string ActionEndedMessage = "Время проведения акции истекло";

        /// <summary>
        /// Handle of the page request in flight; it is null when none is pending, so back
        /// navigation knows whether to abort.
        /// </summary>
        private IRequestAsyncHandle _requestHandle;

        private DataSetObservable _dataSetObservable;

        /// <summary>
        /// Product screen opened from here; it is set by a tap or a restore and cleared on the next
        /// attach, and GetState saves state only while it is set.
        /// </summary>
        private ProductInfoView _nextScreen;

        private GridView _productsGrid;

        private TextView _actionTime;

        private List<ProductInfo> _products;

        private int _actionId;

        /// <summary>
        /// Id of the last tapped or restored product, saved into State.
        /// </summary>
        private int _productId;

        private System.Timers.Timer _timerUpdater;

        /// <summary>
        /// Latest sale end among the loaded products; until loading finishes it keeps its default
        /// value.
        /// </summary>
        private DateTime _endTime;

        public ActionInfoView(int actionId, string actionName)
            : base(LeftButtonTypes.Back, false)
        {
            _dataSetObservable = new DataSetObservable();
            _products = new List<ProductInfo>();
            _actionId = actionId;
            Title = actionName;
            _actionTime = new TextView(Context);
            _actionTime.SetBackgroundColor(UiHelper.RgbColor(0x3c3c3c));
            _actionTime.SetPaddingInDp(14, 0);
            _actionTime.SetHeight(UiHelper.DpToPixels(20));
            _actionTime.Gravity = GravityFlags.CenterVertical;
            _actionTime.Typeface = FontsHelper.RobotoMedium;
            _actionTime.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _actionTime.SetTextColor(global::Android.Graphics.Color.White);
            _actionTime.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_action_time, 0, 0, 0);
            _actionTime.CompoundDrawablePadding = UiHelper.DpToPixels(5);
            _actionTime.Visibility = ViewStates.Gone;
            // MatchParent and WrapContent: the bar spans the width and fits its
            // text; it stays hidden until every page has loaded.
            ContentView.AddView(_actionTime, LayoutParams.MatchParent, LayoutParams.WrapContent);
            _productsGrid = new GridView(Context);
            _productsGrid.Adapter = this;
            _productsGrid.VerticalFadingEdgeEnabled = false;
            _productsGrid.CacheColorHint = global::Android.Graphics.Color.Transparent;
            _productsGrid.ItemClick += HandleProductClick;
            _productsGrid.SetGravity(GravityFlags.Center);
            // -1 is auto_fit, so the grid fits as many 150 dp columns as the width allows.
            _productsGrid.NumColumns = -1;
            _productsGrid.SetColumnWidth(UiHelper.DpToPixels(150));
            _productsGrid.SetPaddingInDp(7);
            _productsGrid.SetClipToPadding(false);
            _productsGrid.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            ContentView.AddView(_productsGrid, LayoutParams.MatchParent, LayoutParams.MatchParent);
            _timerUpdater = new System.Timers.Timer(5000);
            // Elapsed fires on a thread-pool thread, so the text update is posted to the UI
            // thread.
            _timerUpdater.Elapsed += (sender, e) => Post(UpdateTimer);
        }

        public int ActionId
        {
            get
            {
                return _actionId;
            }
        }

        public int Count
        {
            get
            {
                return _products.Count;
            }
        }

        /// <summary>
        /// True because each product's id is returned as its item id.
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

        protected override void OnFirstLoad()
        {
            base.OnFirstLoad();
            // With _endTime still at its default the difference is negative, so this sets the
            // ended text and disables the timer; both are redone once loading completes.
            UpdateTimer();
            StartWait();
            StartLoadProducts();
        }

        private void StartLoadProducts()
        {
            var region = VeltenexApplication.Logic.UserRegion;
            var ordering = new ProductsOrdering(ProductsOrderingType.Rating, ProductsOrderingDirection.DESC);
            // Requests up to 90 products sorted by rating, highest first, with the number already
            // loaded as the offset; with a total of 200, requests start at 0, 90 and 180.
            _requestHandle = VeltenexApplication.Logic.CommunicationController.GetActionProducts
                (region.Id,
                 _actionId,
                 ordering,
                 90,
                 _products.Count,
                 HandleProductsLoaded);
        }

        private void UpdateTimer()
        {
            // Example: with 2 days, 5 hours and 30 minutes left, TotalDays is about 2.23 and is
            // cast to 2, and Hours is 5. A negative value means the end time has passed.
            var difference = _endTime - DateTime.Now;
            var days = difference.TotalDays;
            if (days < 0)
            {
                _actionTime.Text = ActionEndedMessage;
                // Attaching to a window enables the timer again, and it then rewrites this same
                // message.
                _timerUpdater.Enabled = false;
            }
            else
            {
                _actionTime.Text = FormatHelper.DaysAndHoursLong((int)days, difference.Hours);
            }
        }

        private void HandleProductsLoaded(Response<ProductList> response, object state)
        {
            // Cleared first so that a later back press does not abort a request that has already
            // finished.
            _requestHandle = null;
            if (response.Error == null)
            {
                _products.AddRange(response.Result.Products);
                // Paging continues while the server's total exceeds what has been collected; the
                // grid is notified only once, after the last page.
                if (response.Result.Total > _products.Count)
                {
                    StartLoadProducts();
                }
                else
                {
                    // Находим самый поздний день окончания скидки среди товаров
                    var saleProducts = _products.Where(p => p.OnSale != null);
                    saleProducts = saleProducts.OrderByDescending(p => p.OnSale.To);
                    if (saleProducts.Any())
                    {
                        // If no product is on sale, _endTime keeps its default and the bar shows
                        // the ended message.
                        _endTime = saleProducts.First().OnSale.To;
                    }

                    // The UI work is posted, so the response callback is not assumed to run on the
                    // UI thread; UpdateTimer runs last so the bar reflects the new end time.
                    Post(() =>
                    {
                        _timerUpdater.Enabled = true;
                        _dataSetObservable.NotifyChanged();
                        _actionTime.Visibility = ViewStates.Visible;
                        StopWait();
                        UpdateTimer();
                    });
                }
            }
            else
            {
                Post(() => StopWait());
                // Closing the alert runs OnLeftButtonClick, which leaves the screen.
                AlertHelper.ShowAlertOnUiThread(
                    DataLoadErrorMessage,
                    OnLeftButtonClick,
                    "Закрыть",
                    "Ошибка");
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            VeltenexApplication.Logic.AnalyticsController.TrackProductSetScreen(VeltenexApplication.Logic.UserId, Title);
            // Coming back to this screen drops the product screen reference, so GetState stops
            // saving it.
            _nextScreen = null;
            if (_timerUpdater != null)
            {
                _timerUpdater.Enabled = true;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if (_timerUpdater != null)
            {
                _timerUpdater.Enabled = false;
            }
        }

        private void HandleProductClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position maps directly onto _products; the id is kept so that GetState can save
            // it.
            _productId = _products[e.Position].Id;
            _nextScreen = new ProductInfoView(Title, _productId);
            _nextScreen.Navigate();
        }

        protected override void OnLeftButtonClick()
        {
            base.OnLeftButtonClick();
            // Aborts any pending page request so loading stops before the screen is left.
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }

            NavigateBack();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Same cleanup as the toolbar back button.
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }

            NavigateBack();
        }

        public bool AreAllItemsEnabled()
        {
            return true;
        }

        public bool IsEnabled(int position)
        {
            return true;
        }

        public Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public long GetItemId(int position)
        {
            // Product ids serve as the stable ids that HasStableIds declares.
            return _products[position].Id;
        }

        public int GetItemViewType(int position)
        {
            return 0;
        }

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled view can only be a ProductCellView, because ViewTypeCount is 1 and this
            // method creates no other type.
            var view = (ProductCellView)convertView ?? new ProductCellView(Context);
            view.Product = _products[position];
            return view;
        }

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.RegisterObserver(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.UnregisterObserver(observer);
        }

        public override ViewState GetState()
        {
            // Returns nothing unless a product screen is open from here, so only that navigation
            // step is restored.
            if (_nextScreen != null)
            {
                var state = new State();
                state.ProductId = _productId;
                state.NextViewState = _nextScreen.GetState();
                return state;
            }

            return null;
        }

        public override void SetState(ViewState state)
        {
            var s = state as State;
            if (s != null)
            {
                // Repeats the tap path for the saved id: the product screen is navigated to first
                // and only then given its own saved state.
                _nextScreen = new ProductInfoView(Title, s.ProductId);
                _nextScreen.Navigate();
                _nextScreen.SetState(s.NextViewState);
            }
        }

        [Serializable]
        public class State : ViewState
        {
            public int ProductId { get; set; }
        }

        private class ProductCellView : LinearLayout
        {
            /// <summary>
            /// Template for the discount percentage, shown in red after the old price.
            /// </summary>
            private const string HtmlSaleComponentInOldPrice = @"| <font color=""#eb3c37"">{0}%</font>";

            private Veltenex.Client.Android.Phone.Controls.WebImageView _productPhoto;

            private TextView _name;

            private TextView _price;

            private TextView _oldPrice;

            private ProductInfo _product;

            public ProductCellView(Context context)
                : base(context)
            {
                SetBackgroundDrawable(UiHelper.CreateRectDrawable(7));
                Orientation = Orientation.Vertical;
                this.SetPaddingInDp(21);
                SetClipToPadding(false);
                _productPhoto = new Veltenex.Client.Android.Phone.Controls.WebImageView(Context);
                _productPhoto.SetMinimumWidth(UiHelper.DpToPixels(130));
                this.AddViewWithMarginsInDp(_productPhoto, LayoutParams.MatchParent, 90, 0, 3, 0, 14);
                _name = new TextView(Context);
                _name.SetSingleLine();
                _name.Typeface = FontsHelper.RobotoRegular;
                _name.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 13);
                _name.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
                this.AddViewWithMarginsInDp(_name, LayoutParams.MatchParent, LayoutParams.WrapContent, -3, 0);
                var linearLayout = new LinearLayout(Context);
                linearLayout.SetVerticalGravity(GravityFlags.Bottom);
                this.AddViewWithMarginsInDp(linearLayout, LayoutParams.MatchParent, LayoutParams.WrapContent, -3, 0, -3, -2);
                _price = new TextView(Context);
                _price.SetSingleLine();
                _price.Typeface = FontsHelper.RobotoBold;
                _price.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
                _price.SetTextColor(UiHelper.RgbColor(0xEB3C37));
                // Weight 1 lets the price take the remaining width, which pushes the old price to
                // the right end of the row.
                linearLayout.AddViewInDpWithWeight(_price, LayoutParams.WrapContent, LayoutParams.WrapContent, 1);
                _oldPrice = new TextView(Context);
                _oldPrice.SetSingleLine();
                _oldPrice.Typeface = FontsHelper.RobotoRegular;
                _oldPrice.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 11);
                _oldPrice.SetTextColor(UiHelper.RgbColor(0x979A9D));
                linearLayout.AddView(_oldPrice, LayoutParams.WrapContent, LayoutParams.WrapContent);
            }

            public ProductInfo Product
            {
                get
                {
                    return _product;
                }

                set
                {
                    _product = value;
                    // Setting a product re-renders every field, which is how GetView refills
                    // recycled cells.
                    Update();
                }
            }

            private void Update()
            {
                _name.Text = _product.NameWithBrand;
                // Uses the online price when present, otherwise the old price, otherwise empty
                // text.
                if (_product.OnlinePrice != null)
                {
                    // The format groups thousands and keeps up to two decimals; for example,
                    // 1234.5 gives 1,234.5 with the current culture's separators, followed by a
                    // fixed suffix.
                    _price.Text = _product.OnlinePrice.Value.ToString("#,#0.##' \uF888'");
                }
                else if (_product.OldPrice != null)
                {
                    _price.Text = _product.OldPrice.Value.ToString("#,#0.##' \uF888'");
                }
                else
                {
                    _price.Text = string.Empty;
                }

                // The struck-through old price and discount appear only when both prices exist.
                if (_product.OldPrice != null && _product.OnlinePrice != null)
                {
                    var old = new SpannableStringBuilder();
                    old.Append(_product.OldPrice.Value.ToString("#,#0.##' Р'"));
                    // The span is set before the space and discount are appended, and its
                    // exclusive bounds keep that later text from being struck through.
                    old.SetSpan(
                        new StrikethroughSpan(),
                        0,
                        old.Length(),
                        SpanTypes.ExclusiveExclusive);
                    old.Append(" ");

                    // Example: an online price of 750 against an old price of 1000 gives (0.75 -
                    // 1) * 100 = -25, shown as -25%; a higher online price gives a positive
                    // number.
                    var discount = Math.Round(((_product.OnlinePrice.Value / _product.OldPrice.Value) - 1) * 100);
                    old.Append(Html.FromHtml(string.Format(HtmlSaleComponentInOldPrice, discount)));
                    _oldPrice.TextFormatted = old;
                }
                else
                {
                    _oldPrice.Text = string.Empty;
                }

                _productPhoto.SetImageUrl(_product.Image.Small);
            }
        }
    }
}
