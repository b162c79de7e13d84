/*
 * Hosts the app's main screens inside a navigation drawer, and serves as the adapter for the
 * drawer's menu list, which shows one row per main screen below two fixed header rows: the user
 * name and a support phone button. A row click runs OnSideMenuClick, which may ask the screen to
 * confirm opening, marks the row as checked, closes the drawer and fades the chosen screen in over
 * the old one, which is then removed. App logic events for city, user info and auth status are
 * marshalled to the UI thread and refresh the header texts and the login/logout title. GetState
 * and SetState save and restore the selected screen, its state, whether the drawer is open, and
 * any pending login or settings view.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Android.Phone.Screens.Auth;
using Veltenex.Client.Android.Phone.Screens;
using Veltenex.Client.Android.Phone.Screens.DebugScreens;
using Veltenex.Client.Common.Logic;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone
{
    public class SidebarContainerView : CustomView, IListAdapter
    {
        /// <summary>
        /// One menu row bound to a screen: a title that takes the remaining width and a count
        /// bubble on the right.
        /// </summary>
        class RowView : LinearLayout, ICheckable
        {
            TextView _title;
            TextView _count;

            CustomScreenView _screen;
            bool _checked;

            public RowView(Context context)
                : base(context)
            {
                Orientation = Orientation.Horizontal;
                SetMinimumHeight(UiHelper.DpToPixels(47));
                SetGravity(GravityFlags.CenterVertical);

                SetBackgroundResource(Resource.Drawable.menu_clicked2);

                UiHelper.SetPaddingInDp(this, 8, 0); // no padding should be between divider and clicked effect

                _title = new TextView(Context);
                UiHelper.SetPaddingInDp(_title, 7, 0);

                _title.Typeface = FontsHelper.RobotoRegular;
                _title.SetSingleLine(true);

                _title.SetTextColor(Color.White);


                UiHelper.AddViewInDpWithWeight(this, _title, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1);

                _count = new TextView(Context);
                _count.SetBackgroundResource(Resource.Drawable.gray_bubble);
                _count.Typeface = FontsHelper.RobotoMedium;
                _count.SetTextColor(new Color(50, 50, 53));
                _count.SetTextSize(ComplexUnitType.Sp, 16);
                _count.Gravity = GravityFlags.Center;
                       
                AddView(_count, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }

            #region ICheckable

            /// <summary>
            /// The ListView sets this on ICheckable rows in single choice mode; mirroring it into
            /// Selected lets the row's background follow the checked state.
            /// </summary>
            public bool Checked
            {
                get { return _checked; }
                set
                {
                    _checked = value;
                    Selected = _checked;
                }
            }

            #endregion
            
            #region custom binding

            public CustomScreenView Screen
            {
                get { return _screen; }
                set
                {
                    _screen = value;
                    Update();
                }
            }

            /// <summary>
            /// The title comes from ITitleInMenu when the screen implements it, otherwise from
            /// Title. The bubble shows only for an ICountable screen with a count above zero, so a
            /// count of 0 hides it with Gone and it takes no space.
            /// </summary>
            void Update()
            {
                var titleInMenu = _screen as ITitleInMenu;
                _title.Text = titleInMenu != null ? titleInMenu.TitleInMenu : _screen.Title;

                if (_screen is ICountable && (_screen as ICountable).NotifyCount > 0)
                {
                    _count.Text = (_screen as ICountable).NotifyCount.ToString();
                    _count.Visibility = ViewStates.Visible;
                }
                else
                {
                    _count.Visibility = ViewStates.Gone;
                }
            }
            #endregion

            public void Toggle()
            {
                Checked = !Checked;
            }
        }

        const string SettingsTitle = "Настройки";
        const string LoginTitle = "Вход";
        const string LogoutTitle = "Выход";

        const string MoscowPhone = "+74950000000";
        const string FederalPhone = "+78000000000";
        const string PhoneUrlFormat = "tel:{0}";

        const string MoscowFormattedPhone = "+7 (495) 000-0-000";
        const string FederalFormattedPhone = "+7 (800) 000-0-000";

        const int MoscowRegionId = 1;

        /// <summary>
        /// DrawerLayout picks the edge from the horizontal part of the gravity, so the drawer
        /// slides in from the start edge.
        /// </summary>
        const int DrawerStartGravity = (int)(GravityFlags.Start | GravityFlags.Bottom);

        CustomScreenView _screen;
        public CustomScreenView CurrentScreen
        {
            get { return _screen; }
            private set { _screen = value; }
        }

        List<CustomScreenView> _mainScreens;

        public List<string> MainMenu { get; private set; }

        TextView _userInfo;
        View _userInfoRowDivider;
        TextView _phoneButton;

        /// <summary>
        /// The login or settings view opened from the menu. It is kept so GetState can record it,
        /// and cleared in OnAttachedToWindow.
        /// </summary>
        CustomScreenView _nextView;

        ListView _menuList;
        DrawerLayout _drawerLayout;
        LinearLayout _sidebarView;

        /// <summary>
        /// Holds the list's observers; UpdateMenu notifies them so the list asks GetView for fresh
        /// rows.
        /// </summary>
        DataSetObservable _dataSetObservable;

        public SidebarContainerView(Context context, List<CustomScreenView> mainScreens)
            : base(context)
        {
            _mainScreens = mainScreens;

            _dataSetObservable = new DataSetObservable();

            // The order of these titles is the order of the index cases in
            // HandleMainMenuItemClick; entry 0 is rewritten by UpdateUserInfo.
            MainMenu = MainMenu ?? new List<string> { LoginTitle, SettingsTitle, "AnalyticsDebug", "CommunicationDebug", "LoggingDebug", "ProtocolDebug" };

            _drawerLayout = new DrawerLayout(context);
            // Scrim alpha 0x7F dims the content to about half under the open drawer.
            _drawerLayout.SetScrimColor(0x7F000000);
            _drawerLayout.SetDrawerListener(VeltenexApplication.NavigationController);
            AddView(_drawerLayout, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            _sidebarView = new LinearLayout(Context);
            _sidebarView.SetBackgroundColor(new Color(58, 59, 63));
            _sidebarView.Orientation = Orientation.Vertical;
            // The drawer is 83% of the app width in whole pixels, e.g. 1080 * 83 / 100 = 896 px.
            _sidebarView.LayoutParameters = new DrawerLayout.LayoutParams(
                                                                     UiHelper.AppScreenSize.X * 83 / 100,
                                                                     ViewGroup.LayoutParams.MatchParent, DrawerStartGravity);

            _drawerLayout.AddView(_sidebarView);


            var menuRowDividerColor = new Color(77, 78, 82);


            //// menu
            _menuList = new ListView(Context);
            _menuList.ChoiceMode = ChoiceMode.Single;
            _menuList.ItemClick += HandleItemClick;
            _menuList.VerticalFadingEdgeEnabled = false;
            _menuList.CacheColorHint = Color.Transparent;

            _menuList.Divider = new ColorDrawable(menuRowDividerColor);
            _menuList.DividerHeight = UiHelper.DpToPixels(1);
            _menuList.SetHeaderDividersEnabled(true);

            // Weight 1 lets the list fill the sidebar's height.
            UiHelper.AddViewInDpWithWeight(_sidebarView, _menuList, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);

            //// user info
            var userInfoContainer = new LinearLayout(Context);
            userInfoContainer.Orientation = Orientation.Vertical;

            // The header is added as not selectable, so taps on it give no menu selection. The
            // user info header must come first and the phone header second, which is why list
            // positions are shifted by 2 elsewhere.
            _menuList.AddHeaderView(userInfoContainer, null, false);

            _userInfo = new TextView(Context);
            UiHelper.SetPaddingInDp(_userInfo, 15, 0);
            _userInfo.SetMinHeight(UiHelper.DpToPixels(47));
            _userInfo.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.icon_account_1), null, null, null);
            _userInfo.CompoundDrawablePadding = UiHelper.DpToPixels(11);
            _userInfo.SetTextSize(ComplexUnitType.Sp, 16);
            _userInfo.SetTextColor(new Color(160, 160, 160));
            _userInfo.Typeface = FontsHelper.RobotoLight;
            _userInfo.Gravity = GravityFlags.CenterVertical;
            userInfoContainer.AddView(_userInfo, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);


            _userInfoRowDivider = new View(Context);
            _userInfoRowDivider.SetBackgroundColor(menuRowDividerColor);
            UiHelper.AddViewInDp(userInfoContainer, _userInfoRowDivider, ViewGroup.LayoutParams.MatchParent, 2);


            //// phone
            var phoneContainer = new LinearLayout(Context);
            phoneContainer.Orientation = Orientation.Vertical;

            // Headers are added before the adapter is assigned below, which older Android versions
            // require.
            _menuList.AddHeaderView(phoneContainer, null, false);

            _phoneButton = new TextView(Context);
            UiHelper.SetPaddingInDp(_phoneButton, 15, 0);
            _phoneButton.SetMinHeight(UiHelper.DpToPixels(47));
            _phoneButton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.icon_phone), null, null, null);
            _phoneButton.CompoundDrawablePadding = UiHelper.DpToPixels(11);
            _phoneButton.SetTextColor(Color.White);
            _phoneButton.Gravity = GravityFlags.CenterVertical;
            _phoneButton.SetBackgroundResource(Resource.Drawable.menu_clicked2);
            _phoneButton.Click += HandlePhoneClick;
            phoneContainer.AddView(_phoneButton, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var phoneButtonDivider = new View(Context);
            phoneButtonDivider.SetBackgroundColor(menuRowDividerColor);
            UiHelper.AddViewInDp(phoneContainer, phoneButtonDivider, ViewGroup.LayoutParams.MatchParent, 1);


            var telephonyManager = (TelephonyManager)Context.GetSystemService(Context.TelephonyService);
            _phoneButton.Enabled = telephonyManager.PhoneType != PhoneType.None;  // HTC Wildfire has action to phone, but no phone itself

            // The sidebar acts as its own adapter; the ListView wraps it with the two headers, so
            // GetView receives positions counted without them.
            _menuList.Adapter = this;
            

            // App logic may raise these events off the UI thread, so each update is routed through
            // UiHelper.RunOnUiThread before touching views.
            VeltenexApplication.Logic.UserCitySetted += delegate
                {
                    UiHelper.RunOnUiThread(UpdateUserCity);
                };

            VeltenexApplication.Logic.UserInfoUdated += delegate
            {
                UiHelper.RunOnUiThread(UpdateUserInfo);
            };

            VeltenexApplication.Logic.AuthStatusUdated += delegate
            {
                UiHelper.RunOnUiThread(UpdateUserInfo);
            };

            // Both headers are filled once here, because the events only fire on later changes.
            UpdateUserCity();

            UpdateUserInfo();
        }

        public int Count { get { return _mainScreens.Count; } }
        public bool HasStableIds { get { return false; } }
        public bool IsEmpty { get { return _mainScreens.Count == 0; } }
        public int ViewTypeCount { get { return 1; } }

        /// <summary>
        /// Index 0 toggles by auth status: an authorized user gets logout, anyone else the login
        /// view. Indexes 2 to 5 open debug screens. Any other index does nothing.
        /// </summary>
        public void HandleMainMenuItemClick(int itemIndex)
        {
            switch (itemIndex)
            {
                case 0:
                    if (VeltenexApplication.Logic.AuthStatus == Common.Logic.Repositories.Settings.Types.AuthorizationType.User)
                    {
                        HandleLogoutClick();
                    }
                    else
                    {
                        HandleLoginClick();
                    }
                    break;
                case 1:
                    HandleSettingsClick();
                    break;
                case 2:
                    AnalyticsDebugView.Instance.Navigate();
                    break;
                case 3:
                    CommunicationDebugView.Instance.Navigate();
                    break;
                case 4:
                    LoggingDebugView.Instance.Navigate();
                    break;
                case 5:
                    ProtocolDebugView.Instance.Navigate();
                    break;
            }
        }

        /// <summary>
        /// The phone type is checked again at click time. ActionDial only opens the dialer with the
        /// number filled in and places no call. A region id of 1 picks the Moscow number, any other
        /// id the federal one.
        /// </summary>
        void HandlePhoneClick(object sender, EventArgs e)
        {
            var telephonyManager = (TelephonyManager)Context.GetSystemService(Context.TelephonyService);

            if (telephonyManager.PhoneType != PhoneType.None)
            {
                var phone = VeltenexApplication.Logic.UserRegionId == MoscowRegionId ? MoscowPhone : FederalPhone;

                var callIntent = new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse(String.Format(PhoneUrlFormat, phone)));
                UiHelper.CurrentActivity.StartActivity(callIntent);
            }
        }

        /// <summary>
        /// Observers re-query the rows, and each RowView rebinds and re-reads its title and count.
        /// </summary>
        public void UpdateMenu()
        {
            _dataSetObservable.NotifyChanged();
        }

        void HandleLoginClick()
        {
            _nextView = new LoginView();
            _nextView.Navigate();
        }

        void HandleLogoutClick()
        {
            // The session drop result is ignored, and local logout runs at once without waiting
            // for it.
            VeltenexApplication.Logic.CommunicationController.DropSession((r, s) => { }, null);
            VeltenexApplication.Logic.Logout();
        }

        void HandleSettingsClick()
        {
            _nextView = new SettingsView(settingsMode: true);
            _nextView.Navigate();
        }

        /// <summary>
        /// Does nothing when the screen is already current. Otherwise the new screen is added to
        /// the drawer layout, and the sidebar is brought to the front so the drawer stays above the
        /// content.
        /// </summary>
        void SetCurrentScreen(CustomScreenView screen, bool animated = true)
        {
            if (CurrentScreen != screen)
            {
                _drawerLayout.AddView(screen);
                _sidebarView.BringToFront();

                var oldView = CurrentScreen;

                Animation animation = animated ? AnimationHelper.CreateFadeInAnimation() : null;

                if (oldView != null)
                {
                    oldView.UserInteractionEnabled = false;
                }

                // Both screens ignore input until the transition ends, so taps cannot reach either
                // one mid-fade.
                screen.UserInteractionEnabled = false;

                // At the end of the transition both screens take input again, and the old screen
                // is detached from the drawer layout through UiHelper.RunOnUiThread.
                EventHandler<Animation.AnimationEndEventArgs> animCallback = delegate
                {
                    screen.UserInteractionEnabled = true;

                    if (oldView != null)
                    {
                        oldView.UserInteractionEnabled = true;
                        UiHelper.RunOnUiThread(() => _drawerLayout.RemoveView(oldView));
                    }
                };

                // With no animation, or when RootActivity is not running, the callback runs at
                // once, so the old screen is removed immediately. The animation is only used when
                // it was created.
                if (animated && RootActivity.IsRunning)
                {
                    animation.AnimationEnd += animCallback;
                    screen.StartAnimation(animation);
                }
                else
                {
                    animCallback(null, null);
                }

                // CurrentScreen is set before the fade ends, so the action bar update and GetState
                // already see the new screen.
                CurrentScreen = screen;

                VeltenexApplication.NavigationController.UpdateActionBar();
            }
        }

        #region event handlers

        /// <summary>
        /// Position counts the two header rows, so subtracting 2 gives the index into _mainScreens.
        /// Header taps give no click because the headers are not selectable.
        /// </summary>
        void HandleItemClick (object sender, AdapterView.ItemClickEventArgs e)
        {
            var headersCount = 2;
            OnSideMenuClick(e.Position - headersCount, true);
        }

        protected override void OnAttachedToWindow ()
        {
            base.OnAttachedToWindow ();
            
            // After reattaching, no pending login or settings view is recorded, so GetState saves
            // none.
            _nextView = null;
            
            FixNotClickableItemOn4_0_3();
        }
        
        /// <summary>
        /// Assigning the adapter again rebuilds the rows and resets the list's checked state. The
        /// checked position is read first and set again afterwards.
        /// </summary>
        void FixNotClickableItemOn4_0_3()
        {
            int currentPosition = _menuList.CheckedItemPosition;
            
            _menuList.Adapter = this;
            _menuList.SetItemChecked(currentPosition, true);
        }
        
        #endregion
        
        public override void OnBackPressed()
        {
            CurrentScreen.OnBackPressed();
        }
        
        [Serializable]
        new public class SidebarState : CustomView.ViewState
        {
            public bool? NextViewIsCitySelect { get; set; }
            public int SelectedScreenIndex { get; set; }
            public bool SidebarOpened { get; set; }
            public ViewState SelectedScreenState { get; set; }
        }
        
        /// <summary>
        /// NextViewIsCitySelect is true for a pending SettingsView, false for any other pending
        /// view, and null when none. SelectedScreenIndex is -1 if the current screen is not one of
        /// the main screens.
        /// </summary>
        public override ViewState GetState()
        {
            var state = new SidebarState
            {
                NextViewIsCitySelect = _nextView == null ? (bool?)null : _nextView is SettingsView,
                NextViewState = _nextView == null ? null : _nextView.GetState(),
                SelectedScreenIndex = _mainScreens.IndexOf(CurrentScreen),
                SelectedScreenState = CurrentScreen.GetState(),
                SidebarOpened = _drawerLayout.IsDrawerOpen(_sidebarView)
            };
            
            return state;
        }

        /// <summary>
        /// The order matters. The screen is selected without animation first, so CurrentScreen
        /// exists before its saved state is applied. Then the drawer is reopened. Finally the
        /// pending view is recreated through the same handlers the menu uses, so _nextView is set
        /// before its state is restored.
        /// </summary>
        public override void SetState(ViewState state)
        {
            var st = (SidebarState)state;

            OnSideMenuClick(st.SelectedScreenIndex, false);

            CurrentScreen.SetState(st.SelectedScreenState);

            if (st.SidebarOpened)
            {
                _drawerLayout.OpenDrawer(_sidebarView);
            }

            if (st.NextViewIsCitySelect != null)
            {
                if (st.NextViewIsCitySelect.Value)
                    HandleSettingsClick();
                else
                    HandleLoginClick();
                
                _nextView.SetState(st.NextViewState);
            }
        }

        /// <summary>
        /// Index is a screen index; adding 2 skips both header rows, user info and phone.
        /// </summary>
        void Select(int index)
        {
            _menuList.SetItemChecked(index + 2, true); // because of UserInfo row
            _drawerLayout.CloseDrawers();
        }

        public void SidebarShow()
        {
            _drawerLayout.OpenDrawer(_sidebarView);
        }

        public void SidebarHide()
        {
            _drawerLayout.CloseDrawers();
        }

        public void SidebarToggle()
        {
            if (_drawerLayout.IsDrawerOpen(_sidebarView)) SidebarHide();
            else SidebarShow();
        }

        /// <summary>
        /// Every drawer child's animation is cleared, including any screen still fading in or out,
        /// along with the current screen.
        /// </summary>
        public void CancelAnimations()
        {
            for(int i = 0; i < _drawerLayout.ChildCount; i++)
            {
                _drawerLayout.GetChildAt(i).ClearAnimation();
            }

            CurrentScreen.ClearAnimation();
        }

        /// <summary>
        /// An IOpenable screen can refuse to open. The list has already checked the tapped row, so
        /// the check is moved back to the current screen's row and the current screen stays.
        /// </summary>
        public void OnSideMenuClick(int index, bool animated = true)
        {
            var openable = _mainScreens[index] as IOpenable;
            if (openable != null)
            {
                var result = openable.TryOpen();
                if (!result)
                {
                    _menuList.SetItemChecked(_mainScreens.IndexOf(CurrentScreen) + 2/*userInfo row*/, true);
                    return;   
                }
            }

            Select(index);
            SetCurrentScreen(_mainScreens[index], animated);
        }

        /// <summary>
        /// Screens implementing this show NotifyCount in their row's bubble when it is above zero.
        /// </summary>
        public interface ICountable
        {
            int NotifyCount { get; }
        }

        /// <summary>
        /// Screens implementing this are asked to open first; returning false keeps the current
        /// screen.
        /// </summary>
        public interface IOpenable
        {
            bool TryOpen();
        }

        /// <summary>
        /// Screens implementing this show TitleInMenu in the menu instead of Title.
        /// </summary>
        public interface ITitleInMenu
        {
            string TitleInMenu { get; }
        }

        /// <summary>
        /// Shows the formatted number for the same region choice HandlePhoneClick uses for dialing.
        /// </summary>
        void UpdateUserCity()
        {
            var phone = VeltenexApplication.Logic.UserRegionId == MoscowRegionId ? MoscowFormattedPhone : FederalFormattedPhone;
            _phoneButton.Text = phone;
        }

        /// <summary>
        /// The user info header is hidden unless the user is authorized and UserInfo is not null.
        /// If UserInfo is set but the user is not authorized, the text is updated while the header
        /// stays hidden. The divider always matches the header's visibility.
        /// </summary>
        void UpdateUserInfo()
        {
            var isAuthorized = VeltenexApplication.Logic.AuthStatus == Common.Logic.Repositories.Settings.Types.AuthorizationType.User;
            MainMenu[0] = !isAuthorized ? LoginTitle : LogoutTitle;

            _userInfo.Visibility = !isAuthorized ? ViewStates.Gone : ViewStates.Visible;

            var userInfo = VeltenexApplication.Logic.UserInfo;

            if (userInfo != null)
            {
                _userInfo.Text = GetIdentString(userInfo);
            }
            else
            {
                _userInfo.Visibility = ViewStates.Gone;
            }

            _userInfoRowDivider.Visibility = _userInfo.Visibility;
        }

        /// <summary>
        /// The middle name is kept when a first name is present or the last name is blank; it is
        /// dropped only for a last name without a first name. For example, LastName "L", FirstName
        /// "", MiddleName "M" gives "L  ", trimmed to "L". LastName "", FirstName "F", MiddleName
        /// "M" gives " F M", trimmed to "F M". If nothing is left, Email is used.
        /// </summary>
        string GetIdentString(UserInfo userInfo)
        {
            var middleName = !String.IsNullOrWhiteSpace(userInfo.FirstName) ||
                             String.IsNullOrWhiteSpace(userInfo.LastName)
                                 ? userInfo.MiddleName
                                 : String.Empty;

            var ident = string.Format("{0} {1} {2}", userInfo.LastName, userInfo.FirstName, middleName);
            // Replace turns each pair of spaces into one, so runs left between empty parts shrink.
            ident = ident.Trim().Replace("  ", " ");

            if (String.IsNullOrEmpty(ident))
            {
                ident = userInfo.Email;
            }
            return ident;
        }

        #region IListAdapter implementation

        public bool AreAllItemsEnabled()
        {
            return true;
        }

        public bool IsEnabled(int position)
        {
            return true;
        }

        /// <summary>
        /// Rows are built straight from _mainScreens in GetView, so no item object is exposed.
        /// </summary>
        public Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Ids are just positions, which matches HasStableIds returning false.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }

        public int GetItemViewType(int position)
        {
            return 0;
        }

        /// <summary>
        /// There is one view type, so a recycled convertView is a RowView. Setting Screen rebinds
        /// the title and count for the new position.
        /// </summary>
        public View GetView(int position, View convertView, ViewGroup parent)
        {
            var screen = _mainScreens[position];

            var view = convertView as RowView ?? new RowView(Context);
            view.Screen = screen;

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
    }
}
