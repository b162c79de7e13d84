/*
 * Builds a login screen with social sign-in buttons, an email and password form, a registration
 * link and a password-recovery flow that runs as a chain of dialogs. Login and each recovery step
 * start an asynchronous request through the communication controller and show a wait indicator
 * until the callback arrives. Each request's handle is kept so that leaving the screen can abort
 * it. Recovery runs in this order: email dialog, reset request, code dialog, code check (which
 * logs the user in and returns a token), new-password dialog, password change. GetState and
 * SetState save and restore the field text and any screen opened from here.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;

using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

using Session = Veltenex.Client.Common.Logic.Services.Communication.Protocol.Session;
using Veltenex.Client.Common.Logic.Controllers;

namespace Veltenex.Client.Android.Phone.Screens.Auth
{
	public class LoginView : CustomScreenView
	{
		/// <summary>
		/// Snapshot of the screen; a null NextScreenType means no child screen was open when it was
		/// taken.
		/// </summary>
		[Serializable]
		public class State : ViewState
		{
			/// <summary>
			/// SetState uses this to rebuild the child screen before handing it NextViewState.
			/// </summary>
			public NextScreen? NextScreenType { get; set; }
			/// <summary>
			/// Email and Password hold the raw field text, so restoring refills the boxes exactly
			/// as they were.
			/// </summary>
			public string Email { get; set; }
			public string Password { get; set; }
		}

		const string ScreenTitle = "Вход";
		const string LoginButtonText = "Войти";
		const string RepairPasswordButtonText = "Восстановить пароль";
		const string EmailFieldHint = "Электронная почта";
		const string PasswordFieldHint = "Пароль";
		/// <summary>
		/// These identifiers go to SocialLoginView as its first argument, next to a display name
		/// written inline in NavigateTo.
		/// </summary>
		const string VKontakteNetworkName = "vkontakte";
		const string FacebookNetworkName = "facebook";
		const string TwitterNetworkName = "twitter";
		const string ErrorInvalidEmailMessage = "Некорректный адрес";
		const string ErrorEmptyEmailMessage = "Не задана электронная почта";
		const string ErrorEmptyPasswordMessage = "Не задан пароль";
		const string TitleSocialAuthLabelText = "Войти через социальную сеть";
		const string TitleAuthLabelText = "Войти с аккаунтом Мегатехники";

		const string RepairPasswordAlertTitle = "Восстановление пароля";
		const string RepairPasswordAlertMailMessage = "Введите электронную почту";
		const string RepairPasswordAlertButtonCancel = "Отмена";
		const string RepairPasswordAlertButtonSend = "Отправить";
		const string RepairPasswordAlertButtonChange = "Изменить";
		const string RepairPasswordAlertNewPasswordMessage = "Введите новый пароль";
		const string RepairPasswordAlertSuccesMessage = "Пароль был успешно изменен";
		const string RepairPasswordAlertChangeTitle = "Смена пароля";
		const string RepairPasswordAlertGetCodeMessage = "На зарегистрированный телефон был выслан код для восстановления пароля. Введите его.";
		const string RepairPasswordUnknownError = "Неизвестная ошибка восстановления пароля";
		const string RepairPasswordTokenUnknownError = "Неизвестная ошибка проверки кода восстановления пароля";
		const string RepairPasswordChangeUnknownError = "Неизвестная ошибка смены пароля";
		const string AuthError = "Не удалось авторизоваться.";

		/// <summary>
		/// Holds one entry for each of the ten ResponseError members, so a lookup after a
		/// successful name parse of Response.Error finds a message.
		/// </summary>
		static readonly Dictionary<ResponseError, string> ErrorMessages = new Dictionary<ResponseError, string>
		{
			{ ResponseError.InvalidCode, "Указан неверный код" },
			{ ResponseError.InvalidCredentials, "Неверный пароль или адрес" },
			{ ResponseError.InvalidEmail, "Указанный E-mail не является правильным" },
			{ ResponseError.InvalidNewPassword, "Указан некорректный новый пароль" },
			{ ResponseError.InvalidToken, "Указан некорректный токен" },
			{ ResponseError.NoPhoneFound, "У найденного аккаунта не указан номер телефона" },
			{ ResponseError.TokenExpired, "Указанный токен просрочен" },
			{ ResponseError.TooManyRequests, "Было сделано слишком много запросов для указанного Email или номера телефона, повторите попытку позднее" },
			{ ResponseError.UnknownEmail, "Указанный E-mail не принадлежит ни одному известному пользователю" },
			{ ResponseError.UnsupportedPhoneNumber, "На указанный номер телефона невозможно отправить SMS" }, 
		};

		/// <summary>
		/// Targets reachable from this screen; the chosen one is remembered so GetState can record
		/// which child screen is open.
		/// </summary>
		public enum NextScreen
		{
			VKontakteLogin,
			FacebookLogin,
			TwitterLogin,
			Registration,
		}

		/// <summary>
		/// Member names must match the server's error strings, because handlers turn Response.Error
		/// into this enum with Enum.TryParse; any other string falls back to a generic message.
		/// </summary>
		private enum ResponseError
		{
			InvalidEmail,
			UnknownEmail,
			NoPhoneFound,
			UnsupportedPhoneNumber,
			TooManyRequests,
			InvalidCode,
			InvalidToken,
			TokenExpired,
			InvalidNewPassword,
			InvalidCredentials
		}

		/// <summary>
		/// Child screen opened by NavigateTo; reset to null when this view is attached to a window
		/// again, so saved state only names a child that is open.
		/// </summary>
		CustomScreenView _nextView;
		NextScreen _nextScreenType;
		EditTextWithError _emailField;
		EditTextWithError _passwordField;
		/// <summary>
		/// Handle of the pending request: each request start sets it, and each response callback
		/// clears it. Close aborts it before leaving.
		/// </summary>
		IRequestAsyncHandle _requestHandle;

		/// <summary>
		/// Token returned by the code check; the later password change sends it, so that step
		/// depends on the code step succeeding first.
		/// </summary>
		string _changePasswordToken;

		/// <summary>
		/// Builds the layout top to bottom: social label and buttons, account label, email field,
		/// password row, login button, registration link. The order of the add calls is the
		/// on-screen order.
		/// </summary>
		public LoginView() :
			base(true)
		{
			Title = ScreenTitle;
			var label = new TextView(Context);
			label.Gravity = GravityFlags.Center;
			label.Text = TitleSocialAuthLabelText;
			label.Typeface = FontsHelper.RobotoLight;
			label.SetTextSize(ComplexUnitType.Sp, 16);
			UiHelper.AddViewWithMarginsInDp(ContentView, label, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 0, 30, 0, 0, UiHelper.CenterLeftRight);

			var socialAuthView = new LinearLayout(Context);
			UiHelper.AddViewWithMarginsInDp(ContentView, socialAuthView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0, 0, 0, 30, GravityFlags.CenterHorizontal);

			var vkButton = new ImageButton(Context);
			vkButton.SetBackgroundResource(Resource.Drawable.login_btn_vk_selector);
			// Social buttons send no request here; they only open the matching child screen.
			vkButton.Click += (sender, e) => NavigateTo(NextScreen.VKontakteLogin);
			UiHelper.AddViewWithMarginsInDp(socialAuthView, vkButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 20, 7, UiHelper.CenterLeftRight);

			var fbButton = new ImageButton(Context);
			fbButton.SetBackgroundResource(Resource.Drawable.login_btn_fb_selector);
			fbButton.Click += (sender, e) => NavigateTo(NextScreen.FacebookLogin);
			UiHelper.AddViewWithMarginsInDp(socialAuthView, fbButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 20, 7, UiHelper.CenterLeftRight);

			var twButton = new ImageButton(Context);
			twButton.SetBackgroundResource(Resource.Drawable.login_btn_tw_selector);
			twButton.Click += (sender, e) => NavigateTo(NextScreen.TwitterLogin);
			UiHelper.AddViewWithMarginsInDp(socialAuthView, twButton, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 20, 7, UiHelper.CenterLeftRight);

			var authLabel = new TextView(Context);
			authLabel.Gravity = GravityFlags.Center;
			authLabel.Text = TitleAuthLabelText;
			authLabel.Typeface = FontsHelper.RobotoLight;
			authLabel.SetTextSize(ComplexUnitType.Sp, 16);
			ContentView.AddView(authLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);


			//email field
			_emailField = new EditTextWithError(Context);
			_emailField.Typeface = FontsHelper.RobotoRegular;
			_emailField.Hint = EmailFieldHint;
			_emailField.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
			_emailField.SetSingleLine();
			// Validating when focus leaves a field shows errors as the user moves between fields,
			// not only when Login is pressed.
			_emailField.FocusChange += (sender, e) => { if(!e.HasFocus) CheckMail(); };
			UiHelper.AddViewWithMarginsInDp(ContentView, _emailField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7, UiHelper.CenterLeftRight);

			// A RelativeLayout lets the recovery button sit on top of the right edge of the
			// password field.
			var passwordView = new RelativeLayout(Context);
			UiHelper.AddViewWithMarginsInDp(ContentView, passwordView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 14, 7, UiHelper.CenterLeftRight);

			//password field
			_passwordField = new EditTextWithError(Context);
			_passwordField.Typeface = FontsHelper.RobotoRegular;
			_passwordField.Hint = PasswordFieldHint;
			_passwordField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			_passwordField.SetSingleLine();
			_passwordField.TransformationMethod = PasswordTransformationMethod.Instance;
			_passwordField.FocusChange += (sender, e) => { if(!e.HasFocus) CheckPass(); };
			passwordView.AddView(_passwordField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			//pwd lost button
			var passwordLostButton = new ImageButton(Context);
			// Removing the background leaves only the selector image drawn over the field.
			passwordLostButton.SetBackgroundDrawable(null);
			passwordLostButton.SetImageResource(Resource.Drawable.login_btn_q_selector);
			passwordLostButton.SetScaleType(ImageView.ScaleType.Center);
			passwordLostButton.SetPaddingInDp(0, 0, 10, 0);
			passwordLostButton.Click += HandlePasswordRepairClick;
			var pwdButtonParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			// The button is pinned to the parent's right edge and centred vertically, so it stays
			// inside the field at any width.
			pwdButtonParams.AlignWithParent = true;
			pwdButtonParams.AddRule(LayoutRules.AlignParentRight);
			pwdButtonParams.AddRule(LayoutRules.CenterVertical);
			passwordView.AddView(passwordLostButton, pwdButtonParams);

			//login button
			var loginButton = new Button(Context);
			loginButton.Typeface = FontsHelper.RobotoRegular;
			loginButton.Text = LoginButtonText;
			loginButton.Click += HandleLoginClick;
			UiHelper.AddViewWithMarginsInDp(ContentView, loginButton, 200, ViewGroup.LayoutParams.WrapContent, 13, GravityFlags.CenterHorizontal);

			//registration
			var registrationView = new LinearLayout(Context);
			UiHelper.AddViewWithMarginsInDp(ContentView, registrationView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 7, GravityFlags.CenterHorizontal);

			var txtLabel = new TextView(Context);
			txtLabel.Gravity = GravityFlags.Center;
			txtLabel.Text = "Нет аккаунта? ";
			txtLabel.Typeface = FontsHelper.RobotoRegular;
			txtLabel.SetTextSize(ComplexUnitType.Sp, 12);
			txtLabel.SetTextColor(UiHelper.RgbColor(0x505050));
			registrationView.AddView(txtLabel, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

			var link = new TextView(Context);
			link.Gravity = GravityFlags.Center;
			link.Text = "Зарегистрироваться!";
			link.Typeface = FontsHelper.RobotoMedium;
			link.SetTextSize(ComplexUnitType.Sp, 12);
			link.SetTextColor(UiHelper.RgbColor(0x237DC3));
			// The registration link goes through NavigateTo like the social buttons, so its screen
			// is also saved in state.
			link.Click += (sender, e) => NavigateTo(NextScreen.Registration);
			registrationView.AddView(link, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		}

		/// <summary>
		/// Sets or clears the field's error and returns true only for non-empty text that
		/// FormatHelper.IsCorrectEmail accepts. Empty text gets the empty-address message rather
		/// than the invalid-address one.
		/// </summary>
		private bool CheckMail()
		{
			if (string.IsNullOrEmpty(_emailField.Text))
				_emailField.Error = ErrorEmptyEmailMessage;
			else if (!FormatHelper.IsCorrectEmail(_emailField.Text))
				_emailField.Error = ErrorInvalidEmailMessage;
			else
			{
				_emailField.Error = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only checks that the text is non-empty; length and content are left to the server.
		/// </summary>
		private bool CheckPass()
		{
			if (string.IsNullOrEmpty(_passwordField.Text))
			{
				_passwordField.Error = ErrorEmptyPasswordMessage;
				return false;
			}
			
			_passwordField.Error = null;
			return true;
		}

		private void HandleLoginClick(object sender, EventArgs e)
		{
			var areCorrect = CheckMail();
			// CheckPass is called before && so it always runs. With an empty email and an empty
			// password, both fields get their message and areCorrect ends false.
			areCorrect = CheckPass() && areCorrect;
			if (!areCorrect)
				return;

			// The wait indicator started here is stopped by HandleLoginResponse through
			// Post(StopWait).
			StartWait(true);
			_requestHandle = VeltenexApplication.Logic.CommunicationController.GetSessionForUser(_emailField.Text, _passwordField.Text,
				HandleLoginResponse, null
			);
		}

		/// <summary>
		/// Opens the email dialog, prefilled from the login field. A failed reset request also
		/// calls this, with null arguments, to let the user try again.
		/// </summary>
		private void HandlePasswordRepairClick(object sender, EventArgs e)
		{
			var inputView = new LinearLayout(Context);
			inputView.SetPaddingInDp(14);

			var inputField = new EditText(Context);
			inputField.Text = _emailField.Text;
			inputField.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
			InitField(inputField);
			inputView.AddView(inputField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			// The lambda reads inputField.Text when Send is pressed, not when the dialog is built.
			AlertHelper.ShowAlert(RepairPasswordAlertMailMessage, () => HandlePasswordResetAlertClicked(inputField.Text), 
				RepairPasswordAlertButtonSend, RepairPasswordAlertTitle, null, RepairPasswordAlertButtonCancel, inputView, AlertHelper.PriorityDefault);
		}

		void HandlePasswordResetAlertClicked(string email)
		{
			StartWait(true);
			// The dialog's email is written back to the login field because the code check later
			// reads _emailField.Text.
			_emailField.Text = email;
			_requestHandle = VeltenexApplication.Logic.CommunicationController.InitiatePasswordResetByPhone(_emailField.Text, HandlePasswordResetResponse, null);
		}

		/// <summary>
		/// Each response callback clears the handle and hands StopWait to Post; UI work here goes
		/// through Post or ShowAlertOnUiThread.
		/// </summary>
		void HandlePasswordResetResponse(Response<object> response, object state)
		{
			_requestHandle = null;
			Post(StopWait);

			if (response.Error != null)
			{
				var message = RepairPasswordUnknownError;
				ResponseError responseError;
				// An unrecognised error string keeps the generic recovery message.
				if (Enum.TryParse(response.Error, out responseError))
					message = ErrorMessages[responseError];

				// Dismissing the error reopens the email dialog so the address can be corrected
				// and the request resent.
				AlertHelper.ShowAlertOnUiThread(message, () => HandlePasswordRepairClick(null, null), "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
			}
			else
				Post(ShowVerifyCodeAlert);
		}

		void ShowVerifyCodeAlert()
		{
			var inputView = new LinearLayout(Context);
			inputView.SetPaddingInDp(14);

			var inputField = new EditText(Context);
			// A numeric keyboard matches the int parse in HandleVerifyCodeAlertClicked.
			inputField.InputType = InputTypes.ClassNumber;
			InitField(inputField);
			inputView.AddView(inputField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			AlertHelper.ShowAlert(RepairPasswordAlertGetCodeMessage, () => HandleVerifyCodeAlertClicked(inputField.Text), 
				RepairPasswordAlertButtonSend, RepairPasswordAlertTitle, null, RepairPasswordAlertButtonCancel, inputView, AlertHelper.PriorityDefault);
		}

		void HandleVerifyCodeAlertClicked(string code)
		{
			int parsedCode;
			// Empty or non-numeric input such as "12a4" reopens the dialog without a request. The
			// code goes out as a number, so "0042" is sent as 42.
			if (!int.TryParse(code, out parsedCode))
			{
				ShowVerifyCodeAlert();
				return;
			}

			StartWait(true);
			_requestHandle = VeltenexApplication.Logic.CommunicationController.LoginWithPasswordResetCode(_emailField.Text, parsedCode, HandlePasswordResetCodeResponse, null);
		}

		/// <summary>
		/// A successful code check logs the user in right away with the returned session key,
		/// before any new password is set, and stores the token for the change step.
		/// </summary>
		void HandlePasswordResetCodeResponse(Response<SessionWithToken> response, object state)
		{
			_requestHandle = null;
			Post(StopWait);

			if (response.Error != null)
			{
				var message = RepairPasswordTokenUnknownError;
				ResponseError responseError;
				if (Enum.TryParse(response.Error, out responseError))
					message = ErrorMessages[responseError];

				// A failed check reopens the code dialog rather than restarting from the email
				// step.
				AlertHelper.ShowAlertOnUiThread(message, ShowVerifyCodeAlert, "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
			}
			else
			{
				VeltenexApplication.Logic.UserLoggedIn(response.Result.SessionKey);
				_changePasswordToken = response.Result.Token;
				Post(ShowPasswordChangeAlert);
			}
		}

		/// <summary>
		/// Shared styling for the single-line inputs placed inside recovery dialogs.
		/// </summary>
		void InitField(EditText field)
		{
			field.SetBackgroundResource(Resource.Drawable.comment_field_selector);
			field.SetPaddingInDp(14, 0, 14, 5);
			field.SetSingleLine();
			field.Typeface = FontsHelper.RobotoRegular;
			field.SetTextSize(ComplexUnitType.Sp, 15);
			field.SetTextColor(UiHelper.RgbColor(0x646464));
		}

		void ShowPasswordChangeAlert()
		{
			var inputView = new LinearLayout(Context);
			inputView.SetPaddingInDp(14);

			var inputField = new EditText(Context);
			inputField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			inputField.TransformationMethod = PasswordTransformationMethod.Instance;
			InitField(inputField);
			inputView.AddView(inputField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			// Unlike the earlier dialogs, CloseForm is passed next to the Cancel text, so leaving
			// this step closes the screen; the user is already logged in by then.
			AlertHelper.ShowAlert(RepairPasswordAlertNewPasswordMessage, () => HandlePasswordChangeCompleteClicked(inputField.Text),
				RepairPasswordAlertButtonChange, RepairPasswordAlertTitle, CloseForm, RepairPasswordAlertButtonCancel, inputView, AlertHelper.PriorityDefault);
		}

		void HandlePasswordChangeCompleteClicked(string password)
		{
			StartWait(true);
			// Sends the token saved by HandlePasswordResetCodeResponse together with the typed
			// password.
			_requestHandle = VeltenexApplication.Logic.CommunicationController.SetUserPasswordByToken(_changePasswordToken, 
				password, HandlePasswordChangeResponse, null);
		}

		void HandlePasswordChangeResponse(Response<object> response, object state)
		{
			_requestHandle = null;
			Post(StopWait);

			if (response.Error != null)
			{
				var message = RepairPasswordChangeUnknownError;
				ResponseError responseError;
				if (Enum.TryParse(response.Error, out responseError))
				{
					message = ErrorMessages[responseError];
				}

				// A failed change reopens the new-password dialog, and the same token is sent
				// again.
				AlertHelper.ShowAlertOnUiThread(message, ShowPasswordChangeAlert, "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
			}
			else
				AlertHelper.ShowAlertOnUiThread(RepairPasswordAlertSuccesMessage, CloseForm, "Закрыть", RepairPasswordAlertChangeTitle, null, null, null, AlertHelper.PriorityDefault);
		}

		/// <summary>
		/// A recognised error is shown on the password field, even one about the email, and set
		/// through Post. Any other error gets a generic alert. On success the session key is
		/// registered before the screen closes.
		/// </summary>
		private void HandleLoginResponse(Response<Session> response, object state)
		{
			_requestHandle = null;
			Post(StopWait);

			if (response.Error != null)
			{
				ResponseError error;
				if (Enum.TryParse(response.Error, out error))
				{
					Post(() => _passwordField.Error = ErrorMessages[error]);
				}
				else
				{
					AlertHelper.ShowAlertOnUiThread(AuthError, null, "Закрыть", "Ошибка", null, null, null, AlertHelper.PriorityDefault);
				}
			}
			else
			{
				VeltenexApplication.Logic.UserLoggedIn(response.Result.SessionKey);
				Post(CloseForm);
			}
		}

		/// <summary>
		/// Only navigates back. Unlike Close, it neither aborts a request nor clears field errors;
		/// every callback that reaches it has already cleared the handle.
		/// </summary>
		private void CloseForm()
		{
			NavigateBack();
		}

		/// <summary>
		/// Stores the target for GetState, then builds the child screen. Every NextScreen member
		/// has a case, so _nextView is set before Navigate is called.
		/// </summary>
		private void NavigateTo(NextScreen nextScreenType)
		{
			_nextScreenType = nextScreenType;
			switch (nextScreenType)
			{
				case NextScreen.VKontakteLogin:
					_nextView = new SocialLoginView(VKontakteNetworkName, "ВКонтакте");
					break;

				case NextScreen.FacebookLogin:
					_nextView = new SocialLoginView(FacebookNetworkName, "Facebook");
					break;

				case NextScreen.TwitterLogin:
					_nextView = new SocialLoginView(TwitterNetworkName, "Twitter");
					break;

				case NextScreen.Registration:
					_nextView = new RegistrationView();
					break;
			}

			_nextView.Navigate();
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			// Runs on every attach, including a return from a child screen. Resetting _nextView
			// there means GetState will no longer reopen that child.
			VeltenexApplication.Logic.AnalyticsController.TrackLoginScreen();
			_nextView = null;
		}

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();

			// The toolbar's left button and the back key both leave through Close.
			Close();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();

			Close();
		}

		private void Close()
		{
			// Any pending request is aborted and forgotten before navigating away.
			if (_requestHandle != null)
			{
				_requestHandle.Abort();
				_requestHandle = null;
			}

			NavigateBack();

			// Errors are cleared after leaving so the markers are gone if this view is shown
			// again.
			_emailField.Error = null;
			_passwordField.Error = null;
		}

		public override CustomView.ViewState GetState()
		{
			return new State
			{
				Email = _emailField.Text,
				Password = _passwordField.Text,
				NextViewState = _nextView != null ? _nextView.GetState() : null,
				NextScreenType = _nextView != null ? _nextScreenType : (NextScreen?)null,
			};
		}

		public override void SetState(CustomView.ViewState state)
		{
			// Expects the State produced by GetState.
			var s = state as State;

			_emailField.Text = s.Email;
			_passwordField.Text = s.Password;

			if (s.NextScreenType != null)
			{
				// NavigateTo must run first because it creates _nextView, which then receives its
				// saved state; it also calls Navigate, so the child screen is shown again.
				NavigateTo(s.NextScreenType.Value);
				_nextView.SetState(s.NextViewState);
			}
		}
	}
}
