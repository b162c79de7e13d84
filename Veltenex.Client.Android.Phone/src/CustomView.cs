/*
 * Base screen view: a full-size vertical layout with the theme background, whose lifecycle,
 * animation and state hooks are overridable and by default do nothing or return null. Its touch
 * handling can block touches for a short window, and it hides the soft keyboard when a quick tap
 * lands outside the focused view. ViewState objects chain through NextViewState and round-trip
 * through a Base64 string by binary serialization.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Veltenex.Client.Android.Phone
{
	public class CustomView : LinearLayout
	{
		/// <summary>
		/// Turning this off lasts at most about one second: the getter switches it back on once
		/// more than a second has passed since the last false assignment, e.g. set false at 0 s,
		/// read at 0.5 s gives false, read at 1.2 s gives true.
		/// </summary>
		public bool UserInteractionEnabled { 
			get {
				if (!_userInteractionEnabled) {
					if ((DateTime.Now - _userInteractionEnabledLastOff).TotalSeconds > 1) {
						_userInteractionEnabled = true;
					}
				}

				return _userInteractionEnabled;
			}
			set {
				if (!value) {
					_userInteractionEnabledLastOff = DateTime.Now;
				}

				_userInteractionEnabled = value;
			}
		}

		private DateTime _userInteractionEnabledLastOff;
		private bool _userInteractionEnabled;

		public CustomView(Context context) : base (context)
		{
			UserInteractionEnabled = true;

			Orientation = Orientation.Vertical;
			LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

			SetBackgroundColor(Resources.GetColor(Resource.Color.themeBackground));
		}

		public virtual void OnBackPressed()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnLowMemory()
		{
		}

		public virtual Animation GetAnimationForShow()
		{
			return null;
		}

		public virtual Animation GetAnimationForHide()
		{
			return null;
		}

		public virtual ViewState GetState() 
		{
			return null;
		}

		public virtual void SetState(ViewState state) 
		{
		}

		/// <summary>
		/// Returning true while disabled takes every touch away from the child views.
		/// </summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			if (!UserInteractionEnabled) {
				return true;
			}
			
			return base.OnInterceptTouchEvent(ev);
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			bool res = base.DispatchTouchEvent(e);

			// Only a quick tap, released under 500 ms after its down event, is checked; the raw
			// screen point is moved into the focused view's parent coordinates, e.g. RawX 150,
			// focus at screen x 100 and Left 20 gives x 70.
			if (e.Action == MotionEventActions.Up && e.EventTime - e.DownTime < 500) {
				View focus = UiHelper.CurrentActivity.CurrentFocus;

				if (focus != null) {
					int[] l = new int[2];
					focus.GetLocationOnScreen(l);

					float x = e.RawX + focus.Left - l[0];
					float y = e.RawY + focus.Top - l[1];

					if (x < focus.Left || x >= focus.Right || y < focus.Top || y > focus.Bottom) {
						UiHelper.HideKeyboard();
					}
				}
			}

			return res;
		}

		[Serializable]
		public class ViewState
		{
			public ViewState NextViewState { get; set; }

			public void Serialize(Stream stream)
			{
				var formatter = new BinaryFormatter();
				formatter.Serialize(stream, this);
			}

			public string SerializeToBase64()
			{
				var stream = new MemoryStream();
				Serialize(stream);

				return Convert.ToBase64String(stream.ToArray());
			}

			public static ViewState Deserialize(Stream stream)
			{
				var formatter = new BinaryFormatter();
				// The cast throws if the stream holds an object of some other type.
				return (ViewState)(formatter.Deserialize(stream));
			}

			public static ViewState DeserializeFromBase64(string data)
			{
				var stream = new MemoryStream(Convert.FromBase64String(data));
				return Deserialize(stream);
			}
		}
	}
}
