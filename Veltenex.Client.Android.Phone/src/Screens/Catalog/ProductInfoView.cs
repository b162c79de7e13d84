/*
 * Shows one product's details screen: images, name, prices, a sale countdown, description, first
 * specification group, reviews, accessories, similar items, and the stores that stock the product.
 * Loading is a chain of callbacks that each marshal onto the UI thread. Product details come
 * first, then stores are joined against the product's stock levels, and reviews are fetched page
 * by page only when the details list some. UpdateHeader fills the header from the loaded details
 * and reviews. The class also acts as the adapter for the list of bets and stores, and as the
 * pager's page listener. GetState and SetState record and recreate whichever child screen was
 * opened from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Actions;
using Veltenex.Client.Android.Phone.Screens.Buy;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Calvalin.Logging;
using View = Android.Views.View;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
    /// <summary>
    /// The screen is its own two-group adapter, with auction bets in group 0 and stores in group 1.
    /// It also receives page-scroll callbacks through the line indicator attached to the image
    /// pager.
    /// </summary>
    public class ProductInfoView : CustomScreenView, IExpandableListAdapter, global::Android.Support.V4.View.ViewPager.IOnPageChangeListener
    {
        #region Constants

        private const string DataLoadErrorMessage = "Ошибка загрузки данных о товаре";
        private const string BuyTitle = "Купить";
        private const string HtmlNewLine = "<br />\n";
        private const string HtmlPropertyRow = "{0}: {1}<br />\n";
        private const string StoresHeaderTitle = "Наличие в магазинах:";
        private const string AllTitle = "Все";
        private const string AddToCompareButtonTitle = "Добавить к сравнению";
        private const string AddQuestionButtonTitle = "Задать вопрос";
        private const string AccessoriesTitle = "Аксессуары:";
        private const string UpSellTitle = "Похожие товары:";

        #endregion

        #region Fields

        private global::Android.Support.V4.View.ViewPager _productImages;
        private ImagesAdapter _imagesAdapter;
        private TextView _name;
        private TextView _time;
        private TextView _price;
        private TextView _oldPrice;
        private TextView _description;
        private TextView _generalProperties;
        private Button _buyButton;
        private Button _allPropertiesButton;
        private Button _allReviewsButton;
        private Button _accessoriesButton;
        private Button _upSellButton;

        private RatingBar _ratingBar;
        private ReviewsStatsView _reviewsStatsView;

        private View _shareButton;

        /// <summary>
        /// The child screen last opened from here. GetState serialises it and SetState rebuilds it;
        /// OnAttachedToWindow clears it when this screen is shown again.
        /// </summary>
        private CustomScreenView _nextView;
        /// <summary>
        /// The single request in flight. Each load callback clears it before possibly starting the
        /// next request, and OnDetachedFromWindow aborts whatever is still pending.
        /// </summary>
        private IRequestAsyncHandle _requestHandle;

        private ExpandableListView _storeAndBetList;
        /// <summary>
        /// Holds the observers the ExpandableListView registers through RegisterDataSetObserver.
        /// NotifyChanged makes the list re-read counts and child views after stores are added or
        /// re-sorted.
        /// </summary>
        private DataSetObservable _dataSetObservable;

        private List<StoreInfo> _stores;
        private List<AuctionBet> _bets;
        private List<Review> _reviews;

        private ProductDetails _productFullInfo;

        /// <summary>
        /// Null until the location service answers. While it is null, stores sort by name and show
        /// no distance.
        /// </summary>
        private Location _currentLocation;

        /// <summary>
        /// Ticks once a second on a timer thread, and its handler posts UpdateTimer to the UI
        /// thread. It is closed and set to null when the sale countdown goes negative or the user
        /// leaves, so every use checks for null first.
        /// </summary>
        private System.Timers.Timer _timerUpdater;

        /// <summary>
        /// True while the user is dragging the image pager. While it is set, DispatchTouchEvent
        /// sends touches straight to the pager instead of the scrolling list.
        /// </summary>
        private bool _viewPagerIsScrolling;

        /// <summary>
        /// Id of the store or product whose screen was opened last. GetState stores it for Map and
        /// Info child screens.
        /// </summary>
        private int _savedId;

        private int _productId;

        private LinearLayout _addReviewLayer;

        private LinearLayout _reviewsLayout;

        private LinearLayout _reviewCellsLayout;

        private LinearLayout _accessoriesLayout;

        private LinearLayout _accessoriesItemsLayout;

        private LinearLayout _upSellLayout;

        private LinearLayout _upSellItemsLayout;

        private LinePageIndicator _pageIndicator;

        private ImageView _moreButton;

        #endregion

        /// <summary>
        /// Builds the whole view tree with no product data. The list shows the header (images,
        /// price, description, properties, reviews), the two adapter groups, and the footer
        /// (accessories, similar items). It stays invisible until loading finishes.
        /// </summary>
        public ProductInfoView(string title, int productId) : base(false)
        {
            Title = title;
            _productId = productId;
            _reviews = new List<Review>();
            _dataSetObservable = new DataSetObservable();
            _stores = new List<StoreInfo>();
            _bets = new List<AuctionBet>();

            _shareButton = AddActionButton(Resource.Drawable.ActionButtonShareImageStates, OnShareButtonClick);
            // Hidden until stores have loaded, because the share dialog is built from the loaded
            // product details.
            _shareButton.Visibility = ViewStates.Gone;

            //  Store list

            LinearLayout headerView = new LinearLayout(Context);
            headerView.Orientation = Orientation.Vertical;
            headerView.SetBackgroundDrawable(UiHelper.CreateRectDrawable(14, 1));
            headerView.SetPaddingInDp(14);
            headerView.SetClipToPadding(false);

            LinearLayout footerView = new LinearLayout(Context);
            footerView.Orientation = Orientation.Vertical;
            footerView.SetPaddingInDp(14, 7);

            _storeAndBetList = new ExpandableListView(Context);
            _storeAndBetList.VerticalFadingEdgeEnabled = false;
            _storeAndBetList.Divider = null;
            _storeAndBetList.DividerHeight = 0;
            _storeAndBetList.CacheColorHint = Color.Transparent;
            // The false argument makes the header row itself non-selectable. Only store rows react
            // to clicks.
            _storeAndBetList.AddHeaderView(headerView, null, false);
            _storeAndBetList.AddFooterView(footerView, null, false);
            // The adapter must be set before ExpandGroup, since expansion acts on the adapter's
            // groups.
            _storeAndBetList.SetAdapter(this);
            // Made visible by HandleStoresLoaded or HandleProductReviewsLoaded once all the data
            // needed for display has arrived.
            _storeAndBetList.Visibility = ViewStates.Invisible;
            _storeAndBetList.ExpandGroup(0);
            _storeAndBetList.ExpandGroup(1);
            _storeAndBetList.SetGroupIndicator(null);
            _storeAndBetList.ChildClick += HandleChildClick;

            ContentView.AddView(_storeAndBetList, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.FillParent);
            
            //  header

            RelativeLayout imagesLayout = new RelativeLayout(Context);
            headerView.AddView(imagesLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            _imagesAdapter = new ImagesAdapter(Context);
            _productImages = new global::Android.Support.V4.View.ViewPager(Context);
            _productImages.Adapter = _imagesAdapter;
            _productImages.SetPaddingInDp(0, 7);
            imagesLayout.AddView(_productImages, 
                                 ViewGroup.LayoutParams.FillParent, 
                                 UiHelper.DpToPixels(200));

            _time = new TextView(Context);
            _time.SetTextColor(Color.White);
            _time.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 14);
            _time.SetBackgroundResource(Resource.Drawable.TimerBackground);
            _time.Typeface = FontsHelper.RobotoItalic;
            var timeParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            timeParams.AddRule(LayoutRules.AlignParentTop);
            timeParams.AddRule(LayoutRules.AlignParentLeft);
            timeParams.SetMargins(0, UiHelper.DpToPixels(10), 0, 0);
            imagesLayout.AddView(_time, timeParams);

            _pageIndicator = new LinePageIndicator(Context);
            // The page-change listener is set on the indicator rather than the pager, so
            // OnPageScrollStateChanged reaches this screen through the indicator.
            _pageIndicator.SetViewPager(_productImages);
            _pageIndicator.SetStrokeWidth(UiHelper.DpToPixels(2));
            // Default dash length for the indicator. UpdateHeader shrinks it when the product has
            // more than seven images.
            _pageIndicator.SetLineLength(UiHelper.DpToPixels(33));
            _pageIndicator.SetPageColor(new Color(190, 190, 193));
            _pageIndicator.SetFillColor(new Color(145, 145, 148));
            _pageIndicator.SetOnPageChangeListener(this);
            headerView.AddView(_pageIndicator, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            LinearLayout nameLayout = new LinearLayout(Context);
            UiHelper.AddViewInDp(headerView, nameLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            //  name + more button

            _name = new TextView(Context);
            _name.Typeface = FontsHelper.RobotoRegular;
            _name.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 20);
            UiHelper.SetPaddingInDp(_name, 7, 14, 0, 0);
            UiHelper.AddViewWithMarginsAndWeightInDp(nameLayout, _name, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 0, 1);

            _moreButton = new ImageView(Context);
            _moreButton.SetImageResource(Resource.Drawable.ProductMoreButtonImage);
            _moreButton.SetPaddingInDp(14, 21, 14, 7);
            _moreButton.Click += HandleMoreClick;
            nameLayout.AddView(_moreButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            
            //  price

            LinearLayout priceLayout = new LinearLayout(Context);
            UiHelper.AddViewWithMarginsInDp(headerView, priceLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 7, 0);
            _price = new TextView(Context);
            _price.SetSingleLine();
            _price.Typeface = FontsHelper.RobotoBold;
            _price.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
#pragma warning disable 612
            _price.SetPadding(0, 0, UiHelper.DpToPixels(10), 0);
#pragma warning restore 612
            UiHelper.AddViewWithMarginsInDp(priceLayout, _price, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 7, 0, 7);
            _oldPrice = new TextView(Context);
            _oldPrice.SetSingleLine();
            _oldPrice.Typeface = FontsHelper.RobotoRegular;
            _oldPrice.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _oldPrice.SetTextColor(UiHelper.RgbColor(0x979A9D));
            // The old price takes the remaining row weight, which pushes the buy button to the
            // right edge.
            UiHelper.AddViewWithMarginsAndWeightInDp(priceLayout, _oldPrice, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);

            _buyButton = new Button(Context);
            _buyButton.Text = BuyTitle;
            _buyButton.Click += HandleBuyClick;
            _buyButton.Typeface = FontsHelper.RobotoRegular;
            _buyButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 15);
            _buyButton.SetHeight(UiHelper.DpToPixels(24));
            _buyButton.SetWidth(UiHelper.DpToPixels(100));
            _buyButton.SetBackgroundResource(Resource.Drawable.BlueButtonImage);
            UiHelper.AddViewWithMarginsInDp(priceLayout, _buyButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);

            View borderView = new View(Context);
            borderView.SetBackgroundColor(new Color(200, 200, 200));
            UiHelper.AddViewInDp(headerView, borderView, ViewGroup.LayoutParams.FillParent, 1);
            
            //  description

            _description = new TextView(Context);
            _description.Typeface = FontsHelper.RobotoRegular;
            _description.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _description.SetTextColor(new Color(80, 80, 80));
            UiHelper.AddViewWithMarginsInDp(headerView, _description, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 14, 14, 14, 0);

            //  general properties

            LinearLayout generalPropertiesLayout = new LinearLayout(Context);
            generalPropertiesLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            UiHelper.AddViewWithMarginsInDp(headerView, generalPropertiesLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 7, 0);
            TextView generalPropertiesHeader = new TextView(Context);
            generalPropertiesHeader.Text = "Характеристики";
            generalPropertiesHeader.Typeface = FontsHelper.RobotoLightItalic;
            generalPropertiesHeader.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(generalPropertiesLayout, generalPropertiesHeader, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);

            _allPropertiesButton = new Button(Context);
            _allPropertiesButton.Text = AllTitle;
            _allPropertiesButton.Click += HandleAllPropertiesClick;
            _allPropertiesButton.Typeface = FontsHelper.RobotoRegular;
            _allPropertiesButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _allPropertiesButton.SetTextColor(Color.White);
            _allPropertiesButton.SetBackgroundResource(Resource.Drawable.BlueButtonSmallImage);
            _allPropertiesButton.SetHeight(UiHelper.DpToPixels(17));
            _allPropertiesButton.SetPaddingInDp(10, 0);
            UiHelper.AddViewWithMarginsInDp(generalPropertiesLayout, _allPropertiesButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);

            _generalProperties = new TextView(Context);
            _generalProperties.Typeface = FontsHelper.RobotoRegular;
            _generalProperties.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _generalProperties.SetTextColor(new Color(80, 80, 80));
            UiHelper.AddViewWithMarginsInDp(headerView, _generalProperties, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 14, 0);
            
            //  reviews

            borderView = new View(Context);
            borderView.SetBackgroundColor(new Color(200, 200, 200));
            UiHelper.AddViewInDp(headerView, borderView, ViewGroup.LayoutParams.FillParent, 1);

            _reviewsLayout = new LinearLayout(Context);
            _reviewsLayout.Orientation = Orientation.Vertical;
            headerView.AddView(_reviewsLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            LinearLayout reviewsLayout = new LinearLayout(Context);
            reviewsLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            UiHelper.AddViewWithMarginsInDp(_reviewsLayout, reviewsLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 7, 0);
            TextView reviewsHeader = new TextView(Context);
            reviewsHeader.Text = "Отзывы";
            reviewsHeader.Typeface = FontsHelper.RobotoLightItalic;
            reviewsHeader.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(reviewsLayout, reviewsHeader, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);
            _allReviewsButton = new Button(Context);
            _allReviewsButton.Text = AllTitle;
            _allReviewsButton.Click += HandleAllReviewClick;
            _allReviewsButton.Typeface = FontsHelper.RobotoRegular;
            _allReviewsButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _allReviewsButton.SetTextColor(Color.White);
            _allReviewsButton.SetBackgroundResource(Resource.Drawable.BlueButtonSmallImage);
            _allReviewsButton.SetHeight(UiHelper.DpToPixels(17));
            _allReviewsButton.SetPaddingInDp(10, 0);
            UiHelper.AddViewWithMarginsInDp(reviewsLayout, _allReviewsButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);

            _reviewsStatsView = new ReviewsStatsView(Context);
            UiHelper.AddViewWithMarginsInDp(_reviewsLayout, _reviewsStatsView, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 14, 7);

            _reviewCellsLayout = new LinearLayout(Context);
            _reviewCellsLayout.Orientation = Orientation.Vertical;
            _reviewsLayout.AddView(_reviewCellsLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            //  add review text / ratingBar

            _addReviewLayer = new LinearLayout(Context);
            _addReviewLayer.Orientation = Orientation.Horizontal;
            _addReviewLayer.SetVerticalGravity(GravityFlags.Center);
            // The row and the rating bar share one touch handler, so a tap anywhere on the row
            // opens the add-review screen.
            _addReviewLayer.Touch += HandleRatingBarTouch;
            UiHelper.AddViewWithMarginsInDp(headerView, _addReviewLayer, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 7, 0);

            TextView addReviewText = new TextView(Context);
            addReviewText.Text = "Ваш отзыв";
            addReviewText.Typeface = FontsHelper.RobotoLightItalic;
            addReviewText.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(_addReviewLayer, addReviewText, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);

            _ratingBar = new RatingBar(Context, null, Resource.Attribute.ratingBarStyleMedium);
            _ratingBar.NumStars = 5;
            _ratingBar.Touch += HandleRatingBarTouch;
            UiHelper.AddViewWithMarginsInDp(_addReviewLayer, _ratingBar, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);
            //  accessories

            _accessoriesLayout = new LinearLayout(Context);
            _accessoriesLayout.Orientation = Orientation.Vertical;
            footerView.AddView(_accessoriesLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            LinearLayout accessoriesLayout = new LinearLayout(Context);
            accessoriesLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            UiHelper.AddViewWithMarginsInDp(_accessoriesLayout, accessoriesLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 7, 0);
            TextView accessoriesText = new TextView(Context);
            accessoriesText.Text = AccessoriesTitle;
            accessoriesText.Typeface = FontsHelper.RobotoLightItalic;
            accessoriesText.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(accessoriesLayout, accessoriesText, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);
            _accessoriesButton = new Button(Context);
            _accessoriesButton.Text = AllTitle;
            _accessoriesButton.Click += HandleAccessoriesClick;
            _accessoriesButton.Typeface = FontsHelper.RobotoRegular;
            _accessoriesButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _accessoriesButton.SetTextColor(Color.White);
            _accessoriesButton.SetBackgroundResource(Resource.Drawable.BlueButtonSmallImage);
            _accessoriesButton.SetHeight(UiHelper.DpToPixels(17));
            _accessoriesButton.SetPaddingInDp(10, 0);
            UiHelper.AddViewWithMarginsInDp(accessoriesLayout, _accessoriesButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);

            _accessoriesItemsLayout = new LinearLayout(Context);
            _accessoriesItemsLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            UiHelper.AddViewWithMarginsInDp(_accessoriesLayout, _accessoriesItemsLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, -5, 0);

            //  upsell 

            _upSellLayout = new LinearLayout(Context);
            _upSellLayout.Orientation = Orientation.Vertical;
            footerView.AddView(_upSellLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

            LinearLayout upSellLayout = new LinearLayout(Context);
            upSellLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            UiHelper.AddViewWithMarginsInDp(_upSellLayout, upSellLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 7, 0);
            TextView upSellText = new TextView(Context);
            upSellText.Text = UpSellTitle;
            upSellText.Typeface = FontsHelper.RobotoLightItalic;
            upSellText.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            UiHelper.AddViewWithMarginsAndWeightInDp(upSellLayout, upSellText, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 1);
            _upSellButton = new Button(Context);
            _upSellButton.Text = AllTitle;
            _upSellButton.Click += HandleUpSellClick;
            _upSellButton.Typeface = FontsHelper.RobotoRegular;
            _upSellButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _upSellButton.SetTextColor(Color.White);
            _upSellButton.SetBackgroundResource(Resource.Drawable.BlueButtonSmallImage);
            _upSellButton.SetHeight(UiHelper.DpToPixels(17));
            _upSellButton.SetPaddingInDp(10, 0);
            UiHelper.AddViewWithMarginsInDp(upSellLayout, _upSellButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7);
            
            _upSellItemsLayout = new LinearLayout(Context);
            _upSellItemsLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            UiHelper.AddViewWithMarginsInDp(_upSellLayout, _upSellItemsLayout, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, -5, 0);
            
            //  timer

            _timerUpdater = new System.Timers.Timer(1000);
            // Elapsed runs on a thread-pool thread, so view updates are posted to the UI thread.
            _timerUpdater.Elapsed += (sender, e) => Post(UpdateTimer);
        }

        public int ProductId
        {
            get { return _productId; }
        }

        #region ExpandableListAdapter

        /// <summary>
        /// Fixed at two groups: bets (0) and stores (1). A group with no children is drawn by
        /// GetGroupView as an empty View.
        /// </summary>
        public int GroupCount
        {
            get { return 2; }
        }

        public bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// Reported as non-empty whatever the bet and store counts are.
        /// </summary>
        public bool IsEmpty
        {
            get { return false; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Opens a one-entry menu under the more button; choosing index 0 adds the product to the
        /// comparison list.
        /// </summary>
        private void HandleMoreClick(object sender, EventArgs e)
        {
            List<string> popupMenu = new List<string>();
            popupMenu.Add(AddToCompareButtonTitle);
            DropDownList popup = new DropDownList(Context, popupMenu, index =>
                {
                    switch (index)
                    {
                        case 0:
                            HandleAddCompareClick(null, null);
                            break;
                    }
                });
            popup.Anchor = _moreButton;
            popup.Width = UiHelper.DpToPixels(250);
            popup.Show();
        }

        /// <summary>
        /// Reacts only when the finger lifts. It creates an AddReviewView for the loaded details,
        /// passing this screen, and marks the event handled so the touch goes no further.
        /// </summary>
        private void HandleRatingBarTouch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Up)
            {
                new AddReviewView(_productFullInfo, this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Passes the reviews already fetched, so the reviews screen shows the full list gathered
        /// by HandleProductReviewsLoaded.
        /// </summary>
        private void HandleAllReviewClick(object sender, EventArgs e)
        {
            _nextView = new ProductReviewsView(_productFullInfo, _reviews);
            _nextView.Navigate();
        }

        private void HandleUpSellClick(object sender, EventArgs e)
        {
            // Passes the unfiltered up-sell list, unlike the footer cells, which show only buyable
            // items. GetState later tells this screen apart from the accessories one by comparing
            // its title against UpSellTitle.
            _nextView = new ProductListView(UpSellTitle, _productFullInfo.UpSell);
            _nextView.Navigate();
        }

        private void HandleAccessoriesClick(object sender, EventArgs e)
        {
            _nextView = new ProductListView(AccessoriesTitle, _productFullInfo.Accessories);
            _nextView.Navigate();
        }

        private void HandleAddCompareClick(object sender, EventArgs e)
        {
            ProductsCompareView.Instance.AddProduct(_productFullInfo);
        }

        private void HandleAllPropertiesClick(object sender, EventArgs e)
        {
            _nextView = new ProductPropertiesView(_productFullInfo);
            _nextView.Navigate();
        }

        /// <summary>
        /// Starts loading only when no details are set yet. SetState assigns details for several
        /// child-screen kinds, and in that case the fetch is skipped. UpdateTimer runs first so the
        /// countdown is hidden while details are null.
        /// </summary>
        protected override void OnFirstLoad()
        {
            base.OnFirstLoad();

            if (_productFullInfo == null)
            {
                UpdateTimer();

                StartLoadProductFullInfo(_productId);
            }
        }

        private void HandleChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Only store rows (group 1) open a screen. It pushes the map screen, focuses it on the
            // tapped store, and keeps the store id so GetState can restore the map later.
            if (e.GroupPosition == 1 /* if it's a store */)
            {
                var mapView = VeltenexApplication.NavigationController.PushScreen<StoreListAndMapView>(true);
                _savedId = _stores[e.ChildPosition].Id;
                mapView.ShowStoreOnMap(_savedId, false);

                _nextView = mapView;
            }
        }

        /// <summary>
        /// Does nothing unless the product can be bought. In the two-item menu, index 1 adds to the
        /// basket and hands back the screen it opened as _nextView; any other index opens fast buy.
        /// </summary>
        private void HandleBuyClick(object sender, EventArgs e)
        {
            if (_productFullInfo.CanBuy)
            {
                List<string> popupMenu = new List<string>();
                popupMenu.Add("Быстрая покупка");
                popupMenu.Add("Добавить в корзину");
                DropDownList popup = new DropDownList(Context, popupMenu, index =>
                    {
                        if (index == 1 /* if it's not "Fast buy" option */)
                        {
                            BasketView.Instance.AddProduct(_productFullInfo, view => _nextView = view);
                        }
                        else
                        {
                            _nextView = new FastBuyView(_productFullInfo);
                            _nextView.Navigate();
                        }
                    });
                popup.Anchor = _buyButton;
                popup.Width = UiHelper.DpToPixels(227);
                popup.Show();
            }
        }

        #endregion

        #region ViewPager.IOnPageChangeListener

        public void OnPageScrollStateChanged(int state)
        {
            // Only the Dragging state counts as scrolling. Settling and idle both clear the flag.
            _viewPagerIsScrolling = state == global::Android.Support.V4.View.ViewPager.ScrollStateDragging;
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // nothing to do
        }

        public void OnPageSelected(int position)
        {
            // nothing to do
        }

        #endregion

        #region Overrides

        /// <summary>
        /// During a pager drag with more than one image, touches are passed to the pager directly
        /// instead of through the vertically scrolling list. The event is first moved into pager
        /// coordinates. For example, with this view at window (0,120) and the pager at (0,300), the
        /// offset is (0,-180), so a touch at y 200 reaches the pager as y 20. If the pager declines
        /// the event, the flag is cleared and later events take the normal path.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (_viewPagerIsScrolling && _productFullInfo != null && _productFullInfo.MediaGallery.Count > 1)
            {
                // Запрос touch-событий предназначенных для ViewPager (нужен для корректного горизонтального скроллинга)

                int[] posExpListView = new int[2];
                int[] posViewPager = new int[2];
                GetLocationInWindow(posExpListView);
                _productImages.GetLocationInWindow(posViewPager);

                // получаем ответ от ViewPager: Handled или нет
                e.OffsetLocation(posExpListView[0] - posViewPager[0], posExpListView[1] - posViewPager[1]);
                bool result = _productImages.OnTouchEvent(e);

                // если ViewPager не захотел обработать событие
                if (result == false)
                {
                    // передаем обработку события выше по иерархии
                    _viewPagerIsScrolling = false;
                }

                return result;
            }

            return base.DispatchTouchEvent(e);
        }

        /// <summary>
        /// Runs each time the screen is shown again. It records the visit for analytics, forgets
        /// the previous child screen, restarts the countdown timer if it still exists, and
        /// re-attaches the adapter with both groups expanded.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            VeltenexApplication.Logic.AnalyticsController.TrackProductInfoScreen(
                VeltenexApplication.Logic.UserId,
                product: null,
                action: null);

            _nextView = null;

            if (_timerUpdater != null)
            {
                _timerUpdater.Enabled = true;
            }

            _storeAndBetList.SetAdapter(this);
            _storeAndBetList.ExpandGroup(0);
            _storeAndBetList.ExpandGroup(1);
        }

        /// <summary>
        /// One day or more prints days and hours, e.g. 1 day 3 hours gives "1 д. 3 ч.". Anything
        /// shorter prints a padded clock, e.g. 2 h 5 min 9 s gives "02:05:09".
        /// </summary>
        private string FormatTime(TimeSpan time)
        {
            if (time.TotalDays >= 1)
            {
#pragma warning disable 612
                return time.ToString(@"d' д. 'h' ч.'");
#pragma warning restore 612
            }

#pragma warning disable 612
            return time.ToString(@"hh\:mm\:ss");
#pragma warning restore 612
        }

        /// <summary>
        /// Hides the countdown when there is no sale. Otherwise it shows the time left and enables
        /// buying only while at least one whole second remains.
        /// </summary>
        private void UpdateTimer()
        {
            if (_productFullInfo == null || _productFullInfo.OnSale == null)
            {
                _time.Visibility = ViewStates.Gone;

                return;
            }
            else
            {
                _time.Visibility = ViewStates.Visible;
            }

            var onSaleSpan = _productFullInfo.OnSaleSpan;
            // A negative span is clamped to zero and the timer is closed, so the display freezes
            // at "00:00:00". With 0.5 s left, the timer keeps running, the text reads "00:00:00",
            // and the buy button is already disabled.
            if (onSaleSpan.TotalSeconds < 0)
            {
                onSaleSpan = new TimeSpan();
                if (_timerUpdater != null)
                {
                    _timerUpdater.Close();
                    _timerUpdater = null;
                }
            }

            _time.Text = FormatTime(onSaleSpan);
            _buyButton.Enabled = onSaleSpan.TotalSeconds >= 1;
        }

        private void SortBets()
        {
            if (_bets.Count == 0)
            {
                return;
            }

            // Sorts newest first by comparing b against a.
            _bets.Sort((a, b) => b.PlacedAt.CompareTo(a.PlacedAt));
        }

        /// <summary>
        /// Sorts by store name until a location is known, then by distance from it, nearest first.
        /// The distance of each store is recomputed on every comparison.
        /// </summary>
        private void SortStores()
        {
            if (_stores.Count == 0)
            {
                return;
            }

            if (_currentLocation == null)
            {
                _stores.Sort((a, b) => a.Name.CompareTo(b.Name));
            }
            else
            {
                _stores.Sort((a, b) =>
                {
                    double distanceA = VeltenexApplication.Logic.LocationService.GetDistance(_currentLocation, a.Location);
                    double distanceB = VeltenexApplication.Logic.LocationService.GetDistance(_currentLocation, b.Location);
                    return distanceA.CompareTo(distanceB);
                });
            }
        }

        private void StartLoadReviews()
        {
            // Null limit and offset request the first page. Later pages are requested from
            // HandleProductReviewsLoaded.
            _requestHandle = VeltenexApplication.Logic.CommunicationController.GetProductReviews(_productId, null, null, HandleProductReviewsLoaded, null);
        }

        /// <summary>
        /// Collects reviews page by page until Total is reached. For example, with Total 25 and
        /// Limit 10, requests go out at offsets 10 and 20, and after the third page the count is
        /// 25, so the list is shown and the header is refilled. On an error, an alert offers to
        /// close the screen.
        /// </summary>
        private void HandleProductReviewsLoaded(Response<ProductReviewList> response, object state)
        {
            _requestHandle = null;

            if (response.Error != null)
            {
                UiHelper.RunOnUiThread(() => StopWait());
                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, () => NavigateBack(), "Закрыть", "Ошибка");
            }
            else
            {
                _reviews.AddRange(response.Result.Reviews);
                if (response.Result.Total > _reviews.Count)
                {
                    _requestHandle = VeltenexApplication.Logic.CommunicationController.GetProductReviews(_productId, response.Result.Limit, _reviews.Count, HandleProductReviewsLoaded, null);
                }
                else
                {
                    UiHelper.RunOnUiThread(() =>
                        {
                            _storeAndBetList.Visibility = ViewStates.Visible;
                            StopWait();
                            UpdateHeader();
                        });
                }
            }
        }

        protected void OnShareButtonClick()
        {
            var content = new ShareView(Context, _productFullInfo);
            var ai = AlertHelper.ShowDialog(null, "Рассказать друзьям", content);

            content.ClickShare += ai.DismissFull;
        }

        private void StartLoadProductFullInfo(int productId)
        {
            // Without a user region it returns before StartWait, so nothing is loaded and the list
            // stays invisible.
            var region = VeltenexApplication.Logic.UserRegion;
            if (region == null)
            {
                return;
            }

            StartWait(false);
            _requestHandle = VeltenexApplication.Logic.CommunicationController.GetProductDetails(region.Id, productId, HandleProductDetailsLoaded);
        }

        private void HandleProductDetailsLoaded(Response<ProductDetails> response, object state)
        {
            // Runs outside the UI thread's control, so view work is posted back to it. On success,
            // the stores request starts before the header is filled.
            _requestHandle = null;

            if (response.Error != null)
            {
                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, () => OnLeftButtonClick(), "Закрыть", "Ошибка");
                Post(() => { StopWait(); });
            }
            else
            {
                _productFullInfo = response.Result;

                var region = VeltenexApplication.Logic.UserRegion;
                _requestHandle = VeltenexApplication.Logic.GetStores(region.Id, HandleStoresLoaded);

                // The header is filled as soon as details arrive. HandleProductReviewsLoaded fills
                // it again once reviews exist.
                Post(() => { UpdateHeader(); });
            }
        }

        private void HandleStoresLoaded(Response<StoreList> response, object state)
        {
            _requestHandle = null;

            if (response.Error != null)
            {
                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, () => OnLeftButtonClick(), "Закрыть", "Ошибка");
                Post(() => { StopWait(); });
            }
            else
            {
                // Everything runs inside Post because it touches views and lists the adapter
                // reads.
                Post(() =>
                    {
                        // The join keeps only stores named in the product's stock levels. A store
                        // appears once for each stock level that names it.
                        var stores = from stockLevel in _productFullInfo.StockLevels
                                     join store in response.Result.Stores
                                         on stockLevel.StoreId equals store.Id
                                     select store;

                        _stores.AddRange(stores);
                        SortStores();
                        _dataSetObservable.NotifyChanged();

                        _shareButton.Visibility = ViewStates.Visible;

                        // update location and sort stores in the list
                        VeltenexApplication.Logic.LocationService.TryUpdateLocation(HandleLocationUpdated);

                        // When the details list no reviews, loading ends here. Otherwise the list
                        // stays hidden until every review page has arrived.
                        if (_productFullInfo.Reviews != null && _productFullInfo.Reviews.Count > 0)
                        {
                            StartLoadReviews();
                        }
                        else
                        {
                            _storeAndBetList.Visibility = ViewStates.Visible;
                            StopWait();
                        }
                    });
            }
        }

        /// <summary>
        /// Replaces the name sort with a distance sort and makes the list redraw rows with
        /// distances.
        /// </summary>
        private void HandleLocationUpdated(Location location)
        {
            _currentLocation = location;
            SortStores();
            _dataSetObservable.NotifyChanged();
        }

        /// <summary>
        /// Fills the header and footer from _productFullInfo and _reviews. It is called once after
        /// details arrive and again after reviews load. Review cells are rebuilt on each call, but
        /// accessory and up-sell cells are created only while their layouts are empty.
        /// </summary>
        private void UpdateHeader()
        {
            UpdateTimer();

            _name.Text = _productFullInfo.NameWithBrand;

            if (_productFullInfo.OnlinePrice != null)
            {
                decimal price = _productFullInfo.OnlinePrice.Value;
                // Group separators and up to two decimals, followed by a fixed symbol, e.g.
                // 12345.5 gives "12,345.5" in a culture that uses commas.
                _price.Text = price.ToString("#,#0.##' \uF888'");
                _price.Visibility = ViewStates.Visible;
            }
            else
            {
                _price.Visibility = ViewStates.Gone;
            }

            if (_productFullInfo.OldPrice != null)
            {
                var oldPriceText = new SpannableStringBuilder();
                decimal oldPrice = _productFullInfo.OldPrice.Value;
                oldPriceText.Append(oldPrice.ToString("#,#0.##") + " Р");
                // The strikethrough span covers the whole old-price string.
                oldPriceText.SetSpan(new StrikethroughSpan(), 0, oldPriceText.Length(), SpanTypes.ExclusiveExclusive);

                _oldPrice.TextFormatted = oldPriceText;
            }
            else
            {
                // Invisible rather than Gone keeps the row layout the same whether or not an old
                // price exists.
                _oldPrice.Visibility = ViewStates.Invisible;
            }

            _time.Visibility = _productFullInfo.OnSale == null ? ViewStates.Gone : ViewStates.Visible;

            // Overrides the enabled state UpdateTimer set at the top of this method until the next
            // timer tick.
            _buyButton.Enabled = _productFullInfo.CanBuy;

            if (_productFullInfo.Description != null)
            {
                _description.TextFormatted = Html.FromHtml(_productFullInfo.Description);
            }
            else
            {
                _description.Visibility = ViewStates.Gone;
            }

            string generalProperties = string.Empty;

            _allPropertiesButton.Visibility = ViewStates.Gone;

            // Only the first specification group is shown inline, one "name: value" HTML row per
            // property. The All button appears only when further groups exist.
            if (_productFullInfo.Specifications != null && _productFullInfo.Specifications.Count > 0)
            {
                var firstGroup = _productFullInfo.Specifications[0];
                foreach (var property in firstGroup.Properties)
                {
                    generalProperties += string.Format(HtmlPropertyRow, property.Name, property.Value);
                }
                if (_productFullInfo.Specifications.Count > 1)
                {
                    _allPropertiesButton.Visibility = ViewStates.Visible;
                }
            }

            _generalProperties.TextFormatted = Html.FromHtml(generalProperties);

            // images
            var images = from imgDetails in _productFullInfo.MediaGallery select imgDetails.MediumImage;
            // Beyond seven images the indicator dashes shrink so the total width stays about that
            // of seven. For example, 14 images with 33 dp equal to 66 px give 66 * 7 / 14 = 33 px
            // per dash, using integer division.
            if (images.Count() > 7)
            {
                _pageIndicator.SetLineLength(UiHelper.DpToPixels(33) * 7 / images.Count());
            }
            _imagesAdapter.SetImages(images);

            // product reviews

            _reviewCellsLayout.RemoveAllViews();
            // With reviews, the stats and at most the first two reviews are shown, and the
            // add-review row is hidden. Without reviews, only the add-review row is shown.
            if (_reviews.Any())
            {
                _reviewsStatsView.CalcStat(_reviews);
                
                _reviewsLayout.Visibility = ViewStates.Visible;
                _addReviewLayer.Visibility = ViewStates.Gone;

                for (int i = 0; i < _reviews.Count && i < 2; i++)
                {
                    var cell = new ProductReviewsView.ReviewCellView(Context);
                    cell.SetBackgroundDrawable(null);
                    cell.Review = _reviews[i];
                    _reviewCellsLayout.AddView(cell);
                }
            }
            else
            {
                _reviewsLayout.Visibility = ViewStates.Gone;
                _addReviewLayer.Visibility = ViewStates.Visible;
            }

            // accessories

            if (_productFullInfo.Accessories != null && _productFullInfo.Accessories.Count(p => p.CanBuy) > 0)
            {
                var accessories = _productFullInfo.Accessories.Where(p => p.CanBuy).ToList();
                _accessoriesLayout.Visibility = ViewStates.Visible;

                if (_accessoriesItemsLayout.ChildCount == 0)
                {
                    for (int i = 0; i < 3 && i < accessories.Count; i++)
                    {
                        var accessoryCell = new OtherItemCell(Context);
                        accessoryCell.Product = accessories[i];
                        accessoryCell.Click += HandleAccessoryClick;
                        UiHelper.AddViewInDpWithWeight(_accessoriesItemsLayout, accessoryCell, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent, 1);
                    }
                }
            }
            else
            {
                _accessoriesLayout.Visibility = ViewStates.Gone;
            }

            // upsell

            if (_productFullInfo.UpSell != null && _productFullInfo.UpSell.Count(p => p.CanBuy) > 0)
            {
                var upSell = _productFullInfo.UpSell.Where(p => p.CanBuy).ToList();
                _upSellLayout.Visibility = ViewStates.Visible;

                if (_upSellItemsLayout.ChildCount == 0)
                {
                    for (int i = 0; i < 3 && i < upSell.Count; i++)
                    {
                        var upSellCell = new OtherItemCell(Context);
                        upSellCell.Product = upSell[i];
                        upSellCell.Click += HandleUpSellCellClick;
                        UiHelper.AddViewInDpWithWeight(_upSellItemsLayout, upSellCell, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent, 1);
                    }
                }
            }
            else
            {
                _upSellLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Maps the tapped cell back to its product by its index among the layout's children, using
        /// the same CanBuy filter UpdateHeader used. It then opens a new info screen for that
        /// product.
        /// </summary>
        private void HandleAccessoryClick(object sender, EventArgs e)
        {
            var accessories = _productFullInfo.Accessories.Where(p => p.CanBuy).ToList();
            var accessory = accessories[_accessoriesItemsLayout.IndexOfChild((View)sender)];
            _savedId = accessory.Id;
            _nextView = new ProductInfoView("О товаре", accessory.Id);
            _nextView.Navigate();
        }

        private void HandleUpSellCellClick(object sender, EventArgs e)
        {
            var upSell = _productFullInfo.UpSell.Where(p => p.CanBuy).ToList();
            var upSellProd = upSell[_upSellItemsLayout.IndexOfChild((View)sender)];
            _savedId = upSellProd.Id;
            _nextView = new ProductInfoView("О товаре", upSellProd.Id);
            _nextView.Navigate();
        }

        /// <summary>
        /// Aborts any pending load so no callback updates a detached view, and pauses the
        /// countdown. OnAttachedToWindow re-enables it.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }

            if (_timerUpdater != null)
            {
                _timerUpdater.Enabled = false;
            }
        }

        /// <summary>
        /// Leaving the screen closes the timer for good, unlike detaching, which only pauses it.
        /// </summary>
        protected override void OnLeftButtonClick()
        {
            base.OnLeftButtonClick();

            NavigateBack();

            if (_timerUpdater != null)
            {
                _timerUpdater.Close();
                _timerUpdater = null;
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();

            NavigateBack();

            if (_timerUpdater != null)
            {
                _timerUpdater.Close();
                _timerUpdater = null;
            }
        }

        #endregion

        #region IExpandableListAdapter

        public bool AreAllItemsEnabled()
        {
            return true;
        }

        public Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public long GetChildId(int groupPosition, int childPosition)
        {
            // Bet ids in group 0, store ids in group 1, which satisfies HasStableIds.
            return groupPosition == 0 ? _bets[childPosition].Id : _stores[childPosition].Id;
        }

        public int GetChildrenCount(int groupPosition)
        {
            return groupPosition == 0 ? _bets.Count : _stores.Count;
        }

        /// <summary>
        /// Reuses convertView when it has the matching cell type, and otherwise creates one.
        /// </summary>
        public View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (groupPosition == 0)
            {
                var betInfo = convertView as BetInfoView ?? new BetInfoView(Context);
                betInfo.Bet = _bets[childPosition];

                return betInfo;
            }
            else
            {
                var store = _stores[childPosition];
                var storeCell = convertView as StoreInfoCellView ?? new StoreInfoCellView(Context, false);
                storeCell.Store = store;
                if (_currentLocation != null)
                {
                    double distance = VeltenexApplication.Logic.LocationService.GetDistance(_currentLocation, store.Location);
                    // Below 1000, the distance is printed whole with a metre suffix, e.g. 850.4
                    // gives "850 м". Larger values are divided by 1000 through the comma before
                    // the suffix, e.g. 2400 gives "2 км".
                    if (distance < 1000)
                    {
                        storeCell.Distance = distance.ToString("#,#' м'");
                    }
                    else
                    {
                        storeCell.Distance = distance.ToString("#,#,' км'");
                    }
                }
                else
                {
                    storeCell.Distance = string.Empty;
                }

                return storeCell;
            }
        }

        public long GetCombinedChildId(long groupId, long childId)
        {
            // Packs group and child ids into one number, e.g. group 1 with store id 57 gives 157.
            return groupId * 100 + childId;
        }

        public long GetCombinedGroupId(long groupId)
        {
            return groupId;
        }

        public Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // An empty group gets a blank View, so no header text shows for it.
            if (GetChildrenCount(groupPosition) == 0)
            {
                return new View(Context);
            }

            TextView headerView = convertView as TextView ?? new TextView(Context);
            // The bet group header has no text; only the store group is titled.
            headerView.Text = groupPosition == 0 ? string.Empty : StoresHeaderTitle;
            headerView.Typeface = FontsHelper.RobotoLightItalic;
            headerView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            UiHelper.SetPaddingInDp(headerView, 28, 1, 28, 10);

            return headerView;
        }

        public bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Only store rows are selectable, which matches HandleChildClick.
            return groupPosition == 1;
        }

        public void OnGroupCollapsed(int groupPosition)
        {
            // Re-expands any group the user collapses, so both groups stay open.
            _storeAndBetList.ExpandGroup(groupPosition);
        }

        public void OnGroupExpanded(int groupPosition)
        {
        }

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.RegisterObserver(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            _dataSetObservable.UnregisterObserver(observer);
        }

        #endregion

        #region State classes

        #region OtherItemCell

        /// <summary>
        /// Footer cell showing one related product's photo, name and price. Setting Product
        /// refreshes all three.
        /// </summary>
        private class OtherItemCell : LinearLayout
        {
            private Controls.WebImageView _productPhoto;
            private TextView _name;
            private TextView _price;

            private ProductInfo _product;

            public OtherItemCell(Context context) : base(context)
            {
                Orientation = Orientation.Vertical;
                SetBackgroundDrawable(UiHelper.CreateRectDrawable(5, 3, 5, 7, 1));
                this.SetPaddingInDp(5, 3, 5, 7);

                _productPhoto = new Controls.WebImageView(Context);
                UiHelper.AddViewWithMarginsInDp(this, _productPhoto, 80, 80, 14, 14, 14, 0);

                _name = new TextView(Context);
                _name.Typeface = FontsHelper.RobotoLight;
                _name.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 13);
                UiHelper.AddViewWithMarginsInDp(this, _name, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 5, 5, 5, 0);

                _price = new TextView(Context);
                _price.Gravity = GravityFlags.Right | GravityFlags.Bottom;
                _price.Typeface = FontsHelper.RobotoRegular;
                _price.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
                UiHelper.AddViewWithMarginsInDp(this, _price, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.FillParent, 5, 0, 5, 5);
            }

            public ProductInfo Product
            {
                get { return _product; }
                set
                {
                    _product = value;
                    Update();
                }
            }

            private void Update()
            {
                _name.Text = _product.NameWithBrand;

                // Uses the online price, else the old price, else the offline price. With none of
                // them, the price text is blank.
                decimal? price = _product.OnlinePrice != null 
                    ? _product.OnlinePrice 
                    : _product.OldPrice != null 
                        ? _product.OldPrice 
                        : _product.OfflinePrice;
                if (price != null)
                {
                    _price.Text = price.Value.ToString("#,#0.##' \uF888'");
                }
                else
                {
                    _price.Text = string.Empty;
                }

                _productPhoto.SetImageUrl(_product.Image.Small);
            }
        }

        #endregion

        #region BetInfoView

        /// <summary>
        /// Row in the bet group showing the bet price, the bidder's name and how long ago the bet
        /// was placed.
        /// </summary>
        private class BetInfoView : LinearLayout
        {
            private TextView _betPrice;
            private TextView _userName;
            private TextView _time;

            private AuctionBet _bet;

            public BetInfoView(Context context) : base(context)
            {
                SetBackgroundDrawable(UiHelper.CreateRectDrawable(10, 5, 10, 5, 1));

                SetPadding(
                    UiHelper.DpToPixels(10),
                    UiHelper.DpToPixels(10),
                    UiHelper.DpToPixels(10),
                    UiHelper.DpToPixels(20));

                Orientation = Orientation.Vertical;

                _betPrice = new TextView(Context);
                _betPrice.SetTextColor(Color.Black);
                _betPrice.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 20);
                _betPrice.SetSingleLine();
                _betPrice.Ellipsize = TextUtils.TruncateAt.End;
                _betPrice.PaintFlags |= PaintFlags.FakeBoldText;
                UiHelper.AddViewWithMarginsInDp(this, _betPrice, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 10, 5, 10, 0);

                _userName = new TextView(Context);
                _userName.SetTextColor(Color.Black);
                _userName.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 18);
                _userName.SetSingleLine();
                _userName.Ellipsize = TextUtils.TruncateAt.End;
                UiHelper.AddViewWithMarginsInDp(this, _userName, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 10, 0);

                _time = new TextView(Context);
                _time.SetTextColor(Color.Black);
                _time.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 18);
                _time.SetSingleLine();
                _time.Ellipsize = TextUtils.TruncateAt.End;
                UiHelper.AddViewWithMarginsInDp(this, _time, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent, 10, 0);
            }

            public AuctionBet Bet
            {
                get { return _bet; }
                set
                {
                    _bet = value;
                    Update();
                }
            }

            private void Update()
            {
                _betPrice.Text = _bet.PriceAfter.ToString("#,#0.##' Р'");
                _userName.Text = _bet.UserName;
                UpdateTime();
            }

            /// <summary>
            /// Under two minutes it shows one minute ago. Later the same day it shows whole
            /// minutes, e.g. 45.6 minutes gives "46 минут назад". One calendar day back it shows
            /// yesterday, two days back the day before, and anything older is shown as long ago.
            /// </summary>
            public void UpdateTime()
            {
                var span = DateTime.Now - _bet.PlacedAt;
                var spanToDay = DateTime.Now.Date - _bet.PlacedAt.Date;
                if (span.TotalMinutes < 2)
                {
                    _time.Text = "1 минута назад";
                }
                else if (_bet.PlacedAt.Date == DateTime.Now.Date)
                {
                    _time.Text = span.TotalMinutes.ToString("#,#0' минут назад'");
                }
                else if (spanToDay.TotalDays <= 1)
                {
                    _time.Text = "Вчера";
                }
                else if (spanToDay.TotalDays <= 2)
                {
                    _time.Text = "Позавчера";
                }
                else
                {
                    _time.Text = "Давно";
                }
            }
        }

        #endregion

        #endregion

        #region ImagesAdapter

        /// <summary>
        /// Pager adapter over image URLs. It caches one view per position so pages swiped back into
        /// view reuse their view and only reload the URL.
        /// </summary>
        private class ImagesAdapter : global::Android.Support.V4.View.PagerAdapter
        {
            private List<string> _urls;
            private Controls.WebImageView[] _images;

            private Context _context;

            private DataSetObservable _dataSetObservable;

            public ImagesAdapter(Context context)
            {
                _dataSetObservable = new DataSetObservable();
                _urls = new List<string>();
                _context = context;
            }

            #region Properties

            public override int Count
            {
                get { return _urls.Count; }
            }

            #endregion

            #region Methods

            public void SetImages(IEnumerable<string> images)
            {
                _urls.Clear();
                _urls.AddRange(images);
                // Replacing the images resets the view cache to the new count and notifies the
                // adapter's own observers.
                _images = new Controls.WebImageView[_urls.Count];
                _dataSetObservable.NotifyChanged();
            }

            #endregion

            #region CustomPagerAdapter

            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                Controls.WebImageView imageView = _images[position];
                if (imageView == null)
                {
                    imageView = new Controls.WebImageView(_context);
                    imageView.SetPaddingInDp(7, 0);
                    _images[position] = imageView;
                }

                imageView.SetImageUrl(_urls[position]);
                // Inserted at index 0; the pager finds the page through IsViewFromObject, not by
                // child order.
                container.AddView(imageView, 0);

                return imageView;
            }

            /// <summary>
            /// Removes the page and frees its bitmap, but keeps the view in the cache for
            /// InstantiateItem to reuse.
            /// </summary>
            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object view)
            {
                Controls.WebImageView imageView = view as Controls.WebImageView;
                if (imageView != null)
                {
                    container.RemoveView(imageView);
                    imageView.FreeImage();
                }
            }

            public override bool IsViewFromObject (View view, Java.Lang.Object obj)
            {
                return view.Equals(obj);
            }

            public override void RegisterDataSetObserver(DataSetObserver observer)
            {
                _dataSetObservable.RegisterObserver(observer);
            }

            public override void UnregisterDataSetObserver(DataSetObserver observer)
            {
                _dataSetObservable.UnregisterObserver(observer);
            }

            #endregion
        }

        #endregion

        #region State

        /// <summary>
        /// Kinds of child screen that State can recreate.
        /// </summary>
        public enum NextScreen
        {
            FastBuy,
            Map,
            Properties,
            Reviews,
            Accessories,
            UpSell,
            Info
        }

        /// <summary>
        /// Serializable snapshot of the child screen opened from here, the data needed to rebuild
        /// it, and that screen's own nested state.
        /// </summary>
        [Serializable]
        public class State : CustomView.ViewState
        {
            public NextScreen NextScreenType { get; set; }

            public ProductDetails ProductDetails { get; set; }
            public int SavedId { get; set; }
        }

        /// <summary>
        /// Returns null when no child screen is open. A ProductListView whose title matches neither
        /// list title keeps the enum's default kind.
        /// </summary>
        public override CustomView.ViewState GetState()
        {
            if (_nextView == null)
            {
                return null;
            }

            var state = new State { NextViewState = _nextView.GetState() };

            if (_nextView is FastBuyView)
            {
                state.NextScreenType = NextScreen.FastBuy;
                state.ProductDetails = _productFullInfo;
            }
            else if (_nextView is StoreListAndMapView)
            {
                state.NextScreenType = NextScreen.Map;
                state.SavedId = _savedId;
            }
            else if (_nextView is ProductPropertiesView)
            {
                state.NextScreenType = NextScreen.Properties;
                state.ProductDetails = _productFullInfo;
            }
            else if (_nextView is ProductListView)
            {
                if (_nextView.Title == AccessoriesTitle)
                {
                    state.NextScreenType = NextScreen.Accessories;
                }
                else if (_nextView.Title == UpSellTitle)
                {
                    state.NextScreenType = NextScreen.UpSell;
                }
                state.ProductDetails = _productFullInfo;
            }
            else if (_nextView is ProductReviewsView)
            {
                state.NextScreenType = NextScreen.Reviews;
                state.ProductDetails = _productFullInfo;
            }
            else if (_nextView is ProductInfoView)
            {
                state.NextScreenType = NextScreen.Info;
                state.SavedId = _savedId;
            }

            return state;
        }

        /// <summary>
        /// Rebuilds the recorded child screen the same way the matching click handler would, then
        /// passes the nested state down. States of other types are ignored.
        /// </summary>
        public override void SetState(CustomView.ViewState state)
        {
            var pivState = state as State;
            if (pivState != null)
            {
                switch (pivState.NextScreenType)
                {
                    case NextScreen.FastBuy:
                        _productFullInfo = pivState.ProductDetails;
                        _nextView = new FastBuyView(_productFullInfo);
                        _nextView.Navigate();
                        break;
                    case NextScreen.Map:
                        var mapView = VeltenexApplication.NavigationController.PushScreen<StoreListAndMapView>(true);
                        _savedId = pivState.SavedId;
                        mapView.ShowStoreOnMap(_savedId, false);

                        _nextView = mapView;
                        break;
                    case NextScreen.Properties:
                        _productFullInfo = pivState.ProductDetails;
                        HandleAllPropertiesClick(null, null);
                        break;
                    case NextScreen.Accessories:
                        _productFullInfo = pivState.ProductDetails;
                        HandleAccessoriesClick(null, null);
                        break;
                    case NextScreen.UpSell:
                        _productFullInfo = pivState.ProductDetails;
                        HandleUpSellClick(null, null);
                        break;
                    case NextScreen.Reviews:
                        _productFullInfo = pivState.ProductDetails;
                        HandleAllReviewClick(null, null);
                        break;
                    case NextScreen.Info:
                        _savedId = pivState.SavedId;
                        _nextView = new ProductInfoView("О товаре", _savedId);
                        _nextView.Navigate();
                        break;
                }
                // Runs after the switch, so the child screen already exists when its own state is
                // applied.
                _nextView.SetState(pivState.NextViewState);
            }
        }

        #endregion
    }
}
