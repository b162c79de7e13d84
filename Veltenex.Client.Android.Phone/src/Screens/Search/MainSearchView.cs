/*
 * Builds the search screen: a single-line query field with search and clear icons, a barcode
 * button, and a list of past queries under one heading that stays expanded. A query submitted by
 * the icon or the keyboard's search action is trimmed, saved through the settings repository and
 * reloaded into the history, and then a product list screen is opened for it. Tapping a history
 * entry opens the same screen without saving it again. The barcode button pushes a BarcodeView,
 * and its callback saves the scanned code and swaps the scanner for the results. The class acts as
 * its own expandable-list adapter over an in-memory copy of the history, and it saves and restores
 * the query and the open results screen through its nested State.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Screens.Catalog;
using ZXing.Mobile;
using ZXing;

namespace Veltenex.Client.Android.Phone.Screens.Search
{
	/// <summary>
	/// Implements IExpandableListAdapter itself. The list has at most one group, the history
	/// heading, and each child of that group is one stored query.
	/// </summary>
	public class MainSearchView : CustomScreenView, IExpandableListAdapter
	{
		#region Constants

		private const string ScreenTitle = "Поиск";
		private const string SearchFieldHint = "Название или тип товара";
		private const string ArchiveTitleText = "Вы искали";

		#endregion

		#region Fields

		private EditText _searchField;
		private ImageButton _barcodeButton;
		private ExpandableListView _searchArchive;
		private CustomScreenView _nextView;
		/// <summary>
		/// Observers registered here by the list view are notified by UpdateSearchArchive whenever
		/// the history list is refilled.
		/// </summary>
		private DataSetObservable _dataSetObservable;
		/// <summary>
		/// In-memory copy of the repository's saved queries. It is replaced in place, never
		/// reassigned, so the adapter methods always read the same instance.
		/// </summary>
		private List<string> _archive;

		#endregion

		#region Constructors

		public MainSearchView() : base(LeftButtonTypes.Back, false)
		{
			// Параметры окна.
			Title = ScreenTitle;

			// Списки.
			_dataSetObservable = new DataSetObservable();
			_archive = new List<string>();

			// Контент фрейм.
			var frame = new LinearLayout(Context);
			frame.SetPaddingInDp(7);
			ContentView.AddView(frame);

			// "Подложка" для поля ввода.
			var background = new LinearLayout(Context);
			background.SetBackgroundResource(Resource.Drawable.edit_text_background);
			background.SetPaddingInDp(0);
			background.SetVerticalGravity(GravityFlags.CenterVertical);
			frame.AddViewWithMarginsAndWeightInDp(background, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent,
			                                      7, 1);

			// Кнопка поиска.
			var searchButton = new ImageView(Context);
			searchButton.SetImageResource(Resource.Drawable.ic_view_search);
			searchButton.SetPaddingInDp(10, 0, 5, 0);
			searchButton.Click += (sender, e) => this.BeginSearch();
			background.AddView(searchButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);

			// Поле ввода.
			_searchField = new EditText(Context);
			_searchField.SetBackgroundDrawable(null);
			_searchField.SetPaddingInDp(0);
			_searchField.SetSingleLine();
			_searchField.Hint = SearchFieldHint;
			_searchField.ImeOptions = ImeAction.Search;
			_searchField.Typeface = FontsHelper.RobotoRegular;
			_searchField.EditorAction += this.HandleEditorAction;
			background.AddViewInDpWithWeight(_searchField, ViewGroup.LayoutParams.WrapContent, 30, 1);

			// Кнопка очистки строки поиска.
			var clearSearchButton = new ImageView(Context);
			clearSearchButton.SetImageResource(Resource.Drawable.ic_btn_close_search);
			clearSearchButton.SetPaddingInDp(5, 0, 10, 0);
			clearSearchButton.Click += (sender, e) => _searchField.Text = string.Empty;
			clearSearchButton.Visibility = ViewStates.Gone;
			background.AddView(clearSearchButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);

			// Обработка появления/исчезновения кнопки очистки поля ввода в зависимости от написанного текста.
			_searchField.TextChanged += (sender, e) => clearSearchButton.Visibility = string.IsNullOrEmpty(_searchField.Text) ? ViewStates.Gone : ViewStates.Visible;

			// Кнопка сканирования.
			_barcodeButton = new ImageButton(Context);
			_barcodeButton.SetBackgroundResource(Resource.Drawable.btn_now_bg);
			_barcodeButton.SetImageResource(Resource.Drawable.ic_barcode);
			_barcodeButton.SetScaleType(ImageView.ScaleType.Center);
			_barcodeButton.Click += this.HandleBarcodeClick;
			frame.AddViewWithMarginsInDp(_barcodeButton, 30, 30, 7);

			// Архив.
			_searchArchive = new ExpandableListView(Context);
			_searchArchive.VerticalFadingEdgeEnabled = false;
			_searchArchive.Divider = null;
			_searchArchive.DividerHeight = 0;
			_searchArchive.CacheColorHint = Color.Transparent;
			_searchArchive.SetAdapter(this);
			// Expands the only group right away so the history shows without a tap.
			// OnGroupCollapsed keeps it expanded afterwards.
			_searchArchive.ExpandGroup(0);
			_searchArchive.SetGroupIndicator(null);
			_searchArchive.SetPaddingInDp(14, 0, 14, 14);
			_searchArchive.SetClipToPadding(false);
			_searchArchive.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
			_searchArchive.Selector = new ColorDrawable(Color.Transparent);
			_searchArchive.ChildClick += this.HandleSelectTerm;
			ContentView.AddViewInDpWithWeight(_searchArchive, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);

			// Подгружаем архив.
			UpdateSearchArchive();
		}

		#endregion

		#region Properties

		public int GroupCount
		{
			// The single group exists only while there is at least one stored query. With an empty
			// history, GroupCount is 0 and the heading disappears as well.
			get { return _archive.Count == 0 ? 0 : 1; }
		}

		public bool IsEmpty
		{
			get { return this.GroupCount == 0; }
		}

		public bool HasStableIds
		{
			get { return true; }
		}

		#endregion

		#region Event Handlers

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			// Аналитика.
			VeltenexApplication.Logic.AnalyticsController.TrackSearchScreen();

			// Заново подключаем адаптер.
			_searchArchive.SetAdapter(this);
			// The adapter is set again and group 0 expanded each time the view is attached, so the
			// list shows the current history when the user returns to this screen.
			_searchArchive.ExpandGroup(0);
		}

		/// <summary>
		/// A history entry is copied into the field and opened directly. Unlike BeginSearch, it is
		/// not trimmed or saved again.
		/// </summary>
		private void HandleSelectTerm(object sender, ExpandableListView.ChildClickEventArgs e)
		{
			// Пишем указанный запрос в строку поиска.
			_searchField.Text = _archive[e.ChildPosition];

			// Создаем экран результатов поиска.
			_nextView = new ProductListView(_searchField.Text, _searchField.Text);
			_nextView.Navigate();
		}

		private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			// Обрабатываем нажатия на кнопку поиска на клаве.
			if (e.ActionId == ImeAction.Search)
			{
				this.BeginSearch();
			}
		}

		/// <summary>
		/// Runs from both the search icon and the keyboard search action. The query is trimmed
		/// first, so a field holding only spaces is cleared and nothing is searched or stored.
		/// </summary>
		private void BeginSearch()
		{
			// Убираем пробелы в запросе.

			_searchField.Text = _searchField.Text.Trim();

			// Если запрос путой, просто выходим. 
			if (string.IsNullOrEmpty(_searchField.Text))
			{
				return;
			}

			// Сохраняем запрос в базе.
			VeltenexApplication.Logic.SettingsRepository.AddSearchRequest(_searchField.Text);
			// The history is reloaded straight after saving, so the new query appears in the list
			// before the results screen opens.
			UpdateSearchArchive();

			// Создаем экран результатов поиска.
			_nextView = new ProductListView(_searchField.Text, _searchField.Text);
			_nextView.Navigate();
		}

		#endregion

		/// <summary>
		/// Passes its own callback to the scanner screen. The scanner calls it with the decoded
		/// text once a code is read.
		/// </summary>
		private void HandleBarcodeClick(object sender, EventArgs e)
		{
			// Переходим на экран сканирования штрих-кода.
			VeltenexApplication.NavigationController.PushView(new BarcodeView(this.HandleScanComplete), false);
		}
		
		/// <summary>
		/// Runs while BarcodeView is still the pushed screen. Unlike the typed path, the code is
		/// not trimmed or checked for emptiness before it is stored.
		/// </summary>
		private void HandleScanComplete(string code)
		{
			if (code != null && code.Length == 24)
			{	
				// Only codes exactly 24 characters long are cut. They keep the 7 characters at
				// indices 5 to 11, so a 24-character code becomes a 7-character query. Codes of
				// any other length are used unchanged.
				code = code.Substring(5, 7);
			}
			_searchField.Text = code;

			// Сохраняем запрос в базе.
			VeltenexApplication.Logic.SettingsRepository.AddSearchRequest(code);
			UpdateSearchArchive();

			// Создаем экран результатов поиска.
			_nextView = new ProductListView(code, code);
			// The results are shown with PopAndPushView rather than Navigate, as the scanner
			// screen is the one currently on top.
			VeltenexApplication.NavigationController.PopAndPushView(_nextView, false);
		}

		#region Archive

		/// <summary>
		/// Copies the repository's list into _archive rather than keeping a reference to it. When
		/// the repository returns null, the previous history and the list view are left as they
		/// were.
		/// </summary>
		private void UpdateSearchArchive()
		{
			// Получаем архив.
			List<string> archive = VeltenexApplication.Logic.SettingsRepository.SearchRequests;

			// Показываем.
			if (archive != null)
			{
				_archive.Clear();
				_archive.AddRange(archive);

				// Tells the registered list view that the data changed, so it queries GroupCount
				// and GetChildrenCount again and redraws.
				_dataSetObservable.NotifyChanged();
			}
		}

		#endregion
		
		#region Public functions

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();
			this.NavigateBack();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			this.NavigateBack();
		}

		#endregion

		#region IExpandableListAdapter Members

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
			return childPosition;
		}

		public int GetChildrenCount(int groupPosition)
		{
			// All history entries belong to group 0. Any other group position reports no children.
			return groupPosition == 0 ? _archive.Count : 0;
		}

		public View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			string term = _archive[childPosition];
			// Reuses a recycled TextView when the list hands one in, and re-applies every style
			// each time, so a reused row never keeps settings from an earlier entry.
			var text = convertView as TextView ?? new TextView(Context);
			text.Typeface = FontsHelper.RobotoRegular;
			text.SetBackgroundResource(Resource.Drawable.list_selector_background_search);
			text.SetPaddingInDp(14, 0);
			text.Gravity = GravityFlags.CenterVertical;
			text.SetSingleLine();
			text.Ellipsize = TextUtils.TruncateAt.End;
			text.SetHeight(UiHelper.DpToPixels(48));
			text.Text = term;
			return text;
		}

		public long GetCombinedChildId(long groupId, long childId)
		{
			// Since only group 0 exists, the combined id equals the child position. For example,
			// group 0 and child 3 give 0*100 + 3 = 3.
			return groupId*100 + childId;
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
			var text = convertView as TextView ?? new TextView(Context);
			text.Text = ArchiveTitleText;
			text.Typeface = FontsHelper.RobotoLightItalic;
			text.SetTextSize(ComplexUnitType.Sp, 16f);
			text.SetPaddingInDp(14, 1, 14, 10);
			return text;
		}

		public bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}

		/// <summary>
		/// Collapsing is undone at once by expanding the same group again, so tapping the heading
		/// never hides the history.
		/// </summary>
		public void OnGroupCollapsed(int groupPosition)
		{
			// Не должно быть свернуто.
			_searchArchive.ExpandGroup(groupPosition);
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

		#region IStatefull implementation

		/// <summary>
		/// Saves the field text. If a results screen has been opened, it also saves that screen's
		/// own state and a tag saying which kind of screen it is.
		/// </summary>
		public override CustomView.ViewState GetState()
		{
			var state = new State
			{
				Term = _searchField.Text
			};

			// Проверяем флаг активности страницы результатов поиска по поиску.
			if (_nextView != null)
			{
				state.NextViewState = _nextView.GetState();
				// Any next screen that is not a ProductListView is tagged as SearchByPrice.
				state.NextScreenType = _nextView is ProductListView ? NextScreen.ProductList : NextScreen.SearchByPrice;
			}

			return state;
		}

		/// <summary>
		/// Restores the query text first, because a recreated ProductListView takes its term from
		/// the field.
		/// </summary>
		public override void SetState(CustomView.ViewState state)
		{
			if (state is State)
			{
				State myState = (State) state;
				_searchField.Text = myState.Term;
				
				// Only the ProductList tag creates a new results screen. For SearchByPrice nothing
				// is created here, and any _nextView already held is used as it is.
				if (myState.NextScreenType != null)
				{
					switch (myState.NextScreenType.Value)
					{
					case MainSearchView.NextScreen.ProductList:
						_nextView = new ProductListView(_searchField.Text, _searchField.Text);
						break;
					}
				}

				// The results screen is navigated to before its saved state is applied to it.
				if (_nextView != null)
				{
					_nextView.Navigate();
					_nextView.SetState(myState.NextViewState);
				}
			}
		}

		/// <summary>
		/// Marked Serializable so the saved query and next-screen data can be stored along with the
		/// rest of the view state.
		/// </summary>
		[Serializable]
		public class State : ViewState
		{
			public string Term {get;set;}
			public NextScreen? NextScreenType {get;set;}
		}

		/// <summary>
		/// The tag is written in GetState and read back in SetState to decide which results screen
		/// to recreate.
		/// </summary>
		public enum NextScreen
		{
			SearchByPrice,
			ProductList
		}

		#endregion
	}
}
