/*
 * Shows a grid of buyable products with a two-thumb price range filter. The products come either
 * from a supplied list or from paged server requests for a category or a search term. The grid's
 * adapter keeps every received product plus a filtered copy. The slider writes price bounds into
 * the adapter, and the adapter reports a growing maximum price back so the slider range follows
 * it. Paged adapters append a placeholder cell whose drawing starts the next request, and they
 * raise Loaded once everything is fetched so the view can alert and go back on an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
	public class ProductListView : CustomScreenView
	{
		#region Nested Types

		/// <summary>
		/// Saved screen state: the product whose detail screen was open, so SetState can reopen it
		/// and pass the nested state on to it.
		/// </summary>
		[Serializable]
		public class State : ViewState
		{
			public string ProductName { get; set; }
			public int ProductId { get; set; }
		}
		
		/// <summary>
		/// One grid cell. It shows a centered spinner while it has no product, otherwise a card
		/// with photo, name, price and rating, plus a discount badge overlaid near the top-left
		/// corner.
		/// </summary>
		private class ProductCellView : RelativeLayout
		{
			private WebImageView _productPhoto;
			private TextView _sale;
			private TextView _name;
			private TextView _price;
			private TextView _ratingCount;
			private RatingBar _rating;
			private ProductInfo _product;
			/// <summary>
			/// Shown in place of the price when the product has no online price.
			/// </summary>
			private const string Archived = "Нету";
			private LinearLayout _mainLayout;
			private ProgressBar _loadIndicator;

			public ProductCellView(Context context)
				: base(context)
			{
				SetClipToPadding(false);
				this.SetPaddingInDp(7);

				_loadIndicator = new ProgressBar(Context);
				var loadIndicatorLayoutParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
				loadIndicatorLayoutParams.AddRule(LayoutRules.CenterInParent);
				AddView(_loadIndicator, loadIndicatorLayoutParams);

				_mainLayout = new LinearLayout(Context);
				_mainLayout.SetBackgroundDrawable(UiHelper.CreateRectDrawable(0, 1));
				_mainLayout.SetPaddingInDp(14);
				_mainLayout.Orientation = global::Android.Widget.Orientation.Vertical;
				_mainLayout.SetClipToPadding(false);
				AddView(_mainLayout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

				_productPhoto = new WebImageView(Context);
				_mainLayout.AddViewWithMarginsInDp(_productPhoto, ViewGroup.LayoutParams.MatchParent, 90, 0, 3, 0, 14);

				_name = new TextView(Context);
				_name.SetSingleLine();
				_name.Typeface = FontsHelper.RobotoRegular;
				_name.SetTextSize(ComplexUnitType.Sp, 13);
				_name.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
				_mainLayout.AddViewWithMarginsInDp(_name, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, -3, 0);

				var layout = new LinearLayout(Context);
				layout.SetVerticalGravity(GravityFlags.CenterVertical);
				_mainLayout.AddViewWithMarginsInDp(layout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, -3, 0, -3, -2);

				_price = new TextView(Context);
				_price.SetSingleLine();
				_price.Typeface = FontsHelper.RobotoBold;
				_price.SetTextSize(ComplexUnitType.Sp, 12);
				layout.AddView(_price, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

				var spacer = new View(Context);
				layout.AddViewInDpWithWeight(spacer, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);

				_rating = new RatingBar(Context);
				_rating.NumStars = 5;
				layout.AddViewInDp(_rating, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

				_ratingCount = new TextView(Context);
				_ratingCount.SetSingleLine();
				_ratingCount.SetTextSize(ComplexUnitType.Sp, 10);

				_sale = new TextView(Context);
				_sale.SetSingleLine();
				_sale.Typeface = FontsHelper.RobotoMedium;
				_sale.SetTextSize(ComplexUnitType.Sp, 12);
				_sale.SetTextColor(Color.White);
				_sale.Gravity = GravityFlags.Center;
				_sale.SetBackgroundResource(Resource.Drawable.CatalogProductItemSale);
				// The badge has a fixed size of 50x29 dp, and its negative left margin shifts it
				// partly into the cell's padding area.
				var saleLayoutParams = new RelativeLayout.LayoutParams(UiHelper.DpToPixels(50), UiHelper.DpToPixels(29));
				saleLayoutParams.AlignWithParent = true;
				saleLayoutParams.LeftMargin = UiHelper.DpToPixels(-5);
				saleLayoutParams.TopMargin = UiHelper.DpToPixels(4);
				AddView(_sale, saleLayoutParams);
			}

			/// <summary>
			/// Setting a product redraws the cell at once, and null switches it to the loading
			/// look.
			/// </summary>
			public ProductInfo Product
			{
				get { return _product; }
				set
				{
					_product = value;
					Update();
				}
			}

			/// <summary>
			/// Every visible property is reset here because GetView reuses cells, so a badge or a
			/// red price from an earlier product must not carry over.
			/// </summary>
			private void Update()
			{
				// The badge is hidden first, and only a real discount below makes it visible
				// again.
				_sale.Visibility = ViewStates.Invisible;
				if (_product == null)
				{
					_name.Text = string.Empty;
					_price.Text = string.Empty;
					_rating.Rating = 0;
					_ratingCount.Text = string.Empty;
					_productPhoto.SetImageUrl(null);
					_productPhoto.ShowIndicator();
					_mainLayout.Visibility = ViewStates.Invisible;
					_loadIndicator.Visibility = ViewStates.Visible;
				}
				else
				{
					_mainLayout.Visibility = ViewStates.Visible;
					_loadIndicator.Visibility = ViewStates.Invisible;

					_name.Text = _product.NameWithBrand;
					_rating.Rating = _product.Rating;
					_price.SetTextColor(UiHelper.RgbColor(0x282828));
					if (_product.OnlinePrice.HasValue)
					{
						_price.Text = _product.OnlinePrice.Value.ToString("#,#0.##' \uF888'");
						// Example: online 80 and old 100 give round((80/100 - 1) * 100) = -20,
						// shown as "-20%" with the price in red. An old price that is equal or
						// lower shows no badge.
						if (_product.OldPrice.HasValue && _product.OldPrice.Value > _product.OnlinePrice.Value)
						{
							var sale = Math.Round((_product.OnlinePrice.Value/_product.OldPrice.Value - 1)*100);
							_price.SetTextColor(UiHelper.RgbColor(0xEB3C37));
							_sale.Text = sale.ToString() + "%";
							_sale.Visibility = ViewStates.Visible;
						}
					}
					else
					{
						_price.Text = Archived;
					}
					_productPhoto.SetImageUrl(_product.Image.Small);
				}
			}
		}
		
		/// <summary>
		/// Adapter over a static product list. Products holds everything received, FilteredProducts
		/// is the subset inside the price bounds, and the grid reads only the filtered list.
		/// </summary>
		private class ProductListAdapter : BaseAdapter<ProductInfo>
		{
			private Context _context;
			/// <summary>
			/// Raised when a batch raises the highest known price, so the slider can widen its
			/// range.
			/// </summary>
			public event Action MaxPriceChanged;

			public decimal FilterMinPrice { get; private set; }
			public decimal FilterMaxPrice { get; private set; }
			public decimal MaxPrice { get; protected set; }

			public List<ProductInfo> Products { get; protected set; }
			public List<ProductInfo> FilteredProducts { get; protected set; }
			

			public ProductListAdapter(Context context, IEnumerable<ProductInfo> products = null)
			{
				_context = context;
				Products = new List<ProductInfo>();
				FilteredProducts = new List<ProductInfo>();
				if (products != null)
				{
					AddProducts(products);
				}
			}
			
			public override ProductInfo this[int index]
			{
				get { return FilteredProducts[index]; }
			}
			
			public override int Count
			{
				get { return FilteredProducts.Count; }
			}
			
			#region Filter/Add

			/// <summary>
			/// Rebuilds the filtered list from all products when the bounds change. Identical
			/// bounds return early without notifying the grid.
			/// </summary>
			public void UpdateFilter(decimal filterMinPrice, decimal filterMaxPrice)
			{
				if (FilterMinPrice == filterMinPrice && FilterMaxPrice == filterMaxPrice)
				{
					return;
				}
				FilterMinPrice = filterMinPrice;
				FilterMaxPrice = filterMaxPrice;

				FilteredProducts.Clear();
				AddFiltered(Products);
				NotifyDataSetChanged();
			}

			/// <summary>
			/// Appends a batch and filters it. If the batch's top online price exceeds MaxPrice,
			/// the upper bound moves with it only when it was already at or above the old maximum,
			/// that is, when the slider sat at its end. Example: MaxPrice 5000 and FilterMaxPrice
			/// 5000 with a batch max of 8000 make both 8000; with FilterMaxPrice 3000 the bound
			/// stays 3000. Both start at 0, so the first priced batch opens the bound fully.
			/// </summary>
			protected void AddProducts(IEnumerable<ProductInfo> products)
			{
				if (products == null)
				{
					return;
				}
				Products.AddRange(products);
				// Max over nullable prices returns null for an empty batch or one without prices,
				// which skips the widening branch.
				var max = products.Max(p => p.OnlinePrice);
				if (max.HasValue && max.Value > MaxPrice)
				{
					if (MaxPrice <= FilterMaxPrice)
					{
						FilterMaxPrice = max.Value;
					}
					MaxPrice = max.Value;
					// Filtering runs after the bound is raised, so new products up to the new
					// maximum pass.
					AddFiltered(products);
					if (MaxPriceChanged != null)
					{
						MaxPriceChanged();
					}
				}
				else
				{
					AddFiltered(products);
				}
			}

			/// <summary>
			/// Keeps only buyable products whose online price lies within the inclusive bounds.
			/// </summary>
			private void AddFiltered(IEnumerable<ProductInfo> products)
			{
				FilteredProducts.AddRange(products.Where(p => p.CanBuy && p.OnlinePrice.Value >= FilterMinPrice &&
				                                              p.OnlinePrice.Value <= FilterMaxPrice));
			}
			
			#endregion

			/// <summary>
			/// A position past the filtered list gets a null product and so shows the loading cell.
			/// Only the paged adapters report such a position.
			/// </summary>
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				// Recycled views come from this adapter, so the cast to a cell holds.
				var cell = (ProductCellView)convertView ?? new ProductCellView(_context);
				cell.Product = position >= FilteredProducts.Count ? null : FilteredProducts[position];
				return cell;
			}

            public override long GetItemId(int position)
            {
                return FilteredProducts[position].Id;
            }
		}

	    /// <summary>
	    /// Pages the products of one category, cheapest first.
	    /// </summary>
	    private class CategoryProductListAdapter : LoadedProductListAdapter
	    {
	        private int _categoryId;

	        public CategoryProductListAdapter(Context context, int categoryId) : base(context)
	        {
	            _categoryId = categoryId;
	        }

	        protected override void LoadProductsFrom(int startIndex)
	        {
	            // Needs UserRegionId to have a value. The offset comes from
	            // CheckNeedAndBeginLoadProducts.
	            _requestHandle = VeltenexApplication.Logic.CommunicationController.GetCategoryProducts(
	                VeltenexApplication.Logic.UserRegionId.Value,
	                _categoryId, 
	                limit: Limit, offset: startIndex, 
	                order:new ProductsOrdering(ProductsOrderingType.Price, ProductsOrderingDirection.ASC), filters: null,
	                callback: HandleProductsLoaded);
	        }

	        private void HandleProductsLoaded(Response<CategoryProducts> response, object state)
	        {
	            // On error the handle is cleared so a new request may start. The alert's action
	            // retries through CheckNeedAndBeginLoadProducts, and _needLoad is still set from
	            // the placeholder, so the retry does go out.
	            if (response.Error != null)
	            {
	                _requestHandle = null;
	                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, CheckNeedAndBeginLoadProducts, "Закрыть", "Ошибка");
	                return;
	            }
	            // State changes and grid updates run on the UI thread, the same thread on which
	            // Count and GetView read that state.
	            UiHelper.RunOnUiThread(() =>
	                {
                        _requestHandle = null;
                        _total = response.Result.Total;
                        _needLoad = false;
                        AddProducts(response.Result.Products);
                        NotifyDataSetChanged();
                        HandleLoaded();
	                });
	        }
	    }

        /// <summary>
        /// Pages the products matching a search term, cheapest first.
        /// </summary>
        private class SearchProductListAdapter : LoadedProductListAdapter
        {
            private string _searchText;

            public SearchProductListAdapter(Context context, string searchText) : base(context)
            {
                _searchText = searchText;
            }

            protected override void LoadProductsFrom(int startIndex)
            {
                _requestHandle = VeltenexApplication.Logic.CommunicationController.SearchProducts(
                    VeltenexApplication.Logic.UserRegionId.Value, 
                    _searchText, 
                    new ProductsOrdering(ProductsOrderingType.Price, ProductsOrderingDirection.ASC), Limit, startIndex, HandleProductsLoaded);
            }

            private void HandleProductsLoaded(Response<FoundProducts> response, object state)
            {
                // Same handling as the category adapter, except that the error alert has no retry
                // action.
                if (response.Error != null)
                {
                    _requestHandle = null;
                    AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage, null, "Закрыть", "Ошибка");
                    return;
                }
                UiHelper.RunOnUiThread(() =>
                {
                    _requestHandle = null;
                    _total = response.Result.Total;
                    _needLoad = false;
                    AddProducts(response.Result.Products);
                    NotifyDataSetChanged();
                    HandleLoaded();
                });
            }
        }
		
		/// <summary>
		/// Base for server-paged adapters. While the total reported by the server exceeds the
		/// products received, Count adds one placeholder cell. Drawing that cell starts the next
		/// page request, and a new request starts only when none is pending.
		/// </summary>
		private abstract class LoadedProductListAdapter : ProductListAdapter
		{
			public event Action Loaded;
			protected const string DataLoadErrorMessage = "Ошибка загрузки данных о товарах";
			protected const int Limit = 30;

			protected IRequestAsyncHandle _requestHandle;
			protected int _total;
			protected bool _needLoad;

			protected abstract void LoadProductsFrom(int startIndex);

		    public LoadedProductListAdapter(Context context) : base(context, null)
		    {
		        // A total of 1 before any response makes Count report a single placeholder, whose
		        // drawing triggers the first request.
		        _total = 1;
		    }

			public override int Count
			{
				get 
				{ 
					// Compares against all received products, not the filtered ones, so the
					// placeholder stays while pages remain even if the filter hides everything.
					if (_total > Products.Count)
					{
						return base.Count + 1;
					}
					return base.Count;
				}
			}
			
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				// Reaching the placeholder marks that more data is wanted, and the check is posted
				// to the UI thread instead of run inline.
				if (position >= base.Count)
				{
					_needLoad = true;
					UiHelper.RunOnUiThread(CheckNeedAndBeginLoadProducts);
				}
				return base.GetView(position, convertView, parent);
			}

            public override long GetItemId(int position)
            {
                // The placeholder has no product, so it gets id 0.
                if (position >= base.Count)
                {
                    return 0;
                }
                return FilteredProducts[position].Id;
            }

			/// <summary>
			/// Starts a request only when none is pending, more products exist and a placeholder
			/// has asked for them.
			/// </summary>
			protected void CheckNeedAndBeginLoadProducts()
			{
				if (_requestHandle != null)
				{
					return;
				}

				if (_total > Products.Count && _needLoad)
				{
					var index = Products.Count;
					if (index != -1)
					{
						// The offset is rounded down to a multiple of Limit: 60 received gives 60,
						// and 45 gives 30.
						LoadProductsFrom(index / Limit * Limit);
					}
				}
			}

			/// <summary>
			/// Raised only once everything is received, not after each page.
			/// </summary>
			protected void HandleLoaded()
			{
				if (Loaded != null && _total <= Products.Count)
				{
					Loaded();
				}
			}

			/// <summary>
			/// Aborts the pending request and clears the handle so a later check may start another.
			/// </summary>
			public void CancelRequest()
			{
				if (_requestHandle != null)
				{
					_requestHandle.Abort();
					_requestHandle = null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Price units per slider step. Slider values are multiplied by it for the bounds and the
		/// labels.
		/// </summary>
		private const int FilterStep = 100;

		public ProductListView(string title, IEnumerable<ProductInfo> products)
			: base(LeftButtonTypes.Back)
		{
			// Only buyable products are passed in. With no pages to wait for, the empty check runs
			// right away.
			_adapter = new ProductListAdapter(Context, products.Where(p => p.CanBuy));
			Initialize(title);

		    CheckNoItems();
		}

		public ProductListView(string title, int categoryId)
			: base(LeftButtonTypes.Back)
		{
			_adapter = new CategoryProductListAdapter(Context, categoryId);
			((CategoryProductListAdapter)_adapter).Loaded += CheckNoItems; 
			Initialize(title);
		}

		public ProductListView(string title, string term)
			: base(LeftButtonTypes.Back)
		{
			_adapter = new SearchProductListAdapter(Context, term);
			((SearchProductListAdapter)_adapter).Loaded += CheckNoItems; 
			Initialize(title);
		}

		/// <summary>
		/// Builds the price filter bar above the product grid and wires the slider and the adapter
		/// to each other.
		/// </summary>
		private void Initialize(string title)
		{
			Title = title;

			var filterLayout = new LinearLayout(Context);
			filterLayout.Orientation = global::Android.Widget.Orientation.Vertical;
			filterLayout.SetBackgroundColor(UiHelper.RgbColor(0xF0F0F0));
			ContentView.AddViewInDp(filterLayout, ViewGroup.LayoutParams.MatchParent, 40);

			var line1 = new LinearLayout(Context);
			line1.SetGravity(GravityFlags.Center);
			filterLayout.AddViewWithMarginsInDp(line1, ViewGroup.LayoutParams.MatchParent, 39, 7, 0);

			var minimalPrice = new TextView(Context);
			minimalPrice.SetSingleLine();
			minimalPrice.Typeface = FontsHelper.RobotoMedium;
			minimalPrice.SetTextSize(ComplexUnitType.Dip, 12);
			minimalPrice.SetTextColor(UiHelper.RgbColor(0xB4B4B4));
			minimalPrice.SetWidth(UiHelper.DpToPixels(60));
			minimalPrice.Text = "0 р.";
			line1.AddViewWithMarginsInDp(minimalPrice, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 0);

			// Progress is the lower thumb and SecondaryProgress the upper, both in FilterStep
			// units.
			var progress = new RangeSliderView(Context);
			progress.ProgressDrawable = Resources.GetDrawable(Resource.Drawable.CatalogFilterProgressBackground);
			progress.Thumb = Resources.GetDrawable(Resource.Drawable.CatalogFilterProgress);
			progress.SetPaddingInDp(5, 8);
			progress.ThumbPadding = UiHelper.DpToPixels(8);
			line1.AddViewInDpWithWeight(progress, ViewGroup.LayoutParams.WrapContent, 27, 1);

			var maximalPrice = new TextView(Context);
			maximalPrice.SetSingleLine();
			maximalPrice.Typeface = FontsHelper.RobotoMedium;
			maximalPrice.SetTextSize(ComplexUnitType.Dip, 12);
			maximalPrice.SetTextColor(UiHelper.RgbColor(0xB4B4B4));
			maximalPrice.SetWidth(UiHelper.DpToPixels(60));
			maximalPrice.Text = "0 р.";
			line1.AddViewWithMarginsInDp(maximalPrice, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, 0);

			// The labels show thumb values as prices: a progress of 12 reads as 1200 with the
			// suffix.
			progress.ProgressChanged += () => minimalPrice.Text = (progress.Progress * FilterStep).ToString("#,#0.##' р.'");
			progress.SecondaryProgressChanged += () => maximalPrice.Text = (progress.SecondaryProgress * FilterStep).ToString("#,#0.##' р.'");

			var line2 = new View(Context);
			line2.SetBackgroundColor(UiHelper.RgbColor(0xC8C8C8));
			filterLayout.AddViewInDp(line2, ViewGroup.LayoutParams.MatchParent, 1);

			_productsGrid = new GridView(Context);
			_productsGrid.Adapter = _adapter;
			_productsGrid.VerticalFadingEdgeEnabled = false;
			_productsGrid.CacheColorHint = Color.Transparent;
			_productsGrid.ItemClick += HandleProductClick;
			_productsGrid.SetGravity(GravityFlags.Center);
			// -1 is GridView's auto-fit value, so the number of columns follows the 150 dp column
			// width.
			_productsGrid.NumColumns = -1;
			_productsGrid.SetColumnWidth(UiHelper.DpToPixels(150));
			_productsGrid.SetPaddingInDp(7);
			_productsGrid.SetClipToPadding(false);
			_productsGrid.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			ContentView.AddView(_productsGrid, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			
			// Example: a MaxPrice of 1250 gives Max = ceil(12.5) = 13 steps, so the top of the
			// slider stands for 1300.
			_adapter.MaxPriceChanged += () =>
			{
				progress.Max = (int) Math.Ceiling(_adapter.MaxPrice/FilterStep);
				progress.SecondaryProgress = (int) Math.Ceiling(_adapter.FilterMaxPrice/FilterStep);
				progress.PostInvalidate();
			};
			// Moving either thumb reapplies both bounds, converted back to prices.
			progress.ProgressChanged += () => _adapter.UpdateFilter(progress.Progress*FilterStep, progress.SecondaryProgress*FilterStep);
			progress.SecondaryProgressChanged += () => _adapter.UpdateFilter(progress.Progress*FilterStep, progress.SecondaryProgress*FilterStep);
			// For a supplied list the adapter already held its products before the MaxPriceChanged
			// handler was attached, so the slider is seeded from the current values here.
			progress.Max = (int) Math.Ceiling(_adapter.MaxPrice/FilterStep);
			progress.SecondaryProgress = (int) Math.Ceiling(_adapter.FilterMaxPrice/FilterStep);
		}

		/// <summary>
		/// Shows an alert with a back action when nothing is left to show.
		/// </summary>
		private void CheckNoItems()
		{
			if (_adapter.Count == 0)
			{
				AlertHelper.ShowAlert("Не найдено ни одного товара", NavigateBack, "Назад");
			}
		}

		private void HandleProductClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The position check skips the placeholder cell, which sits just past the filtered
			// list.
			if (_adapter.FilteredProducts.Count > e.Position && _adapter.FilteredProducts[e.Position] != null) 
			{
				var product = _adapter.FilteredProducts[e.Position];
				// Remembered for GetState.
				_selectProductName = product.Name;
				_selectProductId = product.Id;
				_nextView = new ProductInfoView("О товаре", product.Id);
				_nextView.Navigate();
			}
		}
		
		private void CancelRequest()
		{
		    var loadedProductListAdapter = _adapter as LoadedProductListAdapter;
		    if (loadedProductListAdapter != null)
		    {
		        loadedProductListAdapter.CancelRequest();
		    }
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			VeltenexApplication.Logic.AnalyticsController.TrackProductListScreen();
		    // Returning to this screen clears the opened detail screen, so GetState then has
		    // nothing to save.
		    _nextView = null;
			// Scrolls the grid by one pixel over one millisecond each time the screen is attached.
			_productsGrid.SmoothScrollBy(1, 1);
		}

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();
			// A pending page request is aborted before leaving.
			CancelRequest();
			NavigateBack();
		}
		
		public override void OnBackPressed()
		{
			base.OnBackPressed();
			CancelRequest();
			NavigateBack();
		}

	    public override ViewState GetState()
	    {
	        // Saves state only while a detail screen is open, with that screen's own state nested
	        // inside.
	        return _nextView == null ? null : new State { NextViewState = _nextView.GetState(), ProductId = _selectProductId, ProductName = _selectProductName};
	    }

	    public override void SetState(CustomView.ViewState state)
	    {
	        var productListState = state as State;
	        if (productListState != null)
	        {
	            _selectProductName = productListState.ProductName;
	            _selectProductId = productListState.ProductId;
                // The detail screen is navigated to before its saved state is applied to it.
                _nextView = new ProductInfoView("О товаре", productListState.ProductId);
                _nextView.Navigate();
                _nextView.SetState(productListState.NextViewState);
	        }
	    }

	    private GridView _productsGrid;

		private ProductListAdapter _adapter;
		private CustomScreenView _nextView;
		private string _selectProductName;
	    private int _selectProductId;
	}
}
