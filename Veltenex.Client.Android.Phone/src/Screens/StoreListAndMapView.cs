/*
 * Shows the stores of the user's region on two tabs: a list and a Google map. Each time the screen
 * is attached it requests the stores and fills both the list and the map markers, with the wait
 * overlay shown during the request. Choosing a store in the list switches to the map, zooms to
 * that store's marker and opens the info bubble through the same code as a tap on the marker. The
 * selected store id is kept in _storeId, saved and restored through State, and used to reselect
 * the store after each load. The MapView's lifecycle is forwarded by hand. When the left button is
 * Back, the left button and the hardware back key return to the previous screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Android.Phone.Controls;
using Android.Gms.Common;
using Android.Gms.Maps.Model;
using Android.Text;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens
{
    public class StoreListAndMapView : CustomScreenView
    {
        const string ScreenTitle = "Адреса магазинов";
        const string DataLoadErrorMessage = "Не удалось загрузить список магазинов";
        const string MapUnavailableLabelMessage = "У вас не установлены или устарели компоненты Google Play, карта недоступна.";
        const string ListTabTitle = "СПИСОК";
        const string MapTabTitle = "КАРТА";
        const string MoscowPhone = "+7 (000) 555-0-100";
        const string FederalPhone = "+7 (000) 555-0-101";

        TextView _listTabButton, _mapTabButton;
        MapView _map;
        View _mapTabView;
        StoreListView _storeList;
        IRequestAsyncHandle _requestHandle;

        /// <summary>
        /// Maps each store Id to its marker so a store chosen in the list can be found on the map.
        /// Rebuilt on every load.
        /// </summary>
        Dictionary<int, Marker> _storeDic;
        int? _storeId;

        LinearLayout _infoLayout;
        TextView _storeName, _phone;

        /// <summary>
        /// A separate marker drawn on top of the chosen store's marker with the active icon; it is
        /// not one of the markers in _storeDic.
        /// </summary>
        Marker _selectedMarker;
        

        public StoreListAndMapView()
            : base(LeftButtonTypes.Menu)
        {
            Title = ScreenTitle;

            // Half the screen width converted by PixelsToDp, minus 1 to leave room for the 1-wide
            // separator. For example, if half the screen comes to 180, each tab gets 179 and the
            // panel totals 179 + 1 + 179 = 359.
            var width = UiHelper.PixelsToDp(UiHelper.AppScreenSize.X / 2) - 1;

            var topPanel = new LinearLayout(Context);
            topPanel.SetGravity(GravityFlags.Center);
            topPanel.SetBackgroundDrawable(UiHelper.CreateRectDrawable(UiHelper.RgbColor(0x3c3c3c), UiHelper.RgbColor(0x282828), 0, 0, 0, 0, 1));
            ContentView.AddViewInDp(topPanel, ViewGroup.LayoutParams.MatchParent, 40);

            var tabButtonLayout1 = new FrameLayout(Context);
            topPanel.AddViewInDp(tabButtonLayout1, width, ViewGroup.LayoutParams.MatchParent);

            var sep = new View(Context);
            sep.SetBackgroundColor(UiHelper.RgbColor(0xb4b4b4));
            topPanel.AddViewInDp(sep, 1, 20);

            var tabButtonLayout2 = new FrameLayout(Context);
            topPanel.AddViewInDp(tabButtonLayout2, width, ViewGroup.LayoutParams.MatchParent);

            _listTabButton = new TextView(Context, null, Resource.Style.ToggleButton);
            _listTabButton.Text = ListTabTitle;
            _listTabButton.Selected = true;
            _listTabButton.Typeface = FontsHelper.RobotoMedium;
            _listTabButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _listTabButton.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Center);
            _listTabButton.Click += (sender, e) => SetMapTabVisible(false);
            tabButtonLayout1.AddView(_listTabButton);

            _mapTabButton = new TextView(Context, null, Resource.Style.ToggleButton);
            _mapTabButton.Text = MapTabTitle;
            _mapTabButton.Typeface = FontsHelper.RobotoMedium;
            _mapTabButton.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            _mapTabButton.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Center);
            _mapTabButton.Click += (sender, e) => SetMapTabVisible(true);
            tabButtonLayout2.AddView(_mapTabButton);

            _infoLayout = new LinearLayout(Context);
            _infoLayout.SetBackgroundResource(Resource.Drawable.StoreInfoBubble_v2);
            _infoLayout.Orientation = Orientation.Vertical;
            _infoLayout.SetVerticalGravity(GravityFlags.CenterVertical);
            _infoLayout.SetPaddingInDp(14, 7);
            _infoLayout.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, UiHelper.DpToPixels(66), GravityFlags.Bottom);
            _infoLayout.Visibility = ViewStates.Gone;
            // Consumes touches on the info bubble so they are not passed on to the map beneath it.
            _infoLayout.Touch += (sender, e) => e.Handled = true;

            _storeName = new TextView(Context);
            _storeName.Typeface = FontsHelper.RobotoMedium;
            _storeName.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 18);
            _storeName.SetSingleLine();
            _storeName.Ellipsize = TextUtils.TruncateAt.End;
            _infoLayout.AddView(_storeName);

            _phone = new TextView(Context);
            _phone.Typeface = FontsHelper.RobotoMedium;
            _phone.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 15);
            _phone.SetTextColor(UiHelper.RgbColor(0x8c8c8c));
            _infoLayout.AddView(_phone);

            _storeList = new StoreListView(Context, false, null, null);
            _storeList.StoreSelect += HandleStoreSelect;
            _storeList.ListView.SetPaddingInDp(0, 14);
            _storeList.ListView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            _storeList.ListView.SetClipToPadding(false);

            ContentView.AddViewInDpWithWeight(_storeList, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            _storeDic = new Dictionary<int, Marker>();

            var result = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(Context);

            // Without usable Google Play services, a text label takes the map's place and _map
            // stays null; every map call below checks _map first.
            if (result != ConnectionResult.Success)
            {
                var textView = new TextView(Context);
                textView.Text = MapUnavailableLabelMessage;
                textView.SetPaddingInDp(14);
                _mapTabView = textView;
            }
            else
            {
                var options = new GoogleMapOptions().InvokeZoomControlsEnabled(false).InvokeCompassEnabled(false);

                var region = VeltenexApplication.Logic.UserRegion;
                if (region != null && region.Location != null)
                    options = options.InvokeCamera(CameraPosition.FromLatLngZoom(new LatLng(region.Location.Latitude, region.Location.Longitude), 10));
               

                _map = new MapView(Context, options);

                // A MapView needs its host to forward lifecycle calls. It is created and resumed
                // here because the screen has none of its own yet.
                _map.OnCreate(null);
                _map.OnResume();
                _map.Map.MarkerClick += HandleMarkerClick;
                _map.Map.MapClick += HandleMapClick;

                // The bubble is placed inside the map, so it only appears on the map tab, pinned
                // to the map's bottom edge.
                _map.AddView(_infoLayout);
                _mapTabView = _map;
            }

            ContentView.AddViewInDpWithWeight(_mapTabView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // The list tab is shown first; exactly one of the list and the map area is visible at
            // a time.
            SetMapTabVisible(false);
        }

        private void HandleMapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            if (_selectedMarker != null)
            {
                _selectedMarker.Remove();
                _selectedMarker = null;
                _infoLayout.Visibility = ViewStates.Gone;
                // Clearing _storeId also stops the next load, or a restored state, from
                // reselecting this store.
                _storeId = null;
            }
        }

        private void HandleMarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Marking the event handled stops the map's default marker response, so only the
            // bubble below is shown.
            e.Handled = true;
            if (_selectedMarker != null)
            {
                // A tap at the position of the current selection is ignored, whether it hits the
                // store marker or the highlight marker on top of it.
                if (e.P0.Position.Latitude == _selectedMarker.Position.Latitude &&
                    e.P0.Position.Longitude == _selectedMarker.Position.Longitude)  // одно и то же
                    return;

                _selectedMarker.Remove();
                _selectedMarker = null;
            }

            // Region id 1 gets MoscowPhone; any other region gets FederalPhone.
            var phone = VeltenexApplication.Logic.UserRegionId.Value == 1 ? MoscowPhone : FederalPhone;
            var marker = new MarkerOptions().SetPosition(e.P0.Position).InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.MapViewSelectMarkerActive));

            _selectedMarker = _map.Map.AddMarker(marker);
            _storeName.Text = e.P0.Title;
            _phone.Text = phone;
            _infoLayout.Visibility = ViewStates.Visible;
        }

        private void HandleStoreSelect(StoreInfo store)
        {
            ShowStoreOnMap(store.Id);
        }

        private void SetMapTabVisible(bool mapVisible)
        {
            _mapTabButton.Selected = mapVisible;
            _listTabButton.Selected = !mapVisible;
            if (!mapVisible)
            {
                _mapTabView.Visibility = ViewStates.Gone;
                _storeList.Visibility = ViewStates.Visible;
            }
            else
            {
                _mapTabView.Visibility = ViewStates.Visible;
                _storeList.Visibility = ViewStates.Gone;
            }
        }

        public void ShowStoreOnMap(int storeId, bool fromSidebar = true)
        {
            // _storeId is set before the map check, so if the stores are not loaded yet, SetStores
            // selects this store once they arrive.
            _storeId = storeId;

            SetMapTabVisible(true);

            if (_map != null && _map.Map != null && _storeDic.ContainsKey(storeId))
            {
                var marker = _storeDic[storeId];

                // Zooms in to level 14, closer than the region view at level 10.
                var update = CameraUpdateFactory.NewLatLngZoom(marker.Position, 14);
                _map.Map.AnimateCamera(update);

                // Builds click arguments by hand so the selection follows the same path as a real
                // marker tap.
                HandleMarkerClick(null, new GoogleMap.MarkerClickEventArgs(true, marker));
            }

            // When the screen is opened for a store from outside the sidebar, the left button
            // becomes Back, which OnLeftButtonClick and OnBackPressed turn into a return.
            if (!fromSidebar)
                LeftButtonType = LeftButtonTypes.Back;
        }

        void BeginLoadStores()
        {
            // Without a region id nothing is requested and the wait overlay is not shown.
            if (VeltenexApplication.Logic.UserRegionId != null)
            {
                StartWait();
                // The handle is kept so that OnDetachedFromWindow can abort a request that is
                // still pending.
                _requestHandle = VeltenexApplication.Logic.CommunicationController.GetStores(VeltenexApplication.Logic.UserRegionId.Value, OnStoresLoad, null);
            }
        }

        void OnStoresLoad(Response<StoreList> response, object state = null)
        {
            _requestHandle = null;
            if (response.Error != null)
            {
                // The response may arrive off the UI thread; Post runs the view changes on the
                // view's UI thread.
                Post(StopWait);
                AlertHelper.ShowAlertOnUiThread(DataLoadErrorMessage);
                return;
            }
            Post(() => SetStores(response.Result.Stores));
        }

        void SetStores(List<StoreInfo> stores)
        {
            _storeList.SetStores(stores);

            if (_map != null && _map.Map != null)
            {
                // Initializes the Maps library before BitmapDescriptorFactory is used for the
                // marker icons.
                MapsInitializer.Initialize(Context);

                var region = VeltenexApplication.Logic.UserRegion;

                if (region != null && region.Location != null)
                {
                    var update = CameraUpdateFactory.NewLatLngZoom(new LatLng(region.Location.Latitude, region.Location.Longitude), 10);
                    _map.Map.AnimateCamera(update);
                }

                // очистить карту
                if (_selectedMarker != null)
                {
                    // Clear below also removes the highlight marker; this block also resets the
                    // field and hides the bubble.
                    _selectedMarker.Remove();
                    _selectedMarker = null;
                    _infoLayout.Visibility = ViewStates.Gone;
                }
                _map.Map.Clear();
                _storeDic.Clear();

                // построить новую карту
                foreach (var store in stores)
                {
                    var marker = new MarkerOptions().InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.MapViewMarker)).
                        SetPosition(new LatLng(store.Location.Latitude, store.Location.Longitude)).
                        SetTitle(store.GetAddressWithOutIndexAndCity(region != null ? region.Name : null) + " - " + store.Name).
                        Anchor(0.5f, 0.5f);
                    
                    // Dictionary.Add throws ArgumentException if two stores share an Id.
                    _storeDic.Add(store.Id, _map.Map.AddMarker(marker));
                }

                if (_storeId != null)
                    ShowStoreOnMap(_storeId.Value);
            }

            // Runs whether or not a map exists, ending the wait started in BeginLoadStores.
            StopWait();
        }

        /// <summary>
        /// This method and the three after it forward the screen's lifecycle calls to the MapView,
        /// which needs them to work.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Map
            if (_map != null)
                _map.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Map
            if (_map != null)
                _map.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Map
            if (_map != null)
                _map.OnDestroy();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            // Map
            if (_map != null)
                _map.OnLowMemory();
        }

        protected override void OnLeftButtonClick()
        {
            // Base runs first so LeftButtonClick subscribers still fire; the Back case then resets
            // the type and pops this screen.
            base.OnLeftButtonClick();
            // Navigate back if Back button was clicked
            if (LeftButtonType != LeftButtonTypes.Menu)
            {
                LeftButtonType = LeftButtonTypes.Menu;
                NavigateBack();
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Navigate back if back button was pressed
            if (LeftButtonType != LeftButtonTypes.Menu)
            {
                LeftButtonType = LeftButtonTypes.Menu;
                NavigateBack();
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // The base call runs OnFirstLoad once; loading and analytics tracking run on every
            // attach, so stores are requested again each time.
            BeginLoadStores();
            VeltenexApplication.Logic.AnalyticsController.TrackShopsScreen(VeltenexApplication.Logic.UserId);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Aborts a pending store request and drops its handle.
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }
        }

        /// <summary>
        /// Serializable snapshot of the screen; only the selected store id is kept.
        /// </summary>
        [Serializable]
        public class State : ViewState
        {
            public int? StoreId { get; set; }
        }

        public override ViewState GetState()
        {
            var state = new State();
            state.StoreId = _storeId;
            return state;
        }

        public override void SetState(ViewState state)
        {
            var s = (State)state;
            // The cast assumes the state came from GetState of this class. The restored id is
            // applied by SetStores after the next load.
            _storeId = s.StoreId;
        }
    }
}
