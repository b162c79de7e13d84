/*
 * Builds a phone app's single screen hierarchy: a header bar with a left button, a logo, a title
 * and per-screen action buttons, above a content frame that shows one view at a time. A stack of
 * views is kept whose bottom entry is always the sidebar container, which hosts the main screens;
 * pushes and pops change the stack, add the incoming view to the frame and animate the change.
 * Initialize must run before any other member, and UpdateActivity attaches the result to an
 * activity. Activity lifecycle calls, back presses and drawer events are forwarded here, and state
 * is saved and restored through the sidebar container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Screens;
using Veltenex.Client.Android.Phone.Screens.Actions;
using Veltenex.Client.Android.Phone.Screens.Buy;
using Veltenex.Client.Android.Phone.Screens.Catalog;
using Veltenex.Client.Android.Phone.Screens.Orders;
using Exception = System.Exception;

namespace Veltenex.Client.Android.Phone
{
	public class NavigationController: Java.Lang.Object, global::Android.Support.V4.Widget.DrawerLayout.IDrawerListener
	{
		public const int ActionBarHeight = 48;
		/// <summary>
		/// Pixel distance the home button shifts left while the drawer is open, set in Initialize
		/// from 4 dp.
		/// </summary>
		int _homeButtonOffsetOnSidebarOpen;

		/// <summary>
		/// Read by OnBackPressed as its result after the top view has handled the press; being
		/// public and settable, it can be changed during that handling.
		/// </summary>
		public bool    CancelBackAction { get; set; }
		LinearLayout   _header;
		TextView       _titleLabel;
		ImageView      _leftButton;
		ImageView		_logo;
		FrameLayout    _contentView;
		LinearLayout   _screenView;

		SidebarContainerView _sidebarContainerView;

		/// <summary>
		/// The bottom entry is always the sidebar container, so a count of 1 means the root is
		/// showing and any larger count means nested views are on top.
		/// </summary>
		Stack<CustomView>   _navigationStack;
		List<CustomScreenView> _mainScreens;
		/// <summary>
		/// While true, push and pop calls only change the stack and leave the content frame and
		/// animations alone; SetState sets it.
		/// </summary>
		bool _restoring;
		List<View> _actionButtons;
		/// <summary>
		/// Set for the length of a transition; while set, push and pop calls return without doing
		/// anything.
		/// </summary>
		bool _inAnimation;

		public bool LeftButtonVisible
		{
			get { return _leftButton.Visibility == ViewStates.Visible; }
			set { 
				// The button becomes Invisible so it keeps its space in the header, while the logo
				// becomes Gone and frees its space.
				_leftButton.Visibility = !value ? ViewStates.Invisible : ViewStates.Visible;
				_logo.Visibility = !value ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public SidebarContainerView Sidebar { get { return _sidebarContainerView; } }

		Context Context { get { return Application.Context; } }

		/// <summary>
		/// At the root the visible screen is whichever main screen the sidebar container shows;
		/// otherwise it is the top of the stack, or null if that view is not a CustomScreenView.
		/// </summary>
		public CustomScreenView TopScreen { get { return _navigationStack.Count == 1 ? _sidebarContainerView.CurrentScreen : _navigationStack.Peek() as CustomScreenView; } }

		#region Constructors

		public NavigationController ()
		{

		}

		public void Initialize()
		{
			_mainScreens = new List<CustomScreenView> ();
			_navigationStack = new Stack<CustomView> ();

			_screenView = new LinearLayout (Context);
			_screenView.Orientation = Orientation.Vertical;
			_screenView.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_homeButtonOffsetOnSidebarOpen = UiHelper.DpToPixels (4);

			_header = new LinearLayout (Context);
			_header.Orientation = Orientation.Horizontal;
			_header.SetBackgroundResource (Resource.Drawable.app_bar_background);
			_screenView.AddView (_header, ViewGroup.LayoutParams.MatchParent, UiHelper.DpToPixels (ActionBarHeight));

			_leftButton = new ImageView (Context);
			_leftButton.Click += HandleLeftButtonClick;
			_header.AddView (_leftButton, LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.MatchParent);

			_logo = new ImageView (Context);
			_logo.SetImageResource (Resource.Drawable.HeaderLogo);
			_logo.Click += HandleLeftButtonClick;
			UiHelper.SetPaddingInDp (_logo, 3, 0, 5, 0);
			_header.AddView (_logo, LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.MatchParent);

			_titleLabel = new TextView (Context);
			_titleLabel.Gravity = GravityFlags.CenterVertical;
			_titleLabel.SetSingleLine ();
			_titleLabel.Ellipsize = TextUtils.TruncateAt.End;
			_titleLabel.SetShadowLayer (1.5f, 0, 1.5f, new Color (0, 0, 0, 7));
			_titleLabel.Typeface = FontsHelper.RobotoMedium;
			_titleLabel.Focusable = true;
			_titleLabel.FocusableInTouchMode = true;
			UiHelper.AddViewInDpWithWeight (_header, _titleLabel, LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.MatchParent, 1);

			_contentView = new FrameLayout (Context);
			_screenView.AddView (_contentView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			// The container receives the main screens list before any screen is added; screens
			// added below are picked up by UpdateMenu.
			_sidebarContainerView = new SidebarContainerView(Context, _mainScreens);
			_sidebarContainerView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_contentView.AddView (_sidebarContainerView);

			// Pushed first so it stays at the bottom of the stack for good.
			_navigationStack.Push (_sidebarContainerView);
			_mainScreens.Add (new ActionsView ());
			_mainScreens.Add (new CatalogView ());
			_mainScreens.Add (BasketView.Instance);
			_mainScreens.Add (new MyOrdersView ());
			_mainScreens.Add (Screens.ProductsCompareView.Instance);
			_mainScreens.Add (new Screens.StoreListAndMapView ());

			_sidebarContainerView.UpdateMenu ();
			// The stack holds one entry here, so this only selects the screen inside the container
			// and starts no view transition.
			SwitchToScreen<ActionsView> (false);

			if (VeltenexApplication.Logic.UserRegionId == null) 
			{
				// Without a region, a settings view is pushed at once, with no animation, on top
				// of the first screen.
				this.PushView (new Screens.SettingsView (false), false);
			}
		}
		/// <summary>
		/// At the root, a tap toggles the sidebar and then also runs the screen's own handler;
		/// nested, it runs only the top screen's handler. Nothing happens while the top screen has
		/// interaction turned off, for example during a transition.
		/// </summary>
		void HandleLeftButtonClick (object sender, EventArgs e)
		{
			if(TopScreen.UserInteractionEnabled)
			{
				if (_navigationStack.Count == 1)
					SidebarToggle ();
				
				TopScreen.DoLeftButtonClick ();
			}
		}
		protected void UpdateLeftButtonImage()
		{
			if (_navigationStack.Count > 1)
				_leftButton.SetImageResource (Resource.Drawable.arrow_left);
			else
				_leftButton.SetImageResource (Resource.Drawable.action_bar_home);
		}

		#endregion
		#region Navigation

		public void UpdateActionBar ()
		{
			var current = TopScreen;

			_titleLabel.Text = current.Title;
			LeftButtonVisible = current.LeftButtonVisible;
			_header.Visibility = current.ActionBarVisible ? ViewStates.Visible : ViewStates.Gone;
			UpdateLeftButtonImage ();

			// Buttons of the previous screen are taken out first; otherwise each update would add
			// another set to the header.
			if (_actionButtons != null)
			{
				foreach (var button in _actionButtons)
				{
					_header.RemoveView (button);
				}
			}

			_actionButtons = current.ActionButtons;
			foreach (var button in _actionButtons)
			{
				// Added after the title, whose weight of 1 takes the space left over, so the
				// buttons sit at the right edge.
				_header.AddView (button, LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.MatchParent);
			}
		}

		public void UpdateSidebar()
		{
			_sidebarContainerView.UpdateMenu ();
		}

		void HandleUserRegionChanged (int? regionId)
		{
		}

		public void UpdateActivity(Activity activity)
		{
			activity.SetContentView (_screenView);
		}

		/// <summary>
		/// Both views are blocked from input until the end handler runs. That handler re-enables
		/// them, removes the old view from the frame on the UI thread and clears _inAnimation. It
		/// is hooked to the old view's animation if there is one, else to the new view's; with
		/// neither, or when the root activity is not running, it runs at once.
		/// </summary>
		void AnimateTransition(CustomView oldView, Animation oldViewAnimation, CustomView newView, Animation newViewAnimation)
		{
			_inAnimation = true;

			UiHelper.HideKeyboard ();
			oldView.UserInteractionEnabled = false;
			newView.UserInteractionEnabled = false;
			UpdateActionBar ();

			EventHandler<Animation.AnimationEndEventArgs> actionWrapper = (s, e) =>
			{
				oldView.UserInteractionEnabled = true;
				newView.UserInteractionEnabled = true;

				newView.ClearFocus();

				UiHelper.RunOnUiThread(() =>
				{
					_contentView.RemoveView(oldView);
					_inAnimation = false;
					GC.Collect();
				});
			};

			if (!RootActivity.IsRunning)
			{
				actionWrapper (null, null);
				return;
			}

			if (oldViewAnimation != null)
			{
				oldViewAnimation.AnimationEnd += actionWrapper;
				oldView.StartAnimation (oldViewAnimation);
			}
			else if (newViewAnimation != null)
			{
				newViewAnimation.AnimationEnd += actionWrapper;
			}
			else
			{
				actionWrapper (null, null);
			}

			if (newViewAnimation != null)
			{
				newView.StartAnimation (newViewAnimation);
			}
		}

		public void PushView(CustomView newView, bool animated = true)
		{
			if (_inAnimation)
				return;

			var oldView = _navigationStack.Peek ();
			_navigationStack.Push (newView);

			if (_restoring)
				return;
			
			// The new view is added on top of the old one, and only the new view is animated in.
			_contentView.AddView (newView);
			var animation = animated ? newView.GetAnimationForShow () : null;
			AnimateTransition (oldView, null, newView, animation);
		}

		public void PopAndPushView(CustomView newView, bool animated = true)
		{
			// The root cannot be replaced, so this does nothing when only the sidebar container is
			// on the stack.
			if (_navigationStack.Count == 1 || _inAnimation)
				return;
			
			var oldView = _navigationStack.Pop();
			_navigationStack.Push (newView);

			if (_restoring)
				return;

			_contentView.AddView (newView);
			var animation = animated ? newView.GetAnimationForShow () : null;
			AnimateTransition (oldView, null, newView, animation);
		}

		public bool PopView(bool animated = true)
		{
			if (_navigationStack.Count == 1  || _inAnimation)
				return false;
			
			var oldView = _navigationStack.Pop();

			if (_restoring)
				return true;

			// The view being revealed should already have been taken out of the frame when it was
			// covered; a parent here is logged as fatal, and AddView is still attempted.
			var newView = _navigationStack.Peek();
			var newViewParent = newView.Parent;

			if (newViewParent != null)
			{
				VeltenexApplication.Logic.LoggingController.Log.Fatal (new Exception (string.Format ("PopView error, oldView = {0}, newView = {1}, ", oldView, newView)));
			}

			// Index 0 places the revealed view beneath the outgoing one so the hide animation
			// plays over it.
			_contentView.AddView (newView, 0);
			var animation = animated ? oldView.GetAnimationForHide () : null;
			AnimateTransition(oldView, animation, newView, null);
			return true;
		}

		public void PopViews(int count, bool animated = true)
		{
			if (_navigationStack.Count == 1 || _inAnimation)
				return;
			
			// The first pop counts toward count and is the view that animates out. For example,
			// with 5 entries and count 3, the loop pops 2 more and leaves 2; it never pops the
			// root, whatever count is.
			var oldView = _navigationStack.Pop();
			count--;
			for (; count > 0 && _navigationStack.Count > 1; count--) 
			{
				_navigationStack.Pop();
			}

			if (_restoring)
				return;

			var newView = _navigationStack.Peek();

			_contentView.AddView (newView, 0);
			var animation = animated ? oldView.GetAnimationForHide () : null;
			AnimateTransition(oldView, animation, newView, null);
		}

		public void PopToRoot(bool animated = true)
		{
			if (_navigationStack.Count == 1 || _inAnimation)
				return;

			// The container is put back in the frame before the restoring check, so SetState
			// relies on it being present after this call.
			_contentView.AddView (_sidebarContainerView, 0);
			var oldView = _navigationStack.Pop();
			while (_navigationStack.Count > 1) 
			{
				_navigationStack.Pop();
			}

			if (_restoring)
				return;

			var animation = animated ? oldView.GetAnimationForHide () : null;
			AnimateTransition(oldView, animation, _sidebarContainerView, null);
		}

		public void SwitchToScreen<T>(bool animated = true) where T: CustomScreenView
		{
			var wasInNested = _navigationStack.Count > 1;
			// A slide animation in the sidebar container only plays when nothing covers it; when
			// nested, the outgoing top view animates instead.
			var animateNested = animated && !wasInNested;

			// Screens are matched by type; the first main screen assignable to T gives the index
			// passed to the container.
			var screenIndex = _mainScreens.FindIndex(cc => cc is T);

			_sidebarContainerView.OnSideMenuClick (screenIndex, animateNested);

			if (wasInNested) 
			{
				_contentView.AddView (_sidebarContainerView, 0);
				var oldView = _navigationStack.Pop();
				// Views between the top and the root are dropped from the stack without animation;
				// only the top view animates away.
				_navigationStack.Clear ();
				_navigationStack.Push (_sidebarContainerView);

				var animation = animated ? oldView.GetAnimationForHide () : null;
				AnimateTransition (oldView, animation, _sidebarContainerView, null);
			}
		}

		public T PushScreen<T>(bool animated = true) where T: CustomScreenView
		{
			// Pushes the shared main screen instance of type T; if none matches, null is pushed
			// and returned.
			var result = _mainScreens.Find (screen => screen is T);
			PushView (result, animated);
			return (T)result;
		}
		#endregion

		#region Sidebar
		public void SidebarShow()
		{
			_sidebarContainerView.SidebarShow ();
		}
		public void SidebarHide()
		{
			_sidebarContainerView.SidebarHide ();
		}
		public void SidebarToggle()
		{
			_sidebarContainerView.SidebarToggle ();
		}

		public void PopViewOrSidebarShow(bool animated = true)
		{
			if (_navigationStack.Count == 1)
				SidebarShow ();
			else 
				PopView (animated);
		}
		#endregion

		#region Lifecycle
		public bool OnBackPressed()
		{
			CancelAnimations ();
			// True means the back press is consumed because a nested view can be popped; false at
			// the root lets the activity handle it.
			CancelBackAction = _navigationStack.Count > 1;
			_navigationStack.Peek ().OnBackPressed ();
			return CancelBackAction;
		}

		public void OnResume()
		{
			// Stack enumeration runs from top to bottom, so the top view is notified first; the
			// same order holds for the other lifecycle calls.
			foreach (var screen in _navigationStack) 
			{
				screen.OnResume ();
			}
		}

		public void OnPause()
		{
			CancelAnimations();
			// Detaching the root view lets a later UpdateActivity set it as content again, because
			// a view cannot be added while it still has a parent.
			if (_screenView.Parent != null)
				((ViewGroup)_screenView.Parent).RemoveView (_screenView);
			
			foreach (var screen in _navigationStack) 
			{
				screen.OnPause ();
			}
		}

		public void OnDestroy()
		{
			foreach (var screen in _navigationStack) 
			{
				screen.OnDestroy();
			}
		}

		public void OnLowMemory()
		{
			foreach (var screen in _navigationStack) 
			{
				screen.OnLowMemory();
			}
		}

		#endregion

		#region Persistense

		public string GetState()
		{
			// Only the sidebar container's state is saved; SetState rebuilds any nested views
			// through the container.
			return _sidebarContainerView.GetState().SerializeToBase64();
		}

		public void SetState(string state)
		{
			_restoring = true;
			if (_navigationStack.Count > 1)
			{
				// The top view is removed by hand because the pop below only changes the stack
				// while _restoring is set.
				_contentView.RemoveView (_navigationStack.Peek());
				PopToRoot (false);
			}
			var stateObj = CustomView.ViewState.DeserializeFromBase64 (state);
			// Restoring the container may push views; with _restoring set they go onto the stack
			// only, and the top one is shown after the flag is cleared.
			_sidebarContainerView.SetState (stateObj);
			_restoring = false;
			if (_navigationStack.Count > 1)
			{
				_contentView.AddView(_navigationStack.Peek());
				// When nested views were restored, only the top view is shown, directly and
				// without animation, in place of the container.
				_contentView.RemoveView (_sidebarContainerView);
				UpdateActionBar ();
			}
		}

		#endregion

		public void CancelAnimations()
		{
			for (int i = 0; i < _contentView.ChildCount; i++) 
			{
				_contentView.GetChildAt (i).ClearAnimation ();
			}
			_sidebarContainerView.CancelAnimations ();
		}

		private void SetHomeButtonOffset(int offset)
		{
			var p = _leftButton.LayoutParameters as ViewGroup.MarginLayoutParams;
			// A negative left margin matched by an equal right margin moves the icon left without
			// changing the space it takes in the header.
			p.RightMargin = offset;
			p.LeftMargin = -offset;
			_leftButton.LayoutParameters = p;
		}

		#region IDrawerListener implementation
		public void OnDrawerClosed(View drawerView)
		{
			SetHomeButtonOffset (0);
		}
		public void OnDrawerOpened(View drawerView)
		{
			// When the left button is hidden, the drawer is closed again at once and the button
			// offset is reset.
			if (!LeftButtonVisible) 
			{
				SidebarHide();
				SetHomeButtonOffset (0);
				return;
			}

			SetHomeButtonOffset (_homeButtonOffsetOnSidebarOpen);
		}
		public void OnDrawerSlide(View drawerView, float slideOffset)
		{
			if (!LeftButtonVisible) 
			{
				SidebarHide ();
				SetHomeButtonOffset (0);
				return;
			}

			// The shift starts only past the halfway point of the slide and reaches its full value
			// when the drawer is fully open; for example, with a full offset of 8 px, a slide of
			// 0.75 gives 8 × 0.25 × 2 = 4 px, and any slide of 0.5 or less gives 0.
			SetHomeButtonOffset ((int)(_homeButtonOffsetOnSidebarOpen * System.Math.Max(slideOffset - 0.5f, 0) * 2));
		}
		public void OnDrawerStateChanged(int newState)
		{
			
		}
		#endregion
	}
}
