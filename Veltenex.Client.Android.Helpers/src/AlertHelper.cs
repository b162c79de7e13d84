/*
 * Builds and shows custom-laid-out alert dialogs and keeps a static list of every alert the user
 * has not finished, so dialogs can be closed and rebuilt when the current activity changes.
 * ShowAlert and ShowDialog fill an AlertInfo and append it to that list. They show it at once only
 * if UiHelper.CurrentActivity is set. DismissDialogs closes each listed dialog but keeps it in the
 * list, and RestoreDialogs calls Show on each again, which builds a fresh view tree and dialog on
 * the current activity. An alert leaves the list only through DismissFull or when its dialog is
 * dismissed by other means, such as a cancel.
 */
namespace Veltenex.Client.Android.Helpers
{
	using System;
	using System.Collections.Generic;

	using global::Android.App;
	using global::Android.Content;
	using global::Android.Views;
	using global::Android.Widget;
	using global::Android.Graphics;
	using global::Android.Graphics.Drawables;
	using global::Android.Util;

	public static class AlertHelper
	{
		public const string ErrorTitle = "Ошибка";
		public const string DefaultButtonTitle = "Закрыть";
		public const int PriorityDefault = 0;
		public const int PriorityHigh = 10;

		/// <summary>
		/// Alerts still pending: added on creation, removed by DismissFull or HandleDismiss, and
		/// kept by Dismiss so RestoreDialogs can show them again.
		/// </summary>
		private static List<AlertInfo> _alerts = new List<AlertInfo>();

		public static int ThemeId { get; set; }

		public static void ShowAlertOnUiThread(string message, Action onOk = null, string okButtonTitle = DefaultButtonTitle, string title = ErrorTitle, Action onCancel = null, string cancelButtonTitle = null, View view = null, int priority = PriorityDefault)
		{
			// Views may only be built on the UI thread, so the whole ShowAlert call is posted
			// there; background callers use this overload.
			UiHelper.RunOnUiThread(() => ShowAlert(message, onOk, okButtonTitle, title, onCancel, cancelButtonTitle, view, priority));
		}

		public static void ShowAlert(string message, Action onOk = null, string okButtonTitle = DefaultButtonTitle, string title = ErrorTitle, Action onCancel = null, string cancelButtonTitle = null, View view = null, int priority = PriorityDefault)
		{
			// Back-button cancel and touch-outside dismissal are enabled only when a cancel title
			// is given; ShowAlert("Saved") gives a single close button with the default title, and
			// the user can close the dialog only with that button.
			AlertInfo alert = new AlertInfo
			{
				Title = title,
				Message = message,
				Priority = priority,
				Cancelable = cancelButtonTitle != null,
				NegativeButtonAction = onCancel,
				NegativeButtonText = cancelButtonTitle,
				PositiveButtonAction = onOk,
				PositiveButtonText = okButtonTitle,
				DismissOnTouchOut = cancelButtonTitle != null,
				View = view
			};
			_alerts.Add(alert);
			// Without an activity the alert just waits in the list until RestoreDialogs shows it.
			if (UiHelper.CurrentActivity != null)
			{
				alert.Show();
			}
		}

		public static AlertInfo ShowDialog(string message, string title, View view, string okButtonTitle = null, Action onOk = null, string cancelButtonTitle = null, Action onCancel = null, bool dismissOnTouchOut = false, int priority = PriorityDefault)
		{
			// Unlike ShowAlert, the dialog is always cancelable and the positive button leaves it
			// open. The caller keeps the returned AlertInfo to toggle Wait or call DismissFull
			// when its own work is done.
			AlertInfo alert = new AlertInfo
			{
				Title = title,
				Message = message,
				Priority = priority,
				Cancelable = true,
				NegativeButtonAction = onCancel,
				NegativeButtonText = cancelButtonTitle,
				PositiveButtonAction = onOk,
				PositiveButtonText = okButtonTitle,
				NoDismissOnPositive = true,
				DismissOnTouchOut = dismissOnTouchOut,
				View = view
			};
			_alerts.Add(alert);
			if (UiHelper.CurrentActivity != null)
			{
				alert.Show();
			}
			return alert;
		}

		/// <summary>
		/// Each Show builds a new dialog on UiHelper.CurrentActivity. An alert whose dialog is
		/// still open would get a second one, so DismissDialogs comes first.
		/// </summary>
		public static void RestoreDialogs()
		{
			foreach (AlertInfo alert in _alerts)
			{
				alert.Show();
			}
		}

		/// <summary>
		/// Dismiss detaches HandleDismiss before closing and never changes the list, so every alert
		/// survives for RestoreDialogs and this foreach never sees the collection change.
		/// </summary>
		public static void DismissDialogs()
		{
			foreach (AlertInfo alert in _alerts)
			{
				alert.Dismiss();
			}
		}

		/// <summary>
		/// One alert's settings plus the dialog and views built from them; the settings outlive
		/// Dismiss, while the dialog and views are rebuilt on every Show.
		/// </summary>
		public class AlertInfo : IComparable
		{
			private CustomAlertDialog _dialog;

			/// <summary>
			/// Kept apart from the indicator so the state outlives a Show and is reapplied to the
			/// new indicator at its end.
			/// </summary>
			private bool _wait;
			private FrameLayout _waitIndicator;
			private Button _negativeButton;
			private Button _positiveButton;

			public string Title { get; set; }

			public string Message { get; set; }

			public bool Cancelable { get; set; }

			public View View { get; set; }

			public string NegativeButtonText { get; set; }

			public Action NegativeButtonAction { get; set; }

			public string PositiveButtonText { get; set; }

			public Action PositiveButtonAction { get; set; }

			/// <summary>
			/// When true the positive button leaves the dialog open; ShowDialog sets it, and only
			/// then does Wait change the indicator.
			/// </summary>
			public bool NoDismissOnPositive { get; set; }

			public bool DismissOnTouchOut { get; set; }

			public int Priority { get; set; }

			public bool Wait
			{
				get
				{
					return _wait;
				}

				// Has a visible effect only while a dialog exists and NoDismissOnPositive is set;
				// otherwise only the value is stored.
				set
				{
					_wait = value;
					if (_dialog != null && NoDismissOnPositive)
					{
						if (_wait)
						{
							_waitIndicator.Visibility = ViewStates.Visible;
						}
						else
						{
							_waitIndicator.Visibility = ViewStates.Gone;
						}
					}
				}
			}

			public void Show()
			{
				var contentView = new FrameLayout(UiHelper.CurrentActivity);
				var mainView = new LinearLayout(UiHelper.CurrentActivity) { Orientation = Orientation.Vertical };
				contentView.AddView(mainView);

				// Overlay over the whole content with a translucent dark background (alpha 50 of
				// 255) and a centred spinner. Its Touch handler marks every touch as handled, so
				// the controls beneath can't be used while waiting.
				_waitIndicator = new FrameLayout(UiHelper.CurrentActivity);				
				_waitIndicator.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Fill);				
				_waitIndicator.Visibility = ViewStates.Gone;				
				_waitIndicator.SetBackgroundColor(Color.Argb(50, 0, 0, 0));
				_waitIndicator.Touch += (sender, e) =>
					{
						e.Handled = true;
					};
				contentView.AddView(_waitIndicator);

				ProgressBar waitIndicatorProgress = new ProgressBar(UiHelper.CurrentActivity);
				waitIndicatorProgress.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Center);
				waitIndicatorProgress.Indeterminate = true;
				_waitIndicator.AddView(waitIndicatorProgress);

				var titleText = new TextView(UiHelper.CurrentActivity) { Typeface = FontsHelper.RobotoRegular };
				titleText.SetSingleLine();
				titleText.SetTextColor(UiHelper.RgbColor(0x237DC3));
				titleText.SetTextSize(ComplexUnitType.Sp, 22);
				UiHelper.SetPaddingInDp(titleText, UiDefaults.Padding, 0);
				titleText.Gravity = GravityFlags.CenterVertical;
				titleText.SetHeight(UiHelper.DpToPixels(57));
				titleText.Visibility = ViewStates.Gone;
				mainView.AddView(titleText);

				var titleSplit = new View(UiHelper.CurrentActivity);
				titleSplit.SetBackgroundColor(UiHelper.RgbColor(0x237DC3));
				titleSplit.Visibility = ViewStates.Gone;
				// 2 dp divider under the title, shown together with it.
				UiHelper.AddViewInDp(mainView, titleSplit, ViewGroup.LayoutParams.MatchParent, 2);

				var messageText = new TextView(UiHelper.CurrentActivity) { Typeface = FontsHelper.RobotoRegular };
				messageText.SetTextColor(UiHelper.RgbColor(0x282828));
				messageText.SetTextSize(ComplexUnitType.Sp, 15);
				UiHelper.SetPaddingInDp(messageText, UiDefaults.Padding, UiDefaults.HalfPadding);
				messageText.Visibility = ViewStates.Gone;
				mainView.AddView(messageText);

				if (View != null)
				{
					mainView.AddView(View);
				}

				// Every part starts Gone and is revealed below only when its text is set, so a
				// missing title, message or button takes no space.
				var buttonsLayout = new LinearLayout(UiHelper.CurrentActivity);
				buttonsLayout.Orientation = Orientation.Vertical;
				buttonsLayout.Visibility = ViewStates.Gone;
				mainView.AddView(buttonsLayout);

				var buttonsSplit = new View(UiHelper.CurrentActivity);
				buttonsSplit.SetBackgroundColor(UiHelper.RgbColor(0xDCDCDC));
				buttonsSplit.Visibility = ViewStates.Gone;
				// 1-pixel line above the buttons, since AddView(view, width, height) takes pixels.
				buttonsLayout.AddView(buttonsSplit, ViewGroup.LayoutParams.MatchParent, 1);

				var buttons = new LinearLayout(UiHelper.CurrentActivity);
				UiHelper.AddViewInDp(buttonsLayout, buttons, ViewGroup.LayoutParams.MatchParent, 48);

				StateListDrawable buttonBack = new StateListDrawable();
				buttonBack.AddState(new int[] { }, new ColorDrawable(Color.Transparent));
				buttonBack.AddState(new int[] { global::Android.Resource.Attribute.StatePressed }, new ColorDrawable(UiHelper.RgbColor(0x5555FF)));

				ContextThemeWrapper theme = new ContextThemeWrapper(UiHelper.CurrentActivity, ThemeId);
				_negativeButton = new Button(theme) { Typeface = FontsHelper.RobotoRegular };
				_negativeButton.SetTextColor(UiHelper.RgbColor(0x646464));
				_negativeButton.SetTextSize(ComplexUnitType.Sp, 16);
				_negativeButton.Visibility = ViewStates.Gone;
				_negativeButton.Click += HandleNegativeClick;
				// Zero width with weight 1 splits the row equally between the two buttons, and a
				// lone visible button takes the whole width because Gone views get no share.
				UiHelper.AddViewInDpWithWeight(buttons, _negativeButton, 0, ViewGroup.LayoutParams.MatchParent, 1);

				var centerButtonSplit = new View(UiHelper.CurrentActivity);
				centerButtonSplit.SetBackgroundColor(UiHelper.RgbColor(0xDCDCDC));
				centerButtonSplit.Visibility = ViewStates.Gone;
				// 1-pixel vertical divider, made visible only when both buttons are.
				buttons.AddView(centerButtonSplit, 1, ViewGroup.LayoutParams.MatchParent);

				_positiveButton = new Button(theme) { Typeface = FontsHelper.RobotoRegular };
				_positiveButton.SetTextColor(UiHelper.RgbColor(0x646464));
				_positiveButton.SetTextSize(ComplexUnitType.Sp, 16);
				_positiveButton.Visibility = ViewStates.Gone;
				_positiveButton.Click += HandlePositiveClick;
				UiHelper.AddViewInDpWithWeight(buttons, _positiveButton, 0, ViewGroup.LayoutParams.MatchParent, 1);

				_dialog = new CustomAlertDialog(UiHelper.CurrentActivity, ThemeId);
				if (Title != null)
				{
					titleSplit.Visibility = ViewStates.Visible;
					titleText.Visibility = ViewStates.Visible;
					titleText.Text = Title;					
				}
				_dialog.SetIcon(0);
				if (Message != null)
				{
					messageText.Visibility = ViewStates.Visible;
					messageText.Text = Message;					
				}
				_dialog.SetCancelable(Cancelable);
				_dialog.SetView(contentView);

				if (NegativeButtonText != null)
				{
					_negativeButton.Text = NegativeButtonText;
					_negativeButton.Visibility = ViewStates.Visible;					
				}

				if (PositiveButtonText != null)
				{
					_positiveButton.Text = PositiveButtonText;
					_positiveButton.Visibility = ViewStates.Visible;					
				}

				if (PositiveButtonText != null || NegativeButtonText != null)
				{
					buttonsSplit.Visibility = ViewStates.Visible;
					buttonsLayout.Visibility = ViewStates.Visible;
				}

				if (PositiveButtonText != null && NegativeButtonText != null)
				{
					centerButtonSplit.Visibility = ViewStates.Visible;
				}

				_dialog.DismissEvent += HandleDismiss;

				// A cancel, from the back button or from a touch outside when that is allowed,
				// runs the negative action as a cancel click would. The DismissEvent that follows
				// still removes the alert.
				if (Cancelable && NegativeButtonAction != null)
				{
					_dialog.CancelEvent += (sender, e) => NegativeButtonAction();
				}

				_dialog.SetCanceledOnTouchOutside(DismissOnTouchOut);

				// Once the window is up, focuses the first EditText inside the custom view, if
				// there is one.
				_dialog.ShowEvent += (sender, e) => ShowKeyboardIfNeed(View);

				_dialog.Show();
				// Cleared after Show so the dialog window can take focus and the soft keyboard can
				// serve fields inside View.
				_dialog.Window.ClearFlags(WindowManagerFlags.AltFocusableIm | WindowManagerFlags.NotFocusable);
				
				if (NoDismissOnPositive)
				{
					var positiveButton = _dialog.GetButton((int)DialogButtonType.Positive);
					positiveButton.Click += (sender, e) => PositiveButtonAction();
				}

				// Reapplies the stored Wait state, since the indicator was just created hidden.
				Wait = Wait;
			}

			/// <summary>
			/// Depth-first search of the view tree; it stops at the first EditText and returns true
			/// once the keyboard has been requested.
			/// </summary>
			private bool ShowKeyboardIfNeed(View view)
			{
				if (view is EditText)
				{
					UiHelper.ShowKeyboard(view);
					return true;
				}
				else if (view is ViewGroup)
				{
					ViewGroup group = (ViewGroup)view;
					for (int i = 0; i < group.ChildCount; i++)
					{
						if (ShowKeyboardIfNeed(group.GetChildAt(i)))
						{
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// The action runs before DismissFull closes the dialog and drops the alert from the
			/// list.
			/// </summary>
			private void HandleNegativeClick(object sender, EventArgs e)
			{
				if (NegativeButtonAction != null)
				{
					NegativeButtonAction();
				}

				DismissFull();

			}

			/// <summary>
			/// With NoDismissOnPositive the dialog stays open and listed until the caller ends it
			/// with DismissFull.
			/// </summary>
			private void HandlePositiveClick(object sender, EventArgs e)
			{
				if (PositiveButtonAction != null)
				{
					PositiveButtonAction();
				}

				if (!NoDismissOnPositive)
				{
					DismissFull();
				}

			}

			/// <summary>
			/// Detaches HandleDismiss before closing so the alert stays listed. The custom View is
			/// also taken off its parent, because Android allows one parent per view and the next
			/// Show adds it again.
			/// </summary>
			public void Dismiss()
			{
				if (_dialog != null && _dialog.IsShowing)
				{
					_dialog.DismissEvent -= HandleDismiss;
					_dialog.Dismiss();
					_dialog = null;
				}
				if (View != null && View.Parent != null)
				{
					(View.Parent as ViewGroup).RemoveView(View);
				}
			}

			/// <summary>
			/// Ends the alert for good, so RestoreDialogs will not show it again.
			/// </summary>
			public void DismissFull()
			{
				Dismiss();
				_alerts.Remove(this);
			}

			/// <summary>
			/// Runs only for dismissals not started by Dismiss, such as a cancel, so such an alert
			/// is not restored later.
			/// </summary>
			private void HandleDismiss(object sender, EventArgs e)
			{
				_alerts.Remove(this);
			}

			/// <summary>
			/// Orders alerts by ascending Priority: PriorityDefault 0 sorts before PriorityHigh 10.
			/// </summary>
			public int CompareTo(object obj)
			{
				return Priority.CompareTo((obj as AlertInfo).Priority);
			}
		}

		/// <summary>
		/// AlertDialog subclass with no extra behaviour, built with the context and ThemeId from
		/// Show.
		/// </summary>
		private class CustomAlertDialog : AlertDialog
		{
			public CustomAlertDialog(Context context, int theme) : base(context, theme) { }
		}
	}
}
