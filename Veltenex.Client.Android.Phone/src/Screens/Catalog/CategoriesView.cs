/*
 * Shows one catalog category as a phone screen: a horizontal strip of popular products above an
 * always-expanded two-level list of its subcategories. On first load it starts two requests, one
 * for the category tree and one for products ordered by popularity, and shows a wait indicator.
 * Each response handler clears its handle and posts its update to the UI thread. DataUpdated
 * reveals the list only after both handles are null. Tapping a subcategory or a product creates
 * and navigates to the next screen. GetState and SetState save that choice and restore it later.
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
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Controllers.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Object = Java.Lang.Object;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
	/// <summary>
	/// The view is also the adapter of its own ExpandableListView. Groups are the direct children
	/// of _category, and rows are the grandchildren.
	/// </summary>
	public class CategoriesView : CustomScreenView, IExpandableListAdapter
	{
		public enum NextScreen
		{
			ProductInfo,
			ProductList
		}

		/// <summary>
		/// Saved navigation state that tells which screen was opened from here and with which name
		/// and id, so SetState can rebuild it.
		/// </summary>
		[Serializable]
		public class State : ViewState
		{
			public NextScreen NextScreenType { get; set; }

			public string Name { get; set; }

			public int Id { get; set; }
		}

		private const string EmptyCategorySectionHeader = "Другое";

		private const string AlertBody = "При получении данных произошла ошибка.";
		
		private const string PopularTitle = "Популярное";

		private HorizontalListView _popularProducts;
		private ProductsAdapter _productsAdapter;
		private ExpandableListView _categoriesTree;
		private DataSetObservable _dataSetObservable;

		private IRequestAsyncHandle _categoriesHandle;
		private IRequestAsyncHandle _popularHandle;

		private Category _category;
		private Drawable _itemsDrawable;
		private bool _viewPagerIsScrolling;

		private List<ProductInfo> _products;

		private CustomScreenView _nextView;
		private string _selectedName;
		private int _selectedId;
		private TextView _popularTitleLabel;

		public CategoriesView(Category category)
			: base(LeftButtonTypes.Back, false)
		{
			Title = category.Name;
			// A new Category with an empty Children list is built here, so loading results never
			// change the caller's object.
			_category = new Category { Id = category.Id, Name = category.Name, Children = new List<Category>() };
			_dataSetObservable = new DataSetObservable();
			_itemsDrawable = UiHelper.CreateRectDrawable(14, 0, 14, 0, 1);
			_productsAdapter = new ProductsAdapter(Context);


			var popularContainer = new LinearLayout(Context) {Orientation = Orientation.Vertical};

			_popularTitleLabel = new TextView(Context)
			{
				Text = PopularTitle,
				Typeface = FontsHelper.RobotoLightItalic,
				Gravity = GravityFlags.CenterVertical
			};
			_popularTitleLabel.SetTextSize(ComplexUnitType.Sp, 16);
			_popularTitleLabel.SetPaddingInDp(14, 7, 14, 0);
			_popularTitleLabel.SetHeight(UiHelper.DpToPixels(45));
			popularContainer.AddViewWithMarginsInDp(_popularTitleLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 0);
			
			_popularProducts = new HorizontalListView(Context);
			_popularProducts.Adapter = _productsAdapter;
			_popularProducts.ItemSelected += HandlePopularSelected;
			_popularProducts.SetPaddingInDp(14, 0);
			_popularProducts.SetClipToPadding(false);
			// Asks the parent not to intercept the gesture, so the enclosing vertical list doesn't
			// take horizontal drags over the strip. Handled stays false, so the strip still
			// processes the touch itself.
			_popularProducts.Touch += (sender, e) => {
				_popularProducts.Parent.RequestDisallowInterceptTouchEvent(true);
				e.Handled = false;
			};
			popularContainer.AddViewInDp(_popularProducts, ViewGroup.LayoutParams.MatchParent, 120);

			_categoriesTree = new ExpandableListView(Context);
			_categoriesTree.VerticalFadingEdgeEnabled = false;
			_categoriesTree.Divider = null;
			_categoriesTree.DividerHeight = 0;
			_categoriesTree.CacheColorHint = Color.Transparent;
			// The popular block is added as a header before SetAdapter, which older Android
			// ListView versions require. Passing false makes it not selectable.
			_categoriesTree.AddHeaderView(popularContainer, null, false);
			_categoriesTree.SetAdapter(this);
			_categoriesTree.SetGroupIndicator(null);
			_categoriesTree.ChildClick += HandleCategoryClick;

			_categoriesTree.Selector = new ColorDrawable(Color.Transparent);
			_categoriesTree.SetPaddingInDp(0, 0, 0, 14);
			_categoriesTree.SetClipToPadding(false);

			ContentView.AddView(_categoriesTree, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		public int GroupCount
		{
			get { return _category.Children.Count; }
		}

		public bool HasStableIds
		{
			get { return true; }
		}

		public bool IsEmpty
		{
			get { return false; }
		}

		protected override void OnFirstLoad() {
			base.OnFirstLoad();
			UpdateData();
		}
        
		/// <summary>
		/// The event's group and child positions index straight into _category.Children and their
		/// Children, matching GetGroupView and GetChildView.
		/// </summary>
		private void HandleCategoryClick(object sender, ExpandableListView.ChildClickEventArgs e)
		{
			var category = _category.Children[e.GroupPosition].Children[e.ChildPosition];
			_selectedName = category.Name;
			_selectedId = category.Id;
            
			_nextView = new ProductListView(_selectedName, _selectedId);
			_nextView.Navigate();
		}

		/// <summary>
		/// The position indexes _products, which holds the same items, in the same order, that were
		/// passed to the adapter's SetProducts.
		/// </summary>
		private void HandlePopularSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var product = _products[e.Position];
			_selectedName = product.Name;
			_selectedId = product.Id;
			
			_nextView = new ProductInfoView("О товаре", _selectedId);
			_nextView.Navigate();
		}

		/// <summary>
		/// Each time the screen is shown again, the next-screen reference is cleared and the
		/// adapter re-attached. DataUpdated then refreshes the list, unless a request is still
		/// pending.
		/// </summary>
		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

            VeltenexApplication.Logic.AnalyticsController.TrackCategoriesScreen();

			_nextView = null;
			_categoriesTree.SetAdapter(this);
			DataUpdated();
		}

		/// <summary>
		/// Aborts any in-flight request and nulls its handle, so a later UpdateData would start it
		/// again.
		/// </summary>
		private void CloseHandles()
		{
			if(_categoriesHandle != null) {
				_categoriesHandle.Abort();
				_categoriesHandle = null;
			}
			if(_popularHandle != null) {
				_popularHandle.Abort();
				_popularHandle = null;
			}
		}

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();
			CloseHandles();
			NavigateBack();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			CloseHandles();
			NavigateBack();
		}

		/// <summary>
		/// Starts only the requests whose handle is null, so a retry after one failure re-fetches
		/// just that part. The tree stays invisible until DataUpdated.
		/// </summary>
		private void UpdateData()
		{
			StartWait(false);
			
			_categoriesTree.Visibility = ViewStates.Invisible;
			
			if(_categoriesHandle == null) {
				_categoriesHandle = VeltenexApplication.Logic.CommunicationController.GetCategoriesTree((Int32)VeltenexApplication.Logic.UserRegionId, _category.Id, 2, HandleCategoriesLoaded);
			}
			if(_popularHandle == null) {
				_popularHandle = VeltenexApplication.Logic.CommunicationController.GetCategoryProducts((Int32)VeltenexApplication.Logic.UserRegionId, _category.Id, null, null, new ProductsOrdering(ProductsOrderingType.Popular, ProductsOrderingDirection.DESC), null, HandlePopularLoaded);
			}
		}

		/// <summary>
		/// Runs on the request's callback thread. The handle is cleared before anything else, so
		/// DataUpdated and retries see the request as finished. On error, UpdateData is passed to
		/// the alert as its callback.
		/// </summary>
		private void HandleCategoriesLoaded(Response<Categories> response, object state)
		{
			_categoriesHandle = null;
			if(response.Error != null) {
				AlertHelper.ShowAlertOnUiThread(AlertBody, UpdateData, "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
				return;
			}

			var categories = response.Result.CategoriesTree;

			// Leaf categories, those with null or zero children, are moved into one synthetic
			// group with Id -1 and placed last. For example, [A(2 children), B(0), C(null)]
			// becomes [A, group(-1){B, C}].
			var emptyCategories = from c in categories where c.Children == null || c.Children.Count == 0 select c;
			
			categories = categories.Except(emptyCategories).ToList();
			
			if(emptyCategories != null && emptyCategories.Any()) {
				categories.Add(new Category {Id = -1, Name = EmptyCategorySectionHeader, Children = emptyCategories.ToList()});
			}
			
			// The shared Children list is changed only on the UI thread through Post, because the
			// list view reads it while drawing.
			Post(() => {
				_category.Children.Clear();
				_category.Children.AddRange(categories);

				DataUpdated();
			});
		}

		/// <summary>
		/// Same handle and error handling as the categories callback. Only products that can be
		/// bought and have a small image are kept, which GetView depends on when it reads
		/// Image.Small.
		/// </summary>
		private void HandlePopularLoaded(Response<CategoryProducts> response, object state)
		{
			_popularHandle = null;
			if(response.Error != null) {
				AlertHelper.ShowAlertOnUiThread(AlertBody, UpdateData, "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
				return;
			}

			Post(() => {
				if(response.Result.Products != null) {
					_products = response.Result.Products.Where(p=>p.CanBuy && p.Image != null && p.Image.Small != null).ToList();
					_productsAdapter.SetProducts(_products);
				}

				// When the response has no products, _products keeps its earlier value. If that is
				// still null or empty, the title and the strip are hidden.
				if(_products == null || !_products.Any()) {
					_popularProducts.Visibility = ViewStates.Gone;
					_popularTitleLabel.Visibility = ViewStates.Gone;
				}

				DataUpdated();
			});
		}

		/// <summary>
		/// Proceeds only when neither request is pending. It stops the wait indicator, notifies the
		/// list observers, shows the tree and expands every group.
		/// </summary>
		private void DataUpdated()
		{
			if(_popularHandle != null || _categoriesHandle != null)
				return;

			StopWait();
			
			_dataSetObservable.NotifyChanged();
			_categoriesTree.Visibility = ViewStates.Visible;

			for(int i = 0; i < _category.Children.Count; i++) {
				_categoriesTree.ExpandGroup(i);
			}
		}

		/// <summary>
		/// While the flag is set, touches are moved from this view's window position into the
		/// strip's coordinates, then sent only to the strip. For example, with this view at (0,100)
		/// and the strip at (0,160), the y value shifts by -60. When the strip rejects an event,
		/// the flag drops and normal dispatch resumes.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if(_viewPagerIsScrolling) {
				var offset1 = new int[2];
				var offset2 = new int[2];
				
				GetLocationInWindow(offset1);
				_popularProducts.GetLocationInWindow(offset2);
				
				e.OffsetLocation(offset1[0] - offset2[0], offset1[1] - offset2[1]);
				
				var result = _popularProducts.OnTouchEvent(e);
				if(!result)
					_viewPagerIsScrolling = false;
				return result;
			}
			return base.DispatchTouchEvent(e);
		}

		#region IExpandableListAdapter impl
		public bool AreAllItemsEnabled()
		{
			return true;
		}

		public Object GetChild(int groupPosition, int childPosition)
		{
			return null;
		}

		/// <summary>
		/// Ids are the raw category ids, and HasStableIds reports true. The combined-id methods
		/// below pass them through unchanged.
		/// </summary>
		public long GetChildId(int groupPosition, int childPosition)
		{
			return _category.Children[groupPosition].Children[childPosition].Id;
		}

		public int GetChildrenCount(int groupPosition)
		{
			return _category.Children[groupPosition].Children.Count;
		}

		/// <summary>
		/// Reuses convertView when it is a TextView and restyles it fully each time, so recycled
		/// rows carry no old state.
		/// </summary>
		public View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			var view = convertView as TextView ?? new TextView(Context);
			view.Text = _category.Children[groupPosition].Children[childPosition].Name;
			view.SetBackgroundDrawable(_itemsDrawable);
			view.SetPaddingInDp(28, 0);
			view.Typeface = FontsHelper.RobotoRegular;
			view.SetTextSize(ComplexUnitType.Sp, 18);
			view.Gravity = GravityFlags.CenterVertical;
			view.SetSingleLine();
			view.Ellipsize = TextUtils.TruncateAt.End;
			view.SetHeight(UiHelper.DpToPixels(48));
			return view;
		}

		public long GetCombinedChildId(long groupId, long childId)
		{
			return childId;
		}

		public long GetCombinedGroupId(long groupId)
		{
			return groupId;
		}

		public Object GetGroup(int groupPosition)
		{
			return null;
		}

		public long GetGroupId(int groupPosition)
		{
			return _category.Children[groupPosition].Id;
		}

		public View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			var textView = convertView as TextView ?? new TextView(Context);
			textView.Text = _category.Children[groupPosition].Name;
			textView.SetPaddingInDp(28, 7, 28, 0);
			textView.Gravity = GravityFlags.CenterVertical;
			textView.Typeface = FontsHelper.RobotoLightItalic;
			textView.SetTextSize(ComplexUnitType.Sp, 16);
			textView.SetSingleLine();
			textView.Ellipsize = TextUtils.TruncateAt.End;
			textView.SetHeight(UiHelper.DpToPixels(45));
			return textView;
		}

		public bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}

		/// <summary>
		/// Re-expands any group right after it collapses, so groups always stay open.
		/// </summary>
		public void OnGroupCollapsed(int groupPosition)
		{
			_categoriesTree.ExpandGroup(groupPosition);
		}

		public void OnGroupExpanded(int groupPosition)
		{
		}

		/// <summary>
		/// Observers registered by the list view are kept in _dataSetObservable, which DataUpdated
		/// notifies.
		/// </summary>
		public void RegisterDataSetObserver(DataSetObserver observer)
		{
			_dataSetObservable.RegisterObserver(observer);
		}

		public void UnregisterDataSetObserver(DataSetObserver observer)
		{
			_dataSetObservable.UnregisterObserver(observer);
		}
		#endregion

		/// <summary>
		/// Returns null when no next screen has been opened since the last attach. Otherwise it
		/// records the screen's type, the selected name and id, and the next screen's own state.
		/// </summary>
		public override ViewState GetState()
		{
			if(_nextView == null) {
				return null;
			}
			
			State state = new State {
				NextViewState = _nextView.GetState(),
				NextScreenType = _nextView is ProductInfoView ? NextScreen.ProductInfo : NextScreen.ProductList,
				Name = _selectedName,
				Id = _selectedId
			};
			
			return state;
		}

		/// <summary>
		/// Rebuilds the recorded next screen, navigates to it, then hands it its own saved state.
		/// The order matches the order in which GetState collected it.
		/// </summary>
		public override void SetState(ViewState state)
		{
			var s = state as State;
			
			if(s != null) {
				_selectedName = s.Name;
				_selectedId = s.Id;

				switch(s.NextScreenType) {
					case NextScreen.ProductInfo:
						_nextView = new ProductInfoView("О товаре", _selectedId);
						break;
					case NextScreen.ProductList:
						_nextView = new ProductListView(_selectedName, _selectedId);
						break;
				}

				_nextView.Navigate();
				_nextView.SetState(s.NextViewState);			
			}
		}

		/// <summary>
		/// Adapter for the popular strip. It keeps its own copy of the list and its own observers,
		/// and SetProducts notifies them.
		/// </summary>
		class ProductsAdapter : BaseAdapter<ProductInfo>
		{
			List<ProductInfo> _products;
			Context _context;
			DataSetObservable _dataSetObservable;

			public ProductsAdapter(Context context)
			{
				_dataSetObservable = new DataSetObservable();
				_products = new List<ProductInfo>();
				_context = context;
			}

			public override int Count
			{
				get { return _products.Count; }
			}

			public override ProductInfo this[int position]
			{
				get { return _products[position]; }
			}

			/// <summary>
			/// Replaces the contents in place rather than the list instance, then notifies
			/// observers so the strip redraws.
			/// </summary>
			public void SetProducts(IEnumerable<ProductInfo> products)
			{
				_products.Clear();
				_products.AddRange(products);
				_dataSetObservable.NotifyChanged();
			}

			public override long GetItemId(int position)
			{
				return _products[position].Id;
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var view = convertView as ProductCard ?? new ProductCard(_context);

				var product = _products[position];
				// Takes the first price that isn't null, in the order online, old, offline, and
				// falls back to 0. For example, with null online and 500 old, it shows 500.
				var price = product.OnlinePrice ?? product.OldPrice ?? product.OfflinePrice ?? 0;

				view.SetPriceAndImageUrl(price, _products[position].Image.Small);
				return view;
			}

			public override void RegisterDataSetObserver(DataSetObserver observer)
			{
				_dataSetObservable.RegisterObserver(observer);
			}

			public override void UnregisterDataSetObserver(DataSetObserver observer)
			{
				_dataSetObservable.UnregisterObserver(observer);
			}

			/// <summary>
			/// A 120-by-120 dp card with the image above the price. The -14 dp right margin offsets
			/// the card's 14 dp right padding.
			/// </summary>
			class ProductCard : LinearLayout
			{
				private Controls.WebImageView _image;
				private TextView _price;

				public ProductCard(Context context)
					: base(context)
				{
					SetBackgroundDrawable(UiHelper.CreateRectDrawable(0, 1));
					SetClipToPadding(false);
					
					this.SetPaddingInDp(0, 0, 14, 0);

					var container = new LinearLayout(Context){Orientation = Orientation.Vertical};
					container.SetHorizontalGravity(GravityFlags.CenterHorizontal);

					this.AddViewWithMarginsInDp(container, 120, 120, 0, 0, -14, 0);
					
					_image = new Controls.WebImageView(Context);
					container.AddViewWithMarginsAndWeightInDp(_image, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 1);

					_price = new TextView(Context) {Gravity = GravityFlags.Center, Typeface = FontsHelper.RobotoBold};
					_price.SetTextSize(ComplexUnitType.Dip, 12);
					
					container.AddViewWithMarginsInDp(_price, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0, 0, 0, 7);
				}

				public void SetPriceAndImageUrl(decimal price, string url)
				{
					_image.SetImageUrl(url);
					// Formats the price with the current culture's group separator and up to two
					// decimals, followed by a space and a fixed symbol. For example, 1234.5
					// becomes "1,234.5" plus the suffix.
					_price.Text = price.ToString("#,#0.##' \uF888'");
				}
			}
		}
	}
}
