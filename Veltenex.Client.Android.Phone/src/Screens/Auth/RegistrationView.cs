/*
 * Builds a registration screen with email and password fields and a create-account button. Each
 * field checks itself when it loses focus, and the button checks both before asking
 * CommunicationController.RegisterUser for a session, keeping the returned handle so Cancel or
 * Back can abort it. The response callback clears that handle and stops the wait indicator. It
 * then either turns a server error name into a field error or alert, or reports the new session
 * key and pops two views. GetState and SetState carry both field texts in a serializable State
 * object.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Phone.Controls;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Auth
{
    /// <summary>
    /// Экран регистрации.
    /// </summary>
    public class RegistrationView : CustomScreenView
    {
        /// <summary>
        /// Snapshot of both field texts, filled by GetState and applied by SetState.
        /// </summary>
        [Serializable]
        public class State : CustomView.ViewState
        {
            public string Email { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// Ошибка регистрации пользователя.
        /// </summary>
	    private enum RegisterUserError
        {
            /// <summary>
            /// Неверный адрес электронной почты.
            /// </summary>
            InvalidEmail,
            /// <summary>
            /// Неверный пароль.
            /// </summary>
            InvalidPassword,
            /// <summary>
            /// Аккаунт уже создан.
            /// </summary>
            AlreadyRegistered
        };

        #region Constants
        private const string ScreenTitle = "Регистрация";
        private const string AddAcountButtonText = "Создать аккаунт";
        private const string ErrorAlreadyRegisteredMessage = "Для почты {0} уже создан аккаунт. Попробуйте войти.";
        private const string ErrorInvalidEmailMessage = "Некорректный адрес";
        private const string ErrorInvalidPasswordMessage = "Некорректный пароль";
        private const string ErrorEmptyEmailMessage = "Не задана электронная почта";
        private const string ErrorEmptyPasswordMessage = "Не задан пароль";
        private const string AlertGoToLoginButton = "Войти";
        private const string EmailFieldHint = "Электронная почта";
        private const string PasswordFieldHint = "Пароль";
        private const string AlreadyRegisteredAlertTitle = "Аккаунт существует";
        private const string UnknownErrorMessage = "Не удалось зарегистрировать пользователя.";
        #endregion

        /// <summary>
        /// HandleCreateAccResponse parses the server error string into RegisterUserError by name
        /// and looks the message up here. Each of the three members has an entry. The
        /// AlreadyRegistered text keeps a {0} placeholder that is filled with the email.
        /// </summary>
        readonly static Dictionary<RegisterUserError, string> _errorMessages = new Dictionary<RegisterUserError, string>
                {
					{ RegisterUserError.AlreadyRegistered, ErrorAlreadyRegisteredMessage },
					{ RegisterUserError.InvalidEmail, ErrorInvalidEmailMessage },
					{ RegisterUserError.InvalidPassword, ErrorInvalidPasswordMessage }
				};

        EditTextWithError _emailField;
        EditTextWithError _passwordField;

        /// <summary>
        /// Handle of the pending registration request, or null when none is pending.
        /// </summary>
        IRequestAsyncHandle _requestHandle;

	    /// <summary>
	    /// Экран регистрации.
	    /// </summary>
		public RegistrationView()
			: base(LeftButtonTypes.Cancel)
        {
            Title = ScreenTitle;

			// email - поле ввода 
			_emailField = new EditTextWithError(Context);
			_emailField.Typeface = FontsHelper.RobotoRegular;
			_emailField.Hint = EmailFieldHint;
			_emailField.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
			_emailField.SetSingleLine();
			// Checking runs only on focus loss, so an error appears after the user leaves the
			// field, not while typing.
			_emailField.FocusChange += (sender, e) => { if (!e.HasFocus) CheckMail(); };

			UiHelper.AddViewWithMarginsInDp(ContentView, _emailField, 
				ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent,
				14, 42, 14, 7);

			// пароль - поле ввода
			_passwordField = new EditTextWithError(Context);
            _passwordField.Typeface = FontsHelper.RobotoRegular;
			_passwordField.Hint = PasswordFieldHint;
			_passwordField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			_passwordField.TransformationMethod = PasswordTransformationMethod.Instance;
            _passwordField.SetSingleLine();
			_passwordField.FocusChange += (sender, e) => { if (!e.HasFocus) CheckPass(); };

			UiHelper.AddViewWithMarginsInDp(ContentView, _passwordField,
				ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent,
				14, 7);

            // кнопка "Создать аккаунт"
            var createAccountButton = new Button(Context);
            createAccountButton.Typeface = FontsHelper.RobotoRegular;
            createAccountButton.Text = AddAcountButtonText;
            createAccountButton.Click += HandleCreateAccClick;
            
			UiHelper.AddViewWithMarginsInDp(ContentView, createAccountButton,
				200, ViewGroup.LayoutParams.WrapContent,
				13, GravityFlags.CenterHorizontal);
      	}

		/// <summary>
		/// Проверяет правильность адреса, если есть ошибки, выдает сообщение.
		/// </summary>
		/// <returns><c>true</c>, если мейл корректный, иначе <c>false</c></returns>
		private bool CheckMail()
		{
			// Emptiness is tested first, so a blank field gets the "not set" message rather than
			// the format error. Only text that passes FormatHelper.IsCorrectEmail clears the error
			// and returns true.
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
		/// Проверяет правильность пароля, если есть ошибки, выдает сообщение.
		/// </summary>
		/// <returns><c>true</c>, если пароль корректный, иначе <c>false</c></returns>
		private bool CheckPass()
		{
			// Only emptiness is checked locally, so any non-empty password passes. A password
			// problem can still come back from the server as InvalidPassword.
			if (string.IsNullOrEmpty(_passwordField.Text))
			{
				_passwordField.Error = ErrorEmptyPasswordMessage;
				return false;
			}

			_passwordField.Error = null;

			return true;
		}

		/// <summary>
		/// Hides the keyboard, then checks both fields. Because || short-circuits, a failing email
		/// skips CheckPass and leaves any password error as it was. On success it starts waiting
		/// and keeps the request handle.
		/// </summary>
		private void HandleCreateAccClick(object sender, EventArgs e)
		{
            // прячем клавиатуру
            UiHelper.HideKeyboard();

			// проверяем почту и пароль
			if (!CheckMail() || !CheckPass())
				return;

			StartWait(true);
            _requestHandle = VeltenexApplication.Logic.CommunicationController.RegisterUser(_emailField.Text, _passwordField.Text, HandleCreateAccResponse);
		}

		private void HandleCreateAccResponse(Response<Session> response, object state)
		{
			// Cleared first, so a later Cancel or Back does not abort a request that has already
			// answered.
			_requestHandle = null;

			// StopWait is posted before any error or navigation step, so the indicator is removed
			// on every branch.
			Post(StopWait);

			if (response.Error != null)
			{
				RegisterUserError error;
				// Matches the error string to a member name, e.g. "AlreadyRegistered" leads to the
				// login alert. A string that matches no name falls through to the generic
				// UnknownErrorMessage alert.
				if (Enum.TryParse(response.Error, out error))
				{
					var errorMessage = _errorMessages[error];
					// неправильный адрес мейла
					switch (error)
					{
						case RegisterUserError.InvalidEmail:
							Post(() => _emailField.Error = errorMessage);
							break;

						// неправильный пароль
						case RegisterUserError.InvalidPassword:
							Post(() => _passwordField.Error = errorMessage);
							break;

						// аккаунт уже создан
						case RegisterUserError.AlreadyRegistered:
							// Fills {0} with the current email text. SwitchToLogin is passed along
							// with the login button caption.
							Post(() =>
								AlertHelper.ShowAlert(string.Format(errorMessage, _emailField.Text), SwitchToLogin, AlertGoToLoginButton, AlreadyRegisteredAlertTitle));
							break;
					}
				}
				else
					AlertHelper.ShowAlertOnUiThread(UnknownErrorMessage);
			}
			else
			{
				// раз регистрация успешная, выходим
				VeltenexApplication.Logic.UserRegistered(response.Result.SessionKey);
				// Pops two views at once. SwitchToLogin pops only one.
				Post(() => VeltenexApplication.NavigationController.PopViews(2, true));
			}
		}

		private void SwitchToLogin()
		{
			// Pops only this screen, leaving the view beneath it on top.
			VeltenexApplication.NavigationController.PopView(true); // регистрация
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			// Reports the screen to analytics each time it is attached to a window.
			VeltenexApplication.Logic.AnalyticsController.TrackRegistrationScreen();
		}

        /// <summary>
        /// Cancel and Back take the same steps: base handling, aborting any pending registration
        /// and clearing its handle, then NavigateBack.
        /// </summary>
        protected override void OnLeftButtonClick()
        {
            base.OnLeftButtonClick();

            // отменяем запрос
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }

            NavigateBack();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();

            // отменяем запрос
            if (_requestHandle != null)
            {
                _requestHandle.Abort();
                _requestHandle = null;
            }

            NavigateBack();
        }

        public override CustomView.ViewState GetState()
        {
            State state = new State();

            state.Email = _emailField.Text;
            state.Password = _passwordField.Text;

            return state;
        }

        public override void SetState(CustomView.ViewState state)
        {
            // A direct cast, so a state of any other ViewState type throws InvalidCastException.
            State st = (State)state;
            _emailField.Text = st.Email;
            _passwordField.Text = st.Password;
        }
	}
}
