/*
 * Shows a list of stores inside a frame and acts as that list's own adapter, so the store data,
 * sort order and change notifications all live in this one object. SetStores replaces the data,
 * sorts it by name, checks an optional store and notifies observers, then asks the location
 * service for a position. When a position arrives the list is re-sorted by distance and redrawn.
 * Item clicks are mapped back to stores and raised through StoreSelect. Header views shift list
 * positions, so each conversion between a list position and a store index has to account for them.
 */
using System;

using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Veltenex.Client.Common.Logic.Services;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

using Location = Veltenex.Client.Common.Logic.Services.Communication.Protocol.Location;

namespace Veltenex.Client.Android.Phone.Controls
{
    public class StoreListView : FrameLayout, IListAdapter
    {
        private Action<StoreInfo> _storeSelected;
        private ListView _storeList;

        /// <summary>
        /// Holds the observers the ListView registers through RegisterDataSetObserver; calling
        /// NotifyChanged on it is what makes the list redraw after the stores change.
        /// </summary>
        private DataSetObservable _dataSetObservable;

        private System.Collections.Generic.List<StoreInfo> _stores;
        /// <summary>
        /// Null until the first location update arrives; while it is null, stores are sorted by
        /// name and no distance is shown.
        /// </summary>
        private Location _userLocation;

        private bool _selectable;

        #region public class members

        public StoreListView(Context context, bool selectable = false, View header = null, View footer = null)
            : base(context)
        {
            _selectable = selectable;
            _dataSetObservable = new DataSetObservable();
            _stores = new System.Collections.Generic.List<StoreInfo>();

            _storeList = new ListView(this.Context);
            if (selectable)
            {
                _storeList.ChoiceMode = ChoiceMode.Single;
            }

            if (header != null)
            {
                // Header and footer are added as non-selectable, so item clicks and checks land
                // only on store rows.
                _storeList.AddHeaderView(header, null, false);
            }
            if (footer != null)
            {
                _storeList.AddFooterView(footer, null, false);
            }

            // The view is its own adapter, so the ListView calls back into Count, GetView and the
            // observer methods below.
            _storeList.Adapter = this;
            _storeList.VerticalFadingEdgeEnabled = false;
            _storeList.Divider = null;
            _storeList.DividerHeight = 0;
            _storeList.CacheColorHint = Color.Transparent;
            _storeList.ItemClick += HandleItemClick;
            // A transparent selector and no divider leave all row styling to the cell views.
            _storeList.Selector = new ColorDrawable(Color.Transparent);
            base.AddView(_storeList, LayoutParams.FillParent, LayoutParams.FillParent);
        }

        public ListView ListView
        {
            get { return _storeList; }
        }

        public int Count
        {
            get { return _stores.Count; }
        }

        public bool HasStableIds
        {
            get { return false; }
        }

        public bool IsEmpty
        {
            get { return _stores.Count == 0; }
        }

        public int ViewTypeCount
        {
            get { return 1; }
        }

        #endregion

        #region private members

        /// <summary>
        /// Sorts in place, alphabetically by Name when there is no user location and otherwise
        /// nearest first. The distance comparer calls GetDistance for both stores on every
        /// comparison instead of caching the values.
        /// </summary>
        private void SortStores()
        {
            if (_stores == null || _stores.Count == 0)
            {
                return;
            }

            if (_userLocation == null)
            {
                _stores.Sort((StoreInfo a, StoreInfo b) => a.Name.CompareTo(b.Name));
            }
            else
            {
                _stores.Sort((StoreInfo a, StoreInfo b) =>
                    {
                        double aDist = VeltenexApplication.Logic.LocationService.GetDistance(_userLocation, a.Location);
                        double bDist = VeltenexApplication.Logic.LocationService.GetDistance(_userLocation, b.Location);

                        return aDist.CompareTo(bDist);
                    });
            }
        }

        #endregion 

        #region event handlers

        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (this._storeSelected != null)
            {
                // ListView positions count header rows first, so with one header a click at
                // position 3 maps to _stores[2].
                this._storeSelected(this._stores[e.Position - _storeList.HeaderViewsCount]);
            }
        }

        #endregion

        public event Action<StoreInfo> StoreSelect
        {
            add { _storeSelected += value; }
            remove { _storeSelected -= value; }
        }

        #region public api

        /// <summary>
        /// Replaces all stores with the given sequence and sorts them, then checks the row whose
        /// store matches storeId, if any. The location request is started last, so the name-sorted
        /// list is shown first and re-sorted when a location arrives.
        /// </summary>
        public void SetStores(System.Collections.Generic.IEnumerable<StoreInfo> stores, int? storeId = null)
        {
            _stores.Clear();
            _stores.AddRange(stores);
            SortStores();

            if (storeId.HasValue)
            {
                int pos = _stores.FindIndex(store => store.Id == storeId.Value);
                if (pos != -1)
                {
                    // Adds one for a header rather than HeaderViewsCount; the constructor adds at
                    // most one header, so both give the same offset.
                    if (_storeList.HeaderViewsCount > 0)
                    {
                        ++pos;
                    }

                    _storeList.SetItemChecked(pos, true);
                }
            }

            _dataSetObservable.NotifyChanged();

            VeltenexApplication.Logic.LocationService.TryUpdateLocation(HandleLocationUpdated);
        }

        /// <summary>
        /// Runs as the TryUpdateLocation callback. A null location leaves the list and its name
        /// order unchanged.
        /// </summary>
        private void HandleLocationUpdated(Location location)
        {
            if (location != null)
            {
                // The checked store is captured before sorting and re-checked at its new index
                // afterwards, so the selection follows the store rather than staying on a row
                // position. With no checked row the position is negative and nothing is
                // re-checked.
                int checkedPos = _storeList.CheckedItemPosition - _storeList.HeaderViewsCount;
                StoreInfo checkedStore = checkedPos >= 0 && checkedPos < _stores.Count ? _stores[checkedPos] : null;
                _userLocation = location;
                SortStores();
                if (checkedStore != null)
                {
                    _storeList.SetItemChecked(_stores.IndexOf(checkedStore) + _storeList.HeaderViewsCount, true);
                }
                _dataSetObservable.NotifyChanged();
            }
        }

        #endregion

        #region IListAdapter members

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
            // Returns null for every position, so store data is reached through StoreSelect rather
            // than through the adapter.
            return null;
        }

        public long GetItemId(int position)
        {
            // The position doubles as the id, which is why HasStableIds is false: ids change
            // whenever the list is re-sorted.
            return position;
        }

        public int GetItemViewType(int position)
        {
            return 0;
        }

        public View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses the recycled row when the ListView offers one; ViewTypeCount is 1, so any
            // recycled view is a StoreInfoCellView.
            StoreInfoCellView cell = (StoreInfoCellView)convertView ?? new StoreInfoCellView(base.Context, _selectable);
            cell.Store = _stores[position];

            if (_userLocation == null)
            {
                cell.Distance = string.Empty;
            }
            else
            {
                double dist = VeltenexApplication.Logic.LocationService.GetDistance(_userLocation, cell.Store.Location);
                // Distances below 1000 are shown as they are with the ' м' suffix, e.g. 750 gives
                // '750 м'. At 1000 and above, the comma just before the literal divides the value
                // by 1000 before rounding, e.g. 12345 gives '12 км'.
                if (dist < 1000d)
                {
                    cell.Distance = dist.ToString("#,#' м'");
                }
                else
                {
                    cell.Distance = dist.ToString("#,#,' км'");
                }
            }

            return cell;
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
    }
}
