// Stand-in for Mono.Android (the Android platform) and its support libraries, not the real thing:
// Android.Support.V4 (DrawerLayout, ViewPager, PagerAdapter) and Google Play Services maps (Android.Gms.*).
// The drawer opens and closes and tells its listener; the pager shows its current page from the adapter;
// the map keeps its markers so the host can show and tap them. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Hardware
{
	/// <summary>Placeholder: the namespace is imported by the app.</summary>
	public partial class Camera : Java.Lang.Object { }
}

namespace Android.Support.V4.Widget
{
	public partial class DrawerLayout : ViewGroup
	{
		readonly HashSet<Android.Views.View> open = new HashSet<Android.Views.View>();
		IDrawerListener listener;

		public DrawerLayout(Context context) : base(context) { }

		public virtual void SetDrawerListener(IDrawerListener listener) { this.listener = listener; }
		/// <summary>
		/// Ignores the colour, as nothing is drawn.
		/// </summary>
		public virtual void SetScrimColor(int color) { }
		public virtual bool IsDrawerOpen(Android.Views.View drawer) { return open.Contains(drawer); }

		/// <summary>
		/// Takes any view, not only a child with drawer gravity, and reports settling, full slide,
		/// opened and idle at once; Android's DrawerLayout throws for a view that is not a drawer
		/// and animates the slide over several frames.
		/// </summary>
		public virtual void OpenDrawer(Android.Views.View drawer)
		{
			if (!open.Add(drawer)) return;
			listener?.OnDrawerStateChanged(StateSettling);
			listener?.OnDrawerSlide(drawer, 1);
			listener?.OnDrawerOpened(drawer);
			listener?.OnDrawerStateChanged(StateIdle);
		}

		/// <summary>
		/// Also instant, and without the drawer check that Android makes.
		/// </summary>
		public virtual void CloseDrawer(Android.Views.View drawer)
		{
			if (!open.Remove(drawer)) return;
			listener?.OnDrawerStateChanged(StateSettling);
			listener?.OnDrawerSlide(drawer, 0);
			listener?.OnDrawerClosed(drawer);
			listener?.OnDrawerStateChanged(StateIdle);
		}

		public virtual void CloseDrawers() { foreach (var d in open.ToList()) CloseDrawer(d); }

		bool IsDrawer(Android.Views.View child) { return child.LayoutParameters is LayoutParams p && p.Gravity != 0; }

		/// <summary>A drawer is on screen only while open; the content only while no drawer is open.</summary>
		public override bool IsChildShown(Android.Views.View child) { return IsDrawer(child) ? open.Contains(child) : open.Count == 0; }

		public const int StateIdle = 0, StateDragging = 1, StateSettling = 2;

		public partial interface IDrawerListener : IJavaObject
		{
			void OnDrawerClosed(Android.Views.View drawerView);
			void OnDrawerOpened(Android.Views.View drawerView);
			void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}

		public new partial class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = gravity; }
			public int Gravity { get; set; }
		}
	}
}

namespace Android.Support.V4.View
{
	public abstract partial class PagerAdapter : Java.Lang.Object
	{
		readonly DataSetObservable observable = new DataSetObservable();
		public const int PositionNone = -2, PositionUnchanged = -1;
		public abstract int Count { get; }
		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { throw new NotSupportedException("InstantiateItem"); }
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
		public virtual void StartUpdate(ViewGroup container) { }
		public virtual void FinishUpdate(ViewGroup container) { }
		public virtual int GetItemPosition(Java.Lang.Object @object) { return PositionUnchanged; }
		public virtual void RegisterDataSetObserver(DataSetObserver observer) { observable.RegisterObserver(observer); }
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) { observable.UnregisterObserver(observer); }
		public virtual void NotifyDataSetChanged() { observable.NotifyChanged(); }
	}

	/// <summary>Shows one page, the current one, as its adapter builds it.</summary>
	public partial class ViewPager : ViewGroup
	{
		PagerAdapter adapter;
		readonly Observer observer;
		Java.Lang.Object page;
		int pagePosition = -1, current;
		IOnPageChangeListener listener;

		public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;

		public ViewPager(Context context) : base(context) { observer = new Observer(this); }

		sealed class Observer : DataSetObserver
		{
			readonly ViewPager owner;
			public Observer(ViewPager owner) { this.owner = owner; }
			public override void OnChanged() { owner.Refresh(true); }
		}

		public virtual PagerAdapter Adapter
		{
			get => adapter;
			set {
				DestroyPage();
				adapter?.UnregisterDataSetObserver(observer);
				adapter = value;
				current = 0;
				adapter?.RegisterDataSetObserver(observer);
				Looper.Enqueue(() => Refresh(false), 0);
			}
		}

		public virtual int CurrentItem { get => current; set => SetCurrentItem(value, false); }
		public virtual void SetOnPageChangeListener(IOnPageChangeListener listener) { this.listener = listener; }

		/// <summary>
		/// An item outside 0 to Count-1 is ignored here, while Android's ViewPager clamps it to the
		/// nearest page; OnPageScrolled is never called.
		/// </summary>
		public virtual void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || item < 0 || item >= adapter.Count || item == current) return;
			current = item;
			listener?.OnPageScrollStateChanged(ScrollStateSettling);
			Refresh(false);
			listener?.OnPageSelected(item);
			listener?.OnPageScrollStateChanged(ScrollStateIdle);
		}

		void DestroyPage()
		{
			if (page == null) return;
			adapter.StartUpdate(this);
			adapter.DestroyItem(this, pagePosition, page);
			adapter.FinishUpdate(this);
			page = null;
			pagePosition = -1;
		}

		/// <summary>
		/// Builds only the current page; Android's ViewPager also keeps the neighbouring pages
		/// instantiated, one on each side by default.
		/// </summary>
		void Refresh(bool dataChanged)
		{
			if (adapter == null) return;
			if (current >= adapter.Count) current = Math.Max(0, adapter.Count - 1);
			if (page != null && pagePosition == current && !(dataChanged && adapter.GetItemPosition(page) == PagerAdapter.PositionNone)) return;
			DestroyPage();
			if (adapter.Count == 0) return;
			adapter.StartUpdate(this);
			page = adapter.InstantiateItem(this, current);
			pagePosition = current;
			adapter.FinishUpdate(this);
		}

		/// <summary>Only the current page is on screen.</summary>
		public override bool IsChildShown(Android.Views.View child) { return page != null && adapter.IsViewFromObject(child, page); }

		public partial interface IOnPageChangeListener : IJavaObject
		{
			void OnPageScrollStateChanged(int state);
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
		}
	}
}

namespace Android.Gms.Common
{
	public sealed partial class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0, ServiceMissing = 1;
	}

	public static partial class GooglePlayServicesUtil
	{
		/// <summary>
		/// Always reports success, unlike Play Services, which checks the device.
		/// </summary>
		public static int IsGooglePlayServicesAvailable(Context context) { return ConnectionResult.Success; }
	}
}

namespace Android.Gms.Maps
{
	public static partial class MapsInitializer
	{
		public static int Initialize(Context context) { return 0; }
	}

	public sealed partial class CameraUpdate : Java.Lang.Object
	{
		internal LatLng Target; internal float Zoom;
	}

	public static partial class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) { return new CameraUpdate { Target = latLng, Zoom = zoom }; }
	}

	public sealed partial class GoogleMapOptions : Java.Lang.Object
	{
		internal CameraPosition Camera;
		public GoogleMapOptions InvokeCamera(CameraPosition camera) { Camera = camera; return this; }
		public GoogleMapOptions InvokeCompassEnabled(bool enabled) { return this; }
		public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) { return this; }
	}

	/// <summary>Keeps its markers and camera; the host taps a marker through ClickMarker.</summary>
	public sealed partial class GoogleMap : Java.Lang.Object
	{
		internal readonly List<Marker> MarkerList = new List<Marker>();
		public event EventHandler<MapClickEventArgs> MapClick;
		public event EventHandler<MarkerClickEventArgs> MarkerClick;

		public CameraPosition CameraPosition { get; internal set; }
		public IList<Marker> Markers => MarkerList.ToList();

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(this, options);
			MarkerList.Add(marker);
			return marker;
		}

		public void AnimateCamera(CameraUpdate update)
		{
			// Moves the camera at once, with no animation as on a real map.
			CameraPosition = CameraPosition.FromLatLngZoom(update.Target, update.Zoom < 0 ? (CameraPosition?.Zoom ?? 10) : update.Zoom);
		}

		public void Clear() { MarkerList.Clear(); }

		/// <summary>What a tap on a marker does: MarkerClick, then the info window if nobody handled it.</summary>
		public void ClickMarker(Marker marker)
		{
			var args = new MarkerClickEventArgs(false, marker);
			MarkerClick?.Invoke(this, args);
			// Unlike a real map's default, an unhandled tap only opens the info window and does
			// not move the camera to the marker.
			if (!args.Handled) marker.InfoWindowShown = true;
		}

		public partial class MapClickEventArgs : EventArgs
		{
			public MapClickEventArgs(LatLng p0) { P0 = p0; }
			public LatLng P0 { get; }
		}

		public partial class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs(bool handled, Marker p0) { Handled = handled; P0 = p0; }
			public bool Handled { get; set; }
			public Marker P0 { get; }
		}
	}

	public partial class MapView : Android.Widget.FrameLayout
	{
		readonly GoogleMap map = new GoogleMap();
		public MapView(Context context) : this(context, null) { }
		public MapView(Context context, GoogleMapOptions options) : base(context) { map.CameraPosition = options?.Camera; }
		public virtual GoogleMap Map => map;
		public void OnCreate(Bundle savedInstanceState) { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnDestroy() { }
		public void OnLowMemory() { }
		public void OnSaveInstanceState(Bundle outState) { }
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed partial class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
		public override string ToString() { return FormattableString.Invariant($"{Latitude:0.######},{Longitude:0.######}"); }
	}

	public sealed partial class CameraPosition : Java.Lang.Object
	{
		public LatLng Target { get; private set; }
		public float Zoom { get; private set; }
		public static CameraPosition FromLatLngZoom(LatLng target, float zoom) { return new CameraPosition { Target = target, Zoom = zoom }; }
	}

	public sealed partial class BitmapDescriptor : Java.Lang.Object { }

	public static partial class BitmapDescriptorFactory
	{
		/// <summary>
		/// Ignores the resource id; the descriptor carries nothing.
		/// </summary>
		public static BitmapDescriptor FromResource(int resourceId) { return new BitmapDescriptor(); }
	}

	public sealed partial class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position; internal string Title, Snippet;
		public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) { return this; }
		public MarkerOptions Anchor(float u, float v) { return this; }
	}

	public sealed partial class Marker : Java.Lang.Object
	{
		readonly Android.Gms.Maps.GoogleMap map;
		internal Marker(Android.Gms.Maps.GoogleMap map, MarkerOptions options) { this.map = map; Position = options.Position; Title = options.Title; Snippet = options.Snippet; }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool InfoWindowShown { get; internal set; }
		public void Remove() { map.MarkerList.Remove(this); }
	}
}
