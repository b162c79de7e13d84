/*
 * Shows the store's top-level categories in a list, with the screen itself serving as the list's
 * adapter. Each attach clears any remembered navigation and requests the category tree for the
 * user's region. A detach aborts that request. A successful response replaces the rows on the UI
 * thread and notifies the list's observers. An error shows an alert whose action retries the load.
 * Tapping a row or the search button opens and remembers the next screen, which GetState saves and
 * SetState rebuilds along with its nested state.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Screens.Search;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Catalog
{
    public class CatalogView : CustomScreenView, IListAdapter
    {
        /// <summary>
        /// Saved navigation record; SetState reads a null SelectedCategory as the search screen
        /// having been open.
        /// </summary>
        [Serializable]
        public class State : ViewState
        {
            public Category SelectedCategory { get; set; }
        }

        private const string ScreenTitle = "Каталог";
        private const string AlertBody = "При получении данных произошла ошибка.";

        private ListView _listView;
        private IRequestAsyncHandle _requestHandle;

        /// <summary>
        /// Backing rows for the adapter methods; refilled only inside the posted UI-thread
        /// callback.
        /// </summary>
        private List<Category> _categories;

        /// <summary>
        /// Screen opened from here; while null, GetState returns null and nothing is saved.
        /// </summary>
        private CustomScreenView _nextView;
        private Category _selectedCategory;

        /// <summary>
        /// Holds the observers the ListView registers through RegisterDataSetObserver;
        /// NotifyChanged makes it re-read Count and rebuild rows.
        /// </summary>
        private DataSetObservable _dataSetObservable;

        public CatalogView()
            : base(LeftButtonTypes.Menu, false)
        {
            Title = ScreenTitle;

            _dataSetObservable = new DataSetObservable();
            _categories = new List<Category>();

            AddActionButton(Resource.Drawable.Search, OnSearchButtonClick);
            AddMainMenuButton();

            _listView = new ListView(Context);
            _listView.ItemClick += HandleSelectCategory;
            _listView.ChoiceMode = ChoiceMode.Single;
            _listView.VerticalFadingEdgeEnabled = false;
            _listView.CacheColorHint = Color.Transparent;
            _listView.Divider = new ColorDrawable(UiHelper.RgbColor(0xc8c8c8));
            _listView.DividerHeight = UiHelper.DpToPixels(1);
            _listView.Adapter = this;

            ContentView.AddView(_listView, LayoutParams.FillParent, LayoutParams.FillParent);
        }

        public int Count
        {
            get { return _categories.Count; }
        }

        public bool HasStableIds
        {
            get { return true; }
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public int ViewTypeCount
        {
            get { return 1; }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            VeltenexApplication.Logic.AnalyticsController.TrackCatalogScreen();

            // Coming back to this screen forgets the earlier choice, and the catalog is fetched
            // again on every attach.
            _nextView = null;
            _selectedCategory = null;

            BeginLoadCatalog();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Clearing the handle after Abort lets the next attach start a fresh request.
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }
        }

        private void BeginLoadCatalog()
        {
            StartWait(false);

            // The handle is kept so OnDetachedFromWindow can abort an unfinished load.
            _requestHandle = VeltenexApplication.Logic.CommunicationController.GetCategoriesTree(
                VeltenexApplication.Logic.UserRegionId.Value, null, 1, HandleCategoriesLoaded, null);
        }

        /// <summary>
        /// Uses Post and ShowAlertOnUiThread because the list and views must only be touched on the
        /// UI thread. On error StopWait is not called; the retry action re-enters BeginLoadCatalog,
        /// which calls StartWait again.
        /// </summary>
        private void HandleCategoriesLoaded(Response<Categories> response, object state)
        {
            _requestHandle = null;

            if (response.Error != null)
            {
                AlertHelper.ShowAlertOnUiThread(AlertBody, BeginLoadCatalog, "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
                return;
            }

            Post(() =>
            {
                // Clearing first makes a reload replace the rows rather than append to them.
                _categories.Clear();
                _categories.AddRange(response.Result.CategoriesTree);

                _dataSetObservable.NotifyChanged();
                StopWait();
            });
        }

        private void HandleSelectCategory(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The click position indexes _categories directly because the list has no header or
            // footer rows.
            _selectedCategory = _categories[e.Position];
            _nextView = new CategoriesView(_selectedCategory);
            _nextView.Navigate();
        }

        private void OnSearchButtonClick()
        {
            _nextView = new MainSearchView();
            _nextView.Navigate();
        }

        #region IListAdapter

        public bool AreAllItemsEnabled() => true;

        public bool IsEnabled(int position) => true;

        /// <summary>
        /// Rows are built from _categories by position in GetView, so no item object is needed
        /// here.
        /// </summary>
        public Java.Lang.Object GetItem(int position) => null;

        /// <summary>
        /// HasStableIds relies on each category Id staying tied to its row across reloads.
        /// </summary>
        public long GetItemId(int position) => _categories[position].Id;

        public int GetItemViewType(int position) => 0;

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            // Since ViewTypeCount is 1, a recycled view is one built here, and every style is
            // reapplied before the text is set.
            var view = convertView as TextView ?? new TextView(Context);
            view.Typeface = FontsHelper.RobotoMedium;
            view.SetTextSize(ComplexUnitType.Sp, 18);
            view.SetTextColor(UiHelper.RgbColor(0x505050));
            view.Gravity = GravityFlags.CenterVertical;
            view.SetSingleLine();
            view.Ellipsize = TextUtils.TruncateAt.End;
            view.SetHeight(UiHelper.DpToPixels(47));
            UiHelper.SetPaddingInDp(view, 14, 0);
            view.SetBackgroundResource(Resource.Drawable.RowSelector);

            view.Text = _categories[position].Name;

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

        #endregion

        public override ViewState GetState()
        {
            // After tapping category X this saves SelectedCategory X plus the CategoriesView
            // state; after opening search it saves a null category plus the search screen state.
            return _nextView == null ? null : new State
            {
                NextViewState = _nextView.GetState(),
                SelectedCategory = _selectedCategory,
            };
        }

        public override void SetState(ViewState state)
        {
            // Null or any other ViewState type leaves the screen as it is.
            if (state is State s)
            {
                _selectedCategory = s.SelectedCategory;

                if (_selectedCategory != null)
                {
                    _nextView = new CategoriesView(_selectedCategory);
                }
                else
                {
                    _nextView = new MainSearchView();
                }

                // The next screen is navigated to before its saved state is applied, and its own
                // SetState restores deeper screens the same way.
                _nextView.Navigate();
                _nextView.SetState(s.NextViewState);
            }
        }
    }
}
