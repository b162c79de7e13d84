/*
 * Builds a full-screen page for the navigation controller: a content column, optionally inside a
 * ScrollView, with a dimmed, touch-blocking wait overlay stacked above it. Subclasses put their
 * views into ContentView and create header buttons through AddActionButton or AddMenuButton; those
 * buttons are only collected in ActionButtons, not placed in this layout. StartWait and StopWait
 * fade the overlay in and out, picking up from any fade still running. The left header button is
 * routed through the virtual OnLeftButtonClick. OnFirstLoad runs once, on the first attach to a
 * window.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Client.Common.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Calvalin.Logging;

namespace Veltenex.Client.Android.Phone
{
    public class CustomScreenView : CustomView
    {
        public enum LeftButtonTypes
        {
            Menu,
            Cancel,
            Back
        }

        event Action _leftButtonClick;
        public event Action LeftButtonClick
        {
            add { _leftButtonClick += value; }
            remove { _leftButtonClick -= value; }
        }

        /// <summary>
        /// Length in milliseconds of a full fade of the wait overlay; a reversed fade gets a
        /// shorter time in AnimateWaitIndicator.
        /// </summary>
        const long WaitIndicatorAnimationDuration = 500L;

        FrameLayout _waitIndicator;
        /// <summary>
        /// Set after the first OnAttachedToWindow so that OnFirstLoad does not run again when the
        /// screen is reattached.
        /// </summary>
        bool _loaded;

        private bool _leftButtonVisible = true;

        public List<View> ActionButtons { get; protected set; }
        protected LinearLayout ContentView { get; private set; }
        public LeftButtonTypes LeftButtonType { get; protected set; }
        public bool ActionBarVisible { get; protected set; }
        public string Title { get; set; }

        public CustomScreenView(bool scrollable = false) : this(LeftButtonTypes.Menu, scrollable)
        {
        }

        public CustomScreenView(LeftButtonTypes leftButtonType, bool scrollable = false) : base(global::Android.App.Application.Context)
        {
            ActionButtons = new List<View>();
            LeftButtonType = leftButtonType;
            ActionBarVisible = true;


            // Children of this FrameLayout are drawn in the order they are added, so the wait
            // overlay, added last, sits above the content.
            var rootLayout = new FrameLayout(Context);
            rootLayout.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            AddView(rootLayout);

            ContentView = new LinearLayout(Context);
            ContentView.Orientation = Orientation.Vertical;

            if (scrollable)
            {
                var scrollView = new ScrollView(Context);
                scrollView.AddView(ContentView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // FillViewport stretches ContentView to the full viewport height when its content
                // is shorter than the screen.
                scrollView.FillViewport = true;
                scrollView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Fill);
                rootLayout.AddView(scrollView);
            }
            else
            {
                ContentView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Fill);
                rootLayout.AddView(ContentView);
            }
            _waitIndicator = new FrameLayout(Context);
            _waitIndicator.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent, GravityFlags.Fill);
            _waitIndicator.Visibility = ViewStates.Gone;
            _waitIndicator.SetBackgroundColor(Color.Argb(128, 0, 0, 0));
            // Consumes every touch while the overlay is visible, so the content underneath cannot
            // be used during a wait.
            _waitIndicator.Touch += (sender, e) => e.Handled = true;
            rootLayout.AddView(_waitIndicator);

            var progressBar = new ProgressBar(Context);
            progressBar.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent, GravityFlags.Center);
            progressBar.Indeterminate = true;
            _waitIndicator.AddView(progressBar);
        }

        public bool LeftButtonVisible
        {
            get { return _leftButtonVisible; }
            // The value is always stored, but it is only pushed to the navigation controller when
            // this screen is on top.
            set
            {
                _leftButtonVisible = value;

                if (VeltenexApplication.NavigationController.TopScreen == this)
                    VeltenexApplication.NavigationController.LeftButtonVisible = value;
            }
        }

        /// <summary>
        /// The returned button is not yet in any layout; it is only added to ActionButtons.
        /// </summary>
        protected ImageButton AddActionButton(int iconResId, Action action)
        {
            var button = new ImageButton(Context);
            button.SetBackgroundResource(Resource.Drawable.action_button_background);
            button.SetImageResource(iconResId);
            button.SetPaddingInDp(0);
            button.Click += (sender, e) => {
                if (!UserInteractionEnabled)  // защита от двойного нажатия 
                    return;
                // Closes the sidebar before running the action, so the action runs with the
                // sidebar hidden.
                VeltenexApplication.NavigationController.SidebarHide();
                action();
            };
            ActionButtons.Add(button);
            return button;
        }

        protected void AddMainMenuButton()
        {
            var sidebar = VeltenexApplication.NavigationController.Sidebar;
            AddMenuButton(sidebar.MainMenu, sidebar.HandleMainMenuItemClick);
        }

        protected View AddMenuButton(IList<string> items, Action<int> onItemSelected)
        {
            var button = new ImageButton(Context);
            button.SetBackgroundResource(Resource.Drawable.action_button_background);
            button.SetImageResource(Resource.Drawable.Sandwich);
            button.SetPaddingInDp(0);
            button.Click += (sender, e) => {
                if (!UserInteractionEnabled)  // защита от двойного нажатия 
                    return;
                VeltenexApplication.NavigationController.SidebarHide();
                // Popup width in dp, converted to pixels with DpToPixels before it is assigned.
                const int width = 150;
                var popup = new Veltenex.Client.Android.Phone.Controls.DropDownList(Context, items, onItemSelected);
                popup.Anchor = button;
                popup.Width = width.DpToPixels();
                popup.Show();
            };
            ActionButtons.Add(button);
            return button;
        }

        /// <summary>
        /// Returns a wrapper with the same signature as callback, so it can be passed to a request
        /// in place of callback.
        /// </summary>
        public RequestCallback<T> UiResponseHandler<T>(RequestCallback<T> callback)
        {
            return (response, state) =>
            {
                // не всегда коллбэк вызывается в UI-потоке
                UiHelper.RunOnUiThread(() =>
                {
                    callback(response, state);
                });
            };
        }

        public override Animation GetAnimationForShow()
        {
            return AnimationUtils.MakeInAnimation(Context, false);
        }

        public override Animation GetAnimationForHide()
        {
            return AnimationUtils.MakeOutAnimation(Context, true);
        }

        /// <summary>
        /// Public entry for the header's left button; it calls the virtual method so subclasses can
        /// add behaviour.
        /// </summary>
        public void DoLeftButtonClick()
        {
            OnLeftButtonClick();
        }

        protected virtual void OnLeftButtonClick()
        {
            if (_leftButtonClick != null)
                _leftButtonClick();
        }

        public virtual void Navigate()
        {
            VeltenexApplication.NavigationController.PushView(this, true);
        }

        public virtual void NavigateBack()
        {
            VeltenexApplication.NavigationController.PopView(true);
        }

        /// <summary>
        /// Fades the overlay to full opacity and makes it visible.
        /// </summary>
        public void StartWait(bool fullScreen = false)
        {
            AnimateWaitIndicator(1f);
        }

        public void StopWait()
        {
            // If the overlay is already Gone, no fade-out is started.
            if (_waitIndicator.Visibility != ViewStates.Gone)
            {
                AnimateWaitIndicator(0f);
            }
        }

        /// <summary>
        /// Fades the overlay from its current alpha to endAlpha. If an earlier fade was already
        /// heading to the same target, it is left running. If the earlier fade was still running,
        /// the new one lasts only as long as the old one had run. For example, reversing a 500 ms
        /// fade that started 200 ms ago leaves 300 ms remaining, so the new fade lasts 500 - 300 =
        /// 200 ms.
        /// </summary>
        private void AnimateWaitIndicator(float endAlpha)
        {
            // With no earlier animation, the overlay is taken to be at the opposite end: 0 when
            // fading in, 1 when fading out.
            float currentAlpha = 1f - endAlpha;
            long duration = WaitIndicatorAnimationDuration;

            var oldAnimation = _waitIndicator.Animation;

            if (oldAnimation != null)
            {
                var oldTr = new Transformation();

                // Samples the old animation at the current time to get the alpha it has reached.
                oldAnimation.GetTransformation(AnimationUtils.CurrentAnimationTimeMillis(), oldTr);
                currentAlpha = oldTr.Alpha;

                // Samples the old animation at its end time to learn which alpha it was heading
                // to.
                oldAnimation.GetTransformation(oldAnimation.StartTime + oldAnimation.Duration, oldTr);
                float oldEndAlpha = oldTr.Alpha;

                if (Math.Abs(oldEndAlpha - endAlpha) < 0.01f)
                    return;
                
                if (!oldAnimation.HasEnded)
                {
                    long timeRemaining = oldAnimation.Duration + oldAnimation.StartTime + oldAnimation.StartOffset - AnimationUtils.CurrentAnimationTimeMillis();
                    duration -= timeRemaining;
                }

                _waitIndicator.ClearAnimation();
            }

            var animation = new AlphaAnimation(currentAlpha, endAlpha);
            animation.Duration = duration;

            // A fade-out sets the overlay to Gone when it finishes, so it stops blocking touches.
            if (endAlpha < 0.5f)
            {
                animation.AnimationEnd += (sender, e) => _waitIndicator.Visibility = ViewStates.Gone;
            }

            // The overlay must be Visible for either fade to show, including a fade-out.
            _waitIndicator.Visibility = ViewStates.Visible;
            _waitIndicator.StartAnimation(animation);
        }

        public override string ToString()
        {
            // Returns null when Title has not been set.
            return Title;
        }

        protected virtual void OnFirstLoad()
        {
        }

        protected override void OnAttachedToWindow()
        {
            // OnFirstLoad runs before base.OnAttachedToWindow.
            if (!_loaded)
            {
                OnFirstLoad();
                _loaded = true;
            }

            base.OnAttachedToWindow();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Hides the overlay at once, with no fade, so it is not still showing if the screen is
            // attached again.
            _waitIndicator.Visibility = ViewStates.Gone;
        }
    }
}
