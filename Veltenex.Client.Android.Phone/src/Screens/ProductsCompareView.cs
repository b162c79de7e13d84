/*
 * Keeps a single shared list of product details and lays the products out side by side as a
 * comparison table, with one column per product and one title row plus one value row for each
 * specification property name. Products are added by id, which fetches their details from the
 * server, or directly as details, and they are removed by tapping a photo in edit mode. Every
 * change goes through UpdateCompareTable, which throws away the whole view tree, rebuilds it
 * through RecreateLayouts and then fills it. Photos and names sit in a header above a vertically
 * scrolling body, and both are inside one horizontal scroller, so they scroll sideways together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Actions;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens
{
    public class ProductsCompareView : CustomScreenView, SidebarContainerView.ICountable, SidebarContainerView.IOpenable, SidebarContainerView.ITitleInMenu
    {
        #region Fields

        /// <summary>
        /// Minimum column width in dp. Columns only get wider than this when fewer products would
        /// otherwise leave part of the screen empty.
        /// </summary>
        private const int ColumnWidth = 130;

        /// <summary>
        /// Created lazily by Instance, and the shown code never resets it.
        /// </summary>
        private static ProductsCompareView _instance;
        private List<ProductDetails> _products;
        /// <summary>
        /// Property title labels that span all columns. HandleScrollChanged pads them so their
        /// centred text stays inside the visible part of the wide table.
        /// </summary>
        private List<View> _movedViews;
        private TableLayout _table;
        private TableLayout _tableHeader;
        private ObservableHorizontalScrollView _horizontalScroller;
        private ScrollView _verticalScroller;
        private ImageButton _editButton;

        /// <summary>
        /// Last known scroll offsets. HandleScrollChanged and UpdateCompareTable record them, and
        /// the scroller's LayoutChanged handler writes them back after each layout pass.
        /// </summary>
        private int _savedScrollX, _savedScrollY;

        /// <summary>
        /// Current column width in dp, recomputed by UpdateCompareTable from the screen width and
        /// the product count.
        /// </summary>
        private int _columnWidth = ColumnWidth;

        #endregion

        #region Constructors

        /// <summary>
        /// RecreateLayouts runs here so the scrollers and tables exist before UpdateCompareTable
        /// first reads their scroll positions.
        /// </summary>
        private ProductsCompareView() : base(LeftButtonTypes.Menu, false)
        {
            Title = "Сравнение товаров";
            _products = new List<ProductDetails>();
            _movedViews = new List<View>();

            _editButton = AddActionButton(Resource.Drawable.Action_Edit, HandleEditClick);

            RecreateLayouts();
        }

        #endregion

        #region Properties

        public static ProductsCompareView Instance
        {
            get
            {
                _instance = _instance ?? new ProductsCompareView();
                return _instance;
            }
        }

        public string TitleInMenu
        {
            get
            {
                return "Сравнение товаров";
            }
        }

        /// <summary>
        /// Reported through ICountable, and it always equals the number of products in the
        /// comparison.
        /// </summary>
        public int NotifyCount
        {
            get
            {
                return _products.Count;
            }
        }

        #endregion

        #region SidebarContainerView.IOpenable implementation

        /// <summary>
        /// The screen will not open with fewer than two products; it shows an alert and returns
        /// false instead.
        /// </summary>
        public bool TryOpen()
        {
            if (_products.Count < 2)
            {
                AlertHelper.ShowAlert("Для сравнения нужно хотя бы 2 товара, пожалуйста " +
                    "добавьте в список сравнения ещё товары.");
                return false;
            }
            return true;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Edit mode is the state in which the left button is hidden. state holds the value before
        /// the toggle, so true means edit mode is being entered. The table is rebuilt so the delete
        /// icons on the photos appear or disappear.
        /// </summary>
        private void HandleEditClick()
        {
            bool state = LeftButtonVisible;
            LeftButtonVisible = !state;
            if (state)
            {
                Title = "Удалить товары из списка";
                _editButton.SetImageResource(Resource.Drawable.Action_Edit_Dark);
            }
            else
            {
                Title = "Сравнение товаров";
                _editButton.SetImageResource(Resource.Drawable.Action_Edit);
            }
            VeltenexApplication.NavigationController.UpdateActionBar();
            UpdateCompareTable();
        }

        /// <summary>
        /// Unhooks and removes the old horizontal scroller, then builds: horizontal scroller, then
        /// a vertical layout holding the header table, a 1 dp separator, and a vertical scroller
        /// with the body table. The header lies outside the vertical scroller, so photos and names
        /// stay in place while the property rows scroll.
        /// </summary>
        private void RecreateLayouts()
        {
            if (_horizontalScroller != null)
            {
                ContentView.RemoveView(_horizontalScroller);
                _horizontalScroller.ScrollChanged -= HandleScrollChanged;
                _horizontalScroller = null;
            }

            _horizontalScroller = new ObservableHorizontalScrollView(Context);
            _horizontalScroller.ScrollChanged += HandleScrollChanged;
            _horizontalScroller.LayoutChanged += delegate
            {
                _horizontalScroller.ScrollX = _savedScrollX;
                _verticalScroller.ScrollY = _savedScrollY;
            };
            ContentView.AddView(_horizontalScroller, LayoutParams.MatchParent, LayoutParams.MatchParent);

            var outerLayout = new LinearLayout(Context);
            outerLayout.Orientation = Orientation.Vertical;
            _horizontalScroller.AddView(outerLayout, LayoutParams.WrapContent, LayoutParams.MatchParent);

            _tableHeader = new TableLayout(Context);
            _tableHeader.SetBackgroundColor(Color.White);
            UiHelper.AddViewInDp(outerLayout, _tableHeader, LayoutParams.WrapContent, LayoutParams.WrapContent);

            var separatorView = new View(Context);
            separatorView.SetBackgroundColor(UiHelper.RgbColor(0xC8C8C8));
            UiHelper.AddViewInDp(outerLayout, separatorView, LayoutParams.MatchParent, 1);

            _verticalScroller = new ScrollView(Context);
            _verticalScroller.VerticalScrollBarEnabled = false;
            _verticalScroller.Touch += HandleVerticalScrollerTouch;

            outerLayout.AddView(_verticalScroller, LayoutParams.WrapContent, LayoutParams.MatchParent);

            _table = new TableLayout(Context);
            _verticalScroller.AddView(_table, LayoutParams.WrapContent, LayoutParams.WrapContent);

            // Stripe pattern two columns wide and one pixel high: the first column is black at
            // alpha 13 of 255 and the second is transparent. Tiled in X, it shades every other
            // column. Example: 130 dp at density 2 gives a 520x1 bitmap with pixels 0 to 259
            // shaded.
            var backgroundPattern = Bitmap.CreateBitmap(
                UiHelper.DpToPixels(_columnWidth) * 2, 1, Bitmap.Config.Argb8888);
            backgroundPattern.EraseColor(0x00000000);
            for (int i = 0; i < UiHelper.DpToPixels(_columnWidth); i++)
                backgroundPattern.SetPixel(i, 0, new Color(0, 0, 0, 13));

            _table.SetBackgroundDrawable(new BitmapDrawable(backgroundPattern)
            {
                TileModeX = Shader.TileMode.Repeat
            });
        }

        /// <summary>
        /// Lets the parent horizontal scroller go on intercepting touches, and leaves the event
        /// unhandled so the ScrollView still processes it itself.
        /// </summary>
        private void HandleVerticalScrollerTouch(object sender, View.TouchEventArgs e)
        {
            _verticalScroller.Parent.RequestDisallowInterceptTouchEvent(false);
            e.Handled = false;
        }

        /// <summary>
        /// Left padding x and right padding fullWidth - x - screenWidth squeeze each spanning
        /// label's centred text into the visible window. Example: four 130 dp columns at density 2
        /// are 1040 px wide; with a 720 px screen and x = 200, the padding is 200 on the left and
        /// 120 on the right.
        /// </summary>
        private void HandleScrollChanged(int x, int y)
        {
            _savedScrollX = _horizontalScroller.ScrollX;
            _savedScrollY = _verticalScroller.ScrollY;

            int screenWidth = UiHelper.AppScreenSize.X;
            int fullWidth = UiHelper.DpToPixels(_columnWidth) * _products.Count;
            foreach (var v in _movedViews)
                v.SetPadding(x, 0, fullWidth - x - screenWidth, 0);
        }

        /// <summary>
        /// Ignored outside edit mode. After a removal the sidebar and table are refreshed. Removing
        /// the last product shows an alert whose action switches to ActionsView.
        /// </summary>
        private void HandleClickPhoto(ProductDetails product)
        {
            if (LeftButtonVisible) return;

            _products.Remove(product);

            VeltenexApplication.NavigationController.UpdateSidebar();
            UpdateCompareTable();

            if (_products.Count == 0)
                AlertHelper.ShowAlert("Для сравнения нужно хотя бы 2 товара, пожалуйста " +
                    "добавьте в список сравнения ещё товары.",
                    () => VeltenexApplication.NavigationController.SwitchToScreen<ActionsView>(true));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Offsets are saved first because RecreateLayouts replaces the scrollers. The screen width
        /// in dp is shared out between the products, but a column is never narrower than
        /// ColumnWidth. Example: a 360 dp screen gives 180 dp columns for two products; for four,
        /// 90 is raised to 130, so the table is wider than the screen and scrolls.
        /// </summary>
        private void UpdateCompareTable()
        {
            _savedScrollX = _horizontalScroller.ScrollX;
            _savedScrollY = _verticalScroller.ScrollY;

            if (_products.Count > 0)
                _columnWidth = Math.Max(UiHelper.PixelsToDp(UiHelper.AppScreenSize.X) / _products.Count,
                    ColumnWidth);

            _tableHeader.RemoveAllViews();
            _table.RemoveAllViews();
            // Cleared so that padding is only applied to the labels of the table being built.
            _movedViews.Clear();

            RecreateLayouts();


            var photoRow = new TableRow(Context);
            var nameRow = new TableRow(Context);
            var priceRow = new TableRow(Context);
            var reviewsRow = new TableRow(Context);

            // Columns follow the order of _products. The header gets a photo and a name for each
            // product, and the body gets a price and a rating.
            foreach (var product in _products)
            {
                var photoView = new Controls.WebImageView(Context);
                photoView.SetImageUrl(product.PreviewMediumPhoto);
                UiHelper.SetPaddingInDp(photoView, 10, 5);
                // Each photo's handler captures its own loop product, so a tap removes that
                // column's product.
                photoView.Click += delegate { HandleClickPhoto(product); };
                // The delete icon is only drawn over photos in edit mode.
                photoView.Foreground = LeftButtonVisible ? null : Resources.GetDrawable(Resource.Drawable.DeleteIcon);
                photoView.SetForegroundGravity(GravityFlags.Center);
                photoRow.AddView(photoView, new TableRow.LayoutParams(
                    UiHelper.DpToPixels(_columnWidth), UiHelper.DpToPixels(70)));

                var nameView = new TextView(Context);
                nameView.Text = product.NameWithBrand;
                nameView.Typeface = FontsHelper.RobotoRegular;
                nameView.SetTextSize(ComplexUnitType.Sp, 13);
                nameView.SetLines(2);
                nameView.SetWidth(UiHelper.DpToPixels(_columnWidth));
                nameView.Gravity = GravityFlags.CenterHorizontal;
                UiHelper.SetPaddingInDp(nameView, 7, 0);
                nameRow.AddView(nameView);

                var priceView = new TextView(Context);
                // The price stays empty when OnlinePrice is null. The format groups thousands and
                // shows up to two decimals, followed by the quoted literal text.
                if (product.OnlinePrice != null)
                    priceView.Text = product.OnlinePrice.Value.ToString("#,#0.##' \uF888'");
                priceView.Typeface = FontsHelper.RobotoBold;
                priceView.SetTextSize(ComplexUnitType.Sp, 12);
                priceView.SetSingleLine();
                priceView.SetWidth(UiHelper.DpToPixels(_columnWidth));
                priceView.Gravity = GravityFlags.CenterHorizontal;
                UiHelper.SetPaddingInDp(priceView, 14, 7, 14, 0);
                priceRow.AddView(priceView);

                var ratingLayout = new LinearLayout(Context);
                UiHelper.SetPaddingInDp(ratingLayout, 14, 0);
                ratingLayout.SetGravity(GravityFlags.Center);
                reviewsRow.AddView(ratingLayout);

                var ratingView = new RatingBar(Context);
                ratingView.NumStars = 5;
                if (product.Reviews != null)
                    ratingView.Rating = product.Reviews.AverageRating;
                ratingLayout.AddView(ratingView);

                var reviewsCountView = new TextView(Context);
                // Without review data the count reads (0), and the rating bar keeps its default
                // value.
                if (product.Reviews != null)
                    reviewsCountView.Text = string.Format(" ({0})", product.Reviews.Count);
                else
                    reviewsCountView.Text = "(0)";
                reviewsCountView.SetSingleLine();
                reviewsCountView.Typeface = FontsHelper.RobotoRegular;
                reviewsCountView.SetTextSize(ComplexUnitType.Sp, 10);
                ratingLayout.AddView(reviewsCountView);
            }

            _tableHeader.AddView(photoRow);
            _tableHeader.AddView(nameRow);
            _table.AddView(priceRow);
            _table.AddView(reviewsRow);

            // Each distinct property name gets a title row spanning every product column, followed
            // by a row of per-product values. A product without the property gets null text, so
            // its cell is blank.
            foreach (var property in PreparePropertiesList())
            {
                var propertyNameRow = new TableRow(Context);
                UiHelper.SetPaddingInDp(propertyNameRow, 0, 14, 0, 0);
                _table.AddView(propertyNameRow);

                var propertyNameView = new TextView(Context);
                propertyNameView.Text = property;
                propertyNameView.Gravity = GravityFlags.Center;
                propertyNameView.Typeface = FontsHelper.RobotoMedium;
                propertyNameView.SetTextSize(ComplexUnitType.Sp, 13);
                propertyNameRow.AddView(propertyNameView, new TableRow.LayoutParams()
                {
                    Span = _products.Count
                });
                _movedViews.Add(propertyNameView);

                var propertyRow = new TableRow(Context);
                _table.AddView(propertyRow);

                foreach (var product in _products)
                {
                    var propertyValueView = new TextView(Context);
                    propertyValueView.Text = FindPropertyValue(product, property);
                    propertyValueView.SetSingleLine(false);
                    propertyValueView.Typeface = FontsHelper.RobotoRegular;
                    propertyValueView.SetTextSize(ComplexUnitType.Sp, 12);
                    propertyValueView.SetTextColor(UiHelper.RgbColor(0x505050));
                    propertyValueView.SetWidth(UiHelper.DpToPixels(_columnWidth));
                    UiHelper.SetPaddingInDp(propertyValueView, 7, 0);
                    propertyValueView.Gravity = GravityFlags.CenterHorizontal;
                    propertyRow.AddView(propertyValueView);
                }
            }

            // Pads the spanning labels for offset zero, which matches the newly created scroller.
            // The call also stores the new scrollers' offsets in the saved fields.
            HandleScrollChanged(0, 0);
        }

        /// <summary>
        /// Union of all property names in first-seen order. Example: product A has Weight and
        /// Color, and B has Color and Size, which gives Weight, Color, Size.
        /// </summary>
        private List<string> PreparePropertiesList()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < _products.Count; i++)
                foreach (var spec in _products[i].Specifications)
                    foreach (var property in spec.Properties)
                        if (!result.Contains(property.Name))
                            result.Add(property.Name);
            return result;
        }

        /// <summary>
        /// Searches every specification group; the first name match wins, and null is returned when
        /// the product lacks the property.
        /// </summary>
        private string FindPropertyValue(ProductDetails product, string propertyName)
        {
            foreach (var spec in product.Specifications)
                foreach (var prop in spec.Properties)
                    if (prop.Name == propertyName)
                        return prop.Value;
            return null;
        }

        /// <summary>
        /// state is the screen that started the request, so its wait indicator is stopped here. An
        /// error shows an alert with OnLeftButtonClick as its action. A success goes through
        /// AddProduct(ProductDetails), which handles duplicates.
        /// </summary>
        private void HandleProductDetailsLoaded(Response<ProductDetails> response, object state)
        {
            (state as CustomScreenView).StopWait();
            if (response.Error != null)
            {
                AlertHelper.ShowAlert("Не удалось получить от сервера информацию о товаре.",
                    OnLeftButtonClick, "Закрыть", "Ошибка");
                return;
            }
            
            AddProduct(response.Result);
        }

        #endregion

        #region Public

        /// <summary>
        /// Duplicates are caught before any request is sent. Once two products exist, the alert
        /// offers to open the comparison. UserRegionId.Value throws if the region id has no value,
        /// so a region must be set before calling this.
        /// </summary>
        public void AddProduct(int productId, CustomScreenView fromScreen)
        {
            if (_products.Find(p => p.Id == productId) != null)
            {
                if (_products.Count < 2)
                    AlertHelper.ShowAlert("Товар уже был добавлен к сравнению.");
                else
                    AlertHelper.ShowAlert("Товар уже был добавлен к сравнению, перейти на экран сравнения товаров?",
                        () => VeltenexApplication.NavigationController.SwitchToScreen<ProductsCompareView>(true),
                        okButtonTitle: "Да", cancelButtonTitle: "Нет");
                return;
            }

            fromScreen.StartWait(false);
            StartWait(true);

            VeltenexApplication.Logic.CommunicationController.GetProductDetails(
                VeltenexApplication.Logic.UserRegionId.Value, productId, UiResponseHandler(
                new RequestCallback<ProductDetails>(HandleProductDetailsLoaded)), fromScreen);
        }

        /// <summary>
        /// Repeats the duplicate check, so a product already present when the details arrive is not
        /// added twice. The offer to navigate only appears once two products exist, which matches
        /// the minimum in TryOpen.
        /// </summary>
        public void AddProduct(ProductDetails product)
        {
            if (_products.Find(p => p.Id == product.Id) != null)
            {
                if (_products.Count < 2)
                    AlertHelper.ShowAlert("Товар уже был добавлен к сравнению.");
                else
                    AlertHelper.ShowAlert("Товар уже был добавлен к сравнению, перейти на экран сравнения товаров?",
                        () => VeltenexApplication.NavigationController.SwitchToScreen<ProductsCompareView>(true),
                        okButtonTitle: "Да", cancelButtonTitle: "Нет");
                return;
            }

            _products.Add(product);
            VeltenexApplication.NavigationController.UpdateSidebar();

            if (_products.Count < 2)
                AlertHelper.ShowAlert("Товар добавлен к сравнению.");
            else
                AlertHelper.ShowAlert("Товар добавлен к сравнению, перейти на экран сравнения товаров?",
                    () => VeltenexApplication.NavigationController.SwitchToScreen<ProductsCompareView>(true),
                    okButtonTitle: "Да", cancelButtonTitle: "Нет");
        }

        #endregion

        #region Overriden

        /// <summary>
        /// Each attach logs an analytics event and rebuilds the table, so products added while the
        /// screen was hidden show up.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            VeltenexApplication.Logic.AnalyticsController.TrackCompareScreen();

            UpdateCompareTable();
        }

        /// <summary>
        /// In edit mode, back leaves edit mode and sets CancelBackAction to stop normal back
        /// navigation. Otherwise the flag is false and back proceeds.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();

            VeltenexApplication.NavigationController.CancelBackAction = !LeftButtonVisible;

            if (!LeftButtonVisible)
                HandleEditClick();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Horizontal scroller that raises events on scroll changes and after each layout pass.
        /// </summary>
        private class ObservableHorizontalScrollView : HorizontalScrollView
        {
            public event Action<int, int> ScrollChanged;
            public event Action LayoutChanged;

            public ObservableHorizontalScrollView(Context context) : base(context)
            {
            }

            protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
            {
                base.OnScrollChanged(l, t, oldl, oldt);

                if (ScrollChanged != null)
                    ScrollChanged(l, t);
            }

            protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
            {
                base.OnLayout(changed, left, top, right, bottom);

                if (LayoutChanged != null)
                    LayoutChanged();
            }

            /// <summary>
            /// When the base wants to intercept, the event is also fed to this view's own
            /// OnTouchEvent so it scrolls sideways. Returning false still passes the same event to
            /// the child vertical ScrollView, so both axes can move in one drag.
            /// </summary>
            public override bool OnInterceptTouchEvent(MotionEvent ev)
            {
                var result = base.OnInterceptTouchEvent(ev);
                if (result)
                    OnTouchEvent(ev);
                return false;
            }
        }

        #endregion
    }
}
