/*
 * Runs a social-network login inside a WebView. The constructor clears cookies, builds the WebView
 * with a client that watches navigation, and asks GetSocialEntryPoint for a start URL, which OnUrl
 * loads. Whenever a page starts loading, the client looks for a social token in the URL. If it
 * finds one, it exchanges the token through GetSocialSession, whose callback stores the session
 * key and pops two views. _requestHandle holds the most recent pending request so Cancel and Back
 * can abort it.
 */
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Android.Phone.Screens.Auth
{
	public class SocialLoginView : CustomScreenView
	{
		#region Constants
		private const string AuthErrorInvalidTokenMessage = "Авторизация не удалась: неверный токен";
		private const string AuthErrorNoUrlMessage = "Не удалось получить URL авторизации для социальной сети {0}";
		#endregion

		#region Fields
		WebView _webView;
		IRequestAsyncHandle _requestHandle;
		string _network;

		/// <summary>
		/// Captures the word characters after "social=" in a blank.html fragment. For
		/// ".../blank.html#social=abc123&amp;x=1", group 1 is "abc123", because the capture stops
		/// at the first non-word character.
		/// </summary>
		static Regex _tokenExtractor = new Regex(@".*/blank.html#social=(\w+).*");
		#endregion

		public SocialLoginView(string network, string title)
			: base(LeftButtonTypes.Cancel)
		{
			Title = title;
			_network = network;

			// All cookies are removed before the WebView is created, so the login page does not
			// start from stored cookies.
			CookieSyncManager.CreateInstance(UiHelper.CurrentActivity);
			CookieManager.Instance.RemoveAllCookie();

			_webView = new WebView(UiHelper.CurrentActivity);
			_webView.Settings.JavaScriptEnabled = true;
			_webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
			_webView.Settings.SetSupportMultipleWindows(false);
			_webView.SetWebViewClient(new MyWebViewClient(this));
			_webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;

			ContentView.AddView(_webView, ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.FillParent);

			// This wait covers the entry-point request; the client's OnPageFinished later stops
			// it.
			StartWait(false);
			_requestHandle = VeltenexApplication.Logic.CommunicationController.GetSocialEntryPoint(_network, OnUrl);
		}

		private void OnSocialSession(Response<Session> response, object state)
		{
			_requestHandle = null;

			// On success the same key goes to UserLoggedIn and to SettingsRepository. A null
			// Result shows the invalid-token alert and then goes back.
			if (response.Result != null)
				Post(() =>
				{
					VeltenexApplication.Logic.UserLoggedIn(response.Result.SessionKey);
					VeltenexApplication.Logic.SettingsRepository.SessionKey = response.Result.SessionKey;
					// logged in - proceed
					VeltenexApplication.NavigationController.PopViews(2, true);
				});
			else
				AlertHelper.ShowAlertOnUiThread(AuthErrorInvalidTokenMessage, NavigateBack);
		}

		private void OnUrl(Response<SocialEntryPoint> response, object state)
		{
			_requestHandle = null;

			if (response.Result != null)
				Post(() => _webView.LoadUrl(response.Result.URL));
			else
				AlertHelper.ShowAlertOnUiThread(string.Format(AuthErrorNoUrlMessage, _network), NavigateBack);
		}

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

		class MyWebViewClient : WebViewClient
		{
			SocialLoginView _socialLoginView;

			public MyWebViewClient(SocialLoginView socialLoginView)
			{
				_socialLoginView = socialLoginView;
			}

			public override void OnPageFinished(WebView view, string url)
			{
				base.OnPageFinished(view, url);
				_socialLoginView.StopWait();
			}

			public override void OnPageStarted(WebView view, string url, Bitmap favicon)
			{
				_socialLoginView.StartWait(false);

				// Every page start shows the wait indicator. A URL carrying the token is not
				// passed to the base handler; instead it starts the session request, which
				// replaces the view's _requestHandle.
				var m = _tokenExtractor.Match(url);

				if (m.Success)
				{
					string token = m.Groups[1].Value;
					_socialLoginView._requestHandle = VeltenexApplication.Logic.CommunicationController.GetSocialSession(token, _socialLoginView.OnSocialSession);
				}
				else
					base.OnPageStarted(view, url, favicon);
			}
		}
	}
}
