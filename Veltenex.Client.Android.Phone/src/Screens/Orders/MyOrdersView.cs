/*
 * Shows the user's order history as an expandable list with two sections: orders still in progress
 * first, then completed or rejected orders under an archive header. The screen is its own list
 * adapter, so its two in-memory lists supply the group counts, row ids and row views directly, and
 * a DataSetObservable tells the list when they change. Attaching to the window starts a paged
 * history download whose pages collect in one list until the reported total is reached, and
 * detaching aborts it. Tapping a row opens order details, and GetState/SetState let that details
 * screen be rebuilt. Each row cell fetches its own product count and preview image and caches both
 * statically by order id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Search;

namespace Veltenex.Client.Android.Phone.Screens.Orders {
    public class MyOrdersView : CustomScreenView, IExpandableListAdapter {
        private const string ScreenTitle = "Мои заказы";
        private const string DataLoadErrorMessage = "Не удалось загрузить список заказов";

        private const string TitleLabelText = "Архив заказов";
        private const string TitleLabelTextNoOrders = "Нет заказов";

        private const string CompletedStatusCode = "completed";
        private const string RejectedStatusCode = "rejected";

        /// <summary>
        /// Holds the history page request in flight, or null when none is pending;
        /// OnDetachedFromWindow uses it to abort.
        /// </summary>
        private IRequestAsyncHandle _requestHandle;
        private ExpandableListView _orderList;
        private DataSetObservable _dataSetObservable;
        private List<OrderInfo> _processingOrders;
        private List<OrderInfo> _archiveOrders;
        /// <summary>
        /// Set only when a details screen was opened from this list; GetState saves state only
        /// while it is non-null.
        /// </summary>
        private OrderDetailsView _nextScreen;
        private int _orderId;

        public MyOrdersView() : 
            base(LeftButtonTypes.Menu, false) {
            // The observable must exist before SetAdapter below, because the list registers its
            // observer through RegisterDataSetObserver during that call.
            _dataSetObservable = new DataSetObservable();
            _processingOrders = new List<OrderInfo>();
            _archiveOrders = new List<OrderInfo>();
            Title = ScreenTitle;
            AddActionButton(Resource.Drawable.ButtonSearch, OnSearchButtonClick);
            AddMainMenuButton();
            _orderList = new ExpandableListView(Context);
            _orderList.SetAdapter(this);
            _orderList.VerticalFadingEdgeEnabled = false;
            _orderList.Divider = null;
            _orderList.DividerHeight = 0;
            _orderList.CacheColorHint = Color.Transparent;
            // Both lists are still empty here, so GroupCount is 2 and both groups can be expanded;
            // OnGroupCollapsed keeps them expanded afterwards.
            _orderList.ExpandGroup(0);
            _orderList.ExpandGroup(1);
            _orderList.SetGroupIndicator(null);
            _orderList.ChildClick += HandleChildClick;
            _orderList.SetClipToPadding(false);
            _orderList.SetPaddingInDp(14);
            // An empty drawable replaces the list's default selector, so the cells' own background
            // selector gives the press feedback.
            _orderList.Selector = new BitmapDrawable();
            _orderList.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            ContentView.AddView
            (
                _orderList,
                ViewGroup.LayoutParams.FillParent,
                ViewGroup.LayoutParams.FillParent
            );
        }

        /// <summary>
        /// The archive group is kept when it has orders or when nothing is in progress, so its
        /// header can show the empty-state text. Examples: 3 in progress and 0 archived gives 1; 0
        /// and 0 gives 2; 2 and 5 gives 2.
        /// </summary>
        public int GroupCount {
            get {
                if (_archiveOrders.Count > 0 || _processingOrders.Count == 0) {
                    return 2;
                }
                return 1;
            }
        }

        public bool HasStableIds {
            get {
                return true;
            }
        }

        public bool IsEmpty {
            get {
                return GetChildrenCount(0) + GetChildrenCount(1) == 0;
            }
        }

        private void OnSearchButtonClick() {
            new MainSearchView().Navigate();
        }

        private void HandleChildClick(object sender, ExpandableListView.ChildClickEventArgs e) {
            // Group 0 is always the in-progress list and group 1 the archive, the same mapping
            // GetChildId and GetChildView use.
            _orderId = e.GroupPosition == 0 ? _processingOrders[e.ChildPosition].Id : _archiveOrders[e.ChildPosition].Id;
            _nextScreen = new OrderDetailsView(_orderId);
            _nextScreen.Navigate();
        }

        /// <summary>
        /// With no user region set, nothing is requested and no wait indicator is shown.
        /// </summary>
        private void BeginLoadOrders() {
            int? userRegionId = VeltenexApplication.Logic.UserRegionId;
            if (userRegionId.HasValue) {
                StartWait(false);
                // The first call passes null limit and offset, and it passes an empty list as the
                // state, which OnOrdersLoad fills page by page.
                _requestHandle = VeltenexApplication.Logic.CommunicationController.GetOrdersHistory
                (
                    null,
                    null,
                    OnOrdersLoad,
                    new List<OrderInfo>()
                );
            }
        }

        /// <summary>
        /// Runs off the UI thread, so the alert, StopWait and all changes to the adapter's lists
        /// are marshalled back to it.
        /// </summary>
        private void OnOrdersLoad(Response<OrderList> response, object state) {
            _requestHandle = null;
            if (response.Error != null) {
                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage);
                UiHelper.RunOnUiThread(StopWait);
            } else {
                // The state is the same list object passed with every page request, so the pages
                // add up in it across calls.
                List<OrderInfo> orders = (List<OrderInfo>)state;
                orders.AddRange(response.Result.Orders);
                // Paging example: Total 45 with 20 orders per page requests offset 20 next, then
                // offset 40; once 45 are held, the branch below publishes them.
                if (response.Result.Total > orders.Count) {
                    _requestHandle = VeltenexApplication.Logic.CommunicationController.GetOrdersHistory
                    (
                        response.Result.Limit,
                        orders.Count,
                        OnOrdersLoad,
                        orders
                    );
                } else {
                    UiHelper.RunOnUiThread 
                    (
                        () => {
                            // The lists are replaced only on the UI thread, right before
                            // NotifyChanged, so the list never reads them while they are
                            // half-filled.
                            _processingOrders.Clear();
                            _archiveOrders.Clear();
                            _processingOrders.AddRange(orders.Where(order => !IsArchived(order)));
                            _archiveOrders.AddRange(orders.Where(order => IsArchived(order)));
                            _dataSetObservable.NotifyChanged();
                            // A group can appear again when GroupCount goes from 1 to 2, so both
                            // groups are expanded again after the data change.
                            _orderList.ExpandGroup(0);
                            _orderList.ExpandGroup(1);
                            StopWait();
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Any status other than these two counts as in progress.
        /// </summary>
        private bool IsArchived(OrderInfo order) {
            return order.StatusCode == CompletedStatusCode || order.StatusCode == RejectedStatusCode;
        }

        protected override void OnAttachedToWindow() {
            base.OnAttachedToWindow();
            VeltenexApplication.Logic.AnalyticsController.TrackMyOrdersScreen(VeltenexApplication.Logic.UserId);
            BeginLoadOrders();
            // Clearing this when the screen comes back from details makes GetState return null
            // until another order is opened.
            _nextScreen = null;
        }

        protected override void OnDetachedFromWindow() {
            base.OnDetachedFromWindow();
            if (_requestHandle != null) {
                // Without this, OnOrdersLoad could still run after the screen is gone and change
                // lists that nothing shows.
                _requestHandle.Abort();
                _requestHandle = null;
            }
        }

        #region IExpandableListAdapter

        public void RegisterDataSetObserver(DataSetObserver observer) {
            _dataSetObservable.RegisterObserver(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer) {
            _dataSetObservable.UnregisterObserver(observer);
        }

        public bool AreAllItemsEnabled() {
            return true;
        }

        /// <summary>
        /// Rows are built straight from the order lists in GetChildView, so no child object is
        /// provided.
        /// </summary>
        public Java.Lang.Object GetChild(int groupPosition, int childPosition) {
            return null;
        }

        public long GetChildId(int groupPosition, int childPosition) {
            // Uses the order Id, which, together with HasStableIds, lets the list keep track of
            // rows across data changes.
            return groupPosition == 0 ? _processingOrders[childPosition].Id : _archiveOrders[childPosition].Id;
        }

        public int GetChildrenCount(int groupPosition) {
            return groupPosition == 0 ? _processingOrders.Count : _archiveOrders.Count;
        }

        public View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) {
            OrderInfoCellView childView = convertView as OrderInfoCellView ?? new OrderInfoCellView(Context);
            childView.Order = groupPosition == 0 ? _processingOrders[childPosition] : _archiveOrders[childPosition];
            return childView;
        }

        public long GetCombinedChildId(long groupId, long childId) {
            // Only the order id is used, and group ids are just the positions 0 and 1.
            return childId;
        }

        public long GetCombinedGroupId(long groupId) {
            return groupId;
        }

        public Java.Lang.Object GetGroup(int groupPosition) {
            return null;
        }

        public long GetGroupId(int groupPosition) {
            return groupPosition;
        }
        
        public View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent) {
            TextView groupView = convertView as TextView ?? new TextView(Context);
            // The header text depends on the total count across both groups, not only this group:
            // "archive" when any order exists, otherwise the no-orders text.
            groupView.Text = GetChildrenCount(0) + GetChildrenCount(1) > 0 ? TitleLabelText : TitleLabelTextNoOrders;
            groupView.Typeface = FontsHelper.RobotoLightItalic;
            groupView.SetTextSize(ComplexUnitType.Sp, 16f);
            groupView.SetPaddingInDp(14, 1, 14, 10);
            groupView.Gravity = GravityFlags.Bottom;
            // The group 0 header is collapsed to zero height, so in-progress orders show no
            // header, and only group 1 shows its title bar.
            if (groupPosition == 0) {
                groupView.SetHeight(0);
            } else {
                groupView.SetHeight(48.DpToPixels());
            }
            return groupView;
        }

        public bool IsChildSelectable(int groupPosition, int childPosition) {
            // Express orders are reported as not selectable, so the list treats those rows as
            // disabled.
            return groupPosition == 0 ? !_processingOrders[childPosition].Express : !_archiveOrders[childPosition].Express;
        }

        public void OnGroupCollapsed(int groupPosition) {
            // Expanding again on every collapse keeps both sections open, and the group indicator
            // was hidden in the constructor for the same reason.
            _orderList.ExpandGroup(groupPosition);
        }

        public void OnGroupExpanded(int groupPosition) {
        }

        #endregion

        public override ViewState GetState() {
            // Saves the opened order id together with the details screen's own state, so the two
            // can be restored as a chain.
            return _nextScreen == null ? null : new State
            {
                OrderId = _orderId,
                NextViewState = _nextScreen.GetState()
            };
        }

        public override void SetState(ViewState state) {
            State localState = state as State;
            if (localState != null) {
                // Restoring opens the details screen again first, then passes it its saved state.
                _nextScreen = new OrderDetailsView(localState.OrderId);
                _nextScreen.Navigate();
                _nextScreen.SetState(localState.NextViewState);
            }
        }

        [Serializable]
        public class State : ViewState {
            public int OrderId { get; set; }
        }

        private class OrderInfoCellView : LinearLayout {
            private const int StatusLabelTextColorGray = 0x9B9B9B;
            private const int StatusLabelTextColorRed = 0xDC1414;
            private const int StatusLabelTextColorGreen = 0x379D37;

            private const string ReadyStatusCode = "ready";
            private const string RejectedStatusCode = "rejected";

            /// <summary>
            /// Static and shared by every cell, keyed by order id, so recycled or rebuilt rows skip
            /// the network for orders already loaded.
            /// </summary>
            private static Dictionary<int, string> _orderImageCache = new Dictionary<int, string>();
            private static Dictionary<int, int> _orderCountCache = new Dictionary<int, int>();

            private WebImageView _orderImage;
            private TextView _idLabel;
            private TextView _costLabel;
            private TextView _statusLabel;
            private TextView _countLabel;
            private OrderInfo _order;
            /// <summary>
            /// Only one outstanding details or product request is kept per cell, and each callback
            /// clears it.
            /// </summary>
            private IRequestAsyncHandle _requestHandle;

            public OrderInfoCellView(Context context) :
                base(context) {
                SetBackgroundResource(Resource.Drawable.ListCellSelector);
                SetVerticalGravity(GravityFlags.Center);
                this.SetPaddingInDp(0);
                _orderImage = new WebImageView(Context);
                _orderImage.SetPaddingInDp(14, 7);
                this.AddViewInDp(_orderImage, 70, 60);
                LinearLayout labelsLayoutContainer = new LinearLayout(Context);
                labelsLayoutContainer.Orientation = Orientation.Vertical;
                this.AddViewWithMarginsAndWeightInDp(labelsLayoutContainer, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent, 0, 3, 1f);
                _idLabel = new TextView(Context);
                _idLabel.Typeface = FontsHelper.RobotoRegular;
                _idLabel.SetTextSize(ComplexUnitType.Sp, 14f);
                labelsLayoutContainer.AddViewInDpWithWeight(_idLabel, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 1f);
                LinearLayout costLayout = new LinearLayout(Context);
                costLayout.SetVerticalGravity(GravityFlags.Center);
                labelsLayoutContainer.AddViewInDpWithWeight(costLayout, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1f);
                _costLabel = new TextView(Context);
                _costLabel.Typeface = FontsHelper.RobotoBold;
                _costLabel.SetTextSize(ComplexUnitType.Sp, 14f);
                costLayout.AddView(_costLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                _countLabel = new TextView(Context);
                _countLabel.Typeface = FontsHelper.RobotoRegular;
                _countLabel.SetTextSize(ComplexUnitType.Sp, 14f);
                costLayout.AddViewWithMarginsInDp(_countLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 14, 0);
                _statusLabel = new TextView(Context);
                _statusLabel.Typeface = FontsHelper.RobotoRegular;
                _statusLabel.SetTextSize(ComplexUnitType.Sp, 10f);
                labelsLayoutContainer.AddView(_statusLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }

            public OrderInfo Order {
                get {
                    return _order;
                }
                set {
                    _order = value;
                    Update();
                }
            }

            /// <summary>
            /// Called from the Order setter each time a recycled cell is bound to a new order.
            /// </summary>
            public void Update() {
                if (_order.StatusCode == ReadyStatusCode) {
                    _statusLabel.SetTextColor(UiHelper.RgbColor(StatusLabelTextColorGreen));
                } else if (_order.StatusCode == RejectedStatusCode) {
                    _statusLabel.SetTextColor(UiHelper.RgbColor(StatusLabelTextColorRed));
                } else {
                    _statusLabel.SetTextColor(UiHelper.RgbColor(StatusLabelTextColorGray));
                }
                _statusLabel.Text = _order.Status;
                // Groups thousands, shows up to two decimals and adds a space and a fixed trailing
                // character; 1234.5 prints as "1,234.5" plus that suffix, with separators taken
                // from the current culture.
                _costLabel.Text = _order.GrandTotal.ToString("#,#0.##' \uF888'");
                _idLabel.Text = _order.IncrementId;
                if (_requestHandle != null) {
                    // A recycled cell may still have a request running for its previous order; it
                    // is aborted so that order's result is not loaded into this row.
                    _requestHandle.Abort();
                }
                bool requestWasGenerated = false;
                string orderImageUrl;
                if (_orderImageCache.TryGetValue(_order.Id, out orderImageUrl)) {
                    _orderImage.SetImageUrl(orderImageUrl);
                } else {
                    _orderImage.ShowIndicator();
                    // This request has no state argument, so its callback also goes on to fetch
                    // the product image; the same response fills in the count.
                    _requestHandle = VeltenexApplication.Logic.CommunicationController.GetOrderDetails(_order.Id, OnOrderDetailsLoaded);
                    requestWasGenerated = true;
                }
                int orderCount;
                if (_orderCountCache.TryGetValue(_order.Id, out orderCount)) {
                    _countLabel.Text = String.Format("({0})", FormatHelper.ProductsCount(orderCount));
                } else if (!requestWasGenerated) {
                    _requestHandle = VeltenexApplication.Logic.CommunicationController.GetOrderDetails
                    (
                        _order.Id,
                        OnOrderDetailsLoaded,
                        true
                    );
                }
            }

            private void OnOrderDetailsLoaded(Response<OrderDetails> response, object state) {
                _requestHandle = null;
                if (response.Result != null) {
                    // The count is read on the calling thread, and only the label and cache update
                    // run on the UI thread.
                    int productCount = response.Result.Items.Count;
                    UiHelper.RunOnUiThread
                    (
                        ()
                        => {
                            _countLabel.Text = String.Format("({0})", FormatHelper.ProductsCount(productCount));
                            // The key is checked first because another cell showing the same order
                            // may have added it already, and Add throws on duplicates.
                            if (!_orderCountCache.ContainsKey(_order.Id)) {
                                _orderCountCache.Add(_order.Id, productCount);
                            }
                        }
                    );
                    if (state == null) {
                        // The first item's product supplies the row's preview image and, through
                        // its result, the image cache.
                        _requestHandle = VeltenexApplication.Logic.CommunicationController.GetProductDetails
                        (
                            VeltenexApplication.Logic.UserRegion.Id,
                            response.Result.Items[0].Id,
                            OnProductDetailsLoaded
                        );
                    }
                } else {
                    // On failure, the image fetch chain stops here, so the loading indicator has
                    // to be hidden.
                    Post(_orderImage.HideIndicator);
                }
            }

            private void OnProductDetailsLoaded(Response<ProductDetails> response, object state) {
                _requestHandle = null;
                if (response.Result != null) {
                    string imageUrl = response.Result.PreviewSmallPhoto;
                    UiHelper.RunOnUiThread
                    (
                        ()
                        => {
                            // Guarded for the same duplicate-key reason as the count cache.
                            if (!_orderImageCache.ContainsKey(_order.Id)) {
                                _orderImageCache.Add(_order.Id, imageUrl);
                            }
                            _orderImage.HideIndicator();
                            _orderImage.SetImageUrl(imageUrl);
                        }
                    );
                } else {
                    UiHelper.RunOnUiThread(_orderImage.HideIndicator);
                }
            }

            protected override void OnDetachedFromWindow() {
                base.OnDetachedFromWindow();
                if (_requestHandle != null) {
                    _requestHandle.Abort();
                    _requestHandle = null;
                }
                // Frees the loaded image when the cell leaves the window; Update sets it again
                // from the cache or the network when the cell is bound.
                _orderImage.FreeImage();
            }
        }
    }
}
