/*
 * Debug screen for sending a hand-written request for any protocol method and showing the reply as
 * formatted JSON. Picking a method from the drop-down sets the label, and the label text is parsed
 * back to the method whenever one is needed, so the label is the only record of the choice. On
 * Send, the authorization type in settings is swapped for the one chosen by the toggle, the
 * request starts, and a progress dialog appears. The reply handler and the dialog's dismissal both
 * put the saved type back. The saved type and the current dialog are the state these steps share.
 */
namespace Veltenex.Client.Android.Phone.Screens.DebugScreens
{
	using System;
	using System.Linq;

	using global::Android.App;
	using global::Android.Content;
	using global::Android.Views;
	using global::Android.Widget;

	using RestSharp.Serializers;

	using Veltenex.Client.Android.Helpers;
	using Veltenex.Client.Android.Phone.Controls;
	using Veltenex.Client.Common.Helpers;
	using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
	using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;

	using ViewGroup = global::Android.Views.ViewGroup;

	public class ProtocolDebugView : CustomScreenView
	{
		#region Fields

		public static ProtocolDebugView Instance = new ProtocolDebugView();

		private const string MethodLabelText = "Method:";

		private const string AuthorizationLabelText = "Authorization:";

		private const string RequestParametersLabelText = "Request Parameters:";

		private const string SendButtonTitle = "Send";

		private const string ResponseBodyLabelText = "Response Body:";

		private const string ProgressAlertViewTitle = "Ожидание ответа";

		private const string ProgressAlertViewMessage = "Ожидание ответа от сервера.";

		private const string ProgressAlertViewCancelButtonTitle = "Прервать";

		/// <summary>
		/// Shown when turning the reply into text throws NullReferenceException, so the field still
		/// holds a JSON-shaped object.
		/// </summary>
		private const string EmptyResponse = "{\n\t\n}";

		private RestSharp.Serializers.JsonSerializer _jsonSerializer;

		/// <summary>
		/// Setting value saved by ReplaceAuthorizationType before a send and written back by
		/// RestoreAuthorizationType; it is a single slot, so it holds the value from the latest
		/// send.
		/// </summary>
		private AuthorizationType _originalAuthorizationType;

		private TextView _methodsChooser;

		private ToggleButton _authSwitcher;

		private EditText _requestField;

		private TextView _responseField;

		/// <summary>
		/// Replaced on every send; HandleResponse dismisses whichever dialog is stored here when it
		/// runs.
		/// </summary>
		private ProgressDialog _progressAlertView;

		#endregion

		#region .ctor

		private ProtocolDebugView()
			: base(LeftButtonTypes.Cancel, true)
		{
			Title = "ProtocolDebug";

			_jsonSerializer = new JsonSerializer();

			var methodLabel = new TextView(Context) { Text = MethodLabelText };
			UiHelper.AddViewWithMarginsInDp(ContentView, methodLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 0);

			_methodsChooser = new TextView(Context);
			_methodsChooser.Click += (sender, e) =>
			                         {
				                         // The list shows every ProtocolMethod name in declaration
				                         // order, and the picked index goes to
				                         // LoadRequestParametersTemplate, which indexes the same
				                         // name array.
				                         var dropDownList = new DropDownList(
					                         Context,
					                         Enum.GetNames(typeof(ProtocolMethod)).ToList(),
					                         LoadRequestParametersTemplate) { Anchor = _methodsChooser, HorizontalOffset = UiHelper.DpToPixels(-5) };

				                         dropDownList.Show();
			                         };

			_methodsChooser.SetBackgroundResource(Resource.Drawable.Background__SelectableSquare);
			UiHelper.SetPaddingInDp(_methodsChooser, 5, 0, 10, 4);
			// Starts on the first method name, but the request field stays empty until a method is
			// picked from the list.
			_methodsChooser.Text = Enum.GetNames(typeof(ProtocolMethod)).First();
			UiHelper.AddViewWithMarginsInDp(ContentView, _methodsChooser, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 5);

			_authSwitcher = new ToggleButton(Context);
			_authSwitcher.TextOn = "Authorized";
			_authSwitcher.TextOff = "Not authorized";
			// Unchecked means a send uses AuthorizationType.Device, checked means
			// AuthorizationType.User.
			_authSwitcher.Checked = false;
			UiHelper.AddViewWithMarginsInDp(ContentView, _authSwitcher, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 5);

			var requestParametersLabel = new TextView(Context) { Text = RequestParametersLabelText };
			UiHelper.AddViewWithMarginsInDp(ContentView, requestParametersLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 0);

			_requestField = new EditText(Context);
			UiHelper.AddViewWithMarginsInDp(ContentView, _requestField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 5);

			var submitButton = new Button(Context);
			submitButton.Text = SendButtonTitle;
			submitButton.Click += (sender, e) =>
			                      {
				                      // Queues the swap of the authorization setting on the UI
				                      // thread; the reply and the dialog's dismissal each queue
				                      // the restore later.
				                      ReplaceAuthorizationType();

				                      // The typed JSON is shrunk before sending, and the method
				                      // comes from parsing the label text.
				                      var asyncHandle = VeltenexApplication.Logic.CommunicationController.ExecuteDebugRequest(
					                      GetSelectedMethod(),
					                      JsonHelper.ShrinkJson(_requestField.Text),
					                      HandleResponse);

				                      // Ask for aborting on UI thread
				                      _progressAlertView = new ProgressDialog(UiHelper.CurrentActivity);
				                      // The dialog is created after the request has started; its
				                      // dismiss handler captures the handle returned above.
				                      _progressAlertView.SetTitle(ProgressAlertViewTitle);
				                      _progressAlertView.SetMessage(ProgressAlertViewMessage);
				                      _progressAlertView.SetCancelable(true);
				                      // The empty listener is enough because an alert dialog
				                      // button closes the dialog, which runs the dismiss handler
				                      // that aborts the request and restores the setting.
				                      _progressAlertView.SetButton(ProgressAlertViewCancelButtonTitle, (a, b) => { });
				                      _progressAlertView.DismissEvent += (s, ev) =>
				                                                         {
					                                                         asyncHandle.Abort();
					                                                         RestoreAuthorizationType();
				                                                         };

				                      _progressAlertView.Show();
			                      };

			UiHelper.AddViewWithMarginsInDp(ContentView, submitButton, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 0);

			var responseBodyLabel = new TextView(Context) { Text = ResponseBodyLabelText };
			UiHelper.AddViewWithMarginsInDp(ContentView, responseBodyLabel, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 0);

			_responseField = new TextView(Context);
			UiHelper.AddViewWithMarginsInDp(ContentView, _responseField, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 10, 5);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Called by the communication controller with the reply object, and all its work,
		/// including view updates, is posted to the UI thread. The reply is serialized with
		/// RestSharp's JsonSerializer and then pretty-printed by JsonHelper.
		/// </summary>
		private void HandleResponse(object response)
		{
			UiHelper.RunOnUiThread(() =>
			                       {
				                       RestoreAuthorizationType();

				                       try
				                       {
					                       _responseField.Text = JsonHelper.FormatJson(_jsonSerializer.Serialize(response));
				                       }
				                       catch (NullReferenceException)
				                       {
					                       _responseField.Text = EmptyResponse;
				                       }

				                       // Dismissing raises DismissEvent, which aborts the handle
				                       // and calls RestoreAuthorizationType again.
				                       _progressAlertView.Dismiss();
			                       });
		}

		/// <summary>
		/// Receives the index chosen in the drop-down. For example, index 0 sets the label to the
		/// first ProtocolMethod name, and GetSelectedMethod then parses it back to that member to
		/// fetch its parameter template.
		/// </summary>
		private void LoadRequestParametersTemplate(int index)
		{
			// The label must be set first, because GetSelectedMethod on the next line reads it.
			_methodsChooser.Text = Enum.GetNames(typeof(ProtocolMethod))[index];
			_requestField.Text =
				JsonHelper.FormatJson(VeltenexApplication.Logic.CommunicationController.GetRequestParametersTemplate(GetSelectedMethod()));
			// Clears the previous reply so it is not read as belonging to the newly chosen method.
			_responseField.Text = string.Empty;
		}

		/// <summary>
		/// Records the current setting and then writes User if the toggle is checked, otherwise
		/// Device.
		/// </summary>
		private void ReplaceAuthorizationType()
		{
			UiHelper.RunOnUiThread(() =>
			                       {
				                       _originalAuthorizationType = VeltenexApplication.Logic.SettingsRepository.AuthorizationType;
				                       VeltenexApplication.Logic.SettingsRepository.AuthorizationType = _authSwitcher.Checked
					                                                                                       ? AuthorizationType.User
					                                                                                       : AuthorizationType.Device;
			                       });
		}

		private void RestoreAuthorizationType()
		{
			UiHelper.RunOnUiThread(() =>
			                       {
				                       // the reply and the dismiss both restore: the second finds the original in place and keeps the switch
				                       if (VeltenexApplication.Logic.SettingsRepository.AuthorizationType == _originalAuthorizationType)
					                       return;
				                       // The toggle is set to show whether the swapped-in type was
				                       // User before the saved type is written back.
				                       _authSwitcher.Checked = VeltenexApplication.Logic.SettingsRepository.AuthorizationType
				                                               == AuthorizationType.User;
				                       VeltenexApplication.Logic.SettingsRepository.AuthorizationType = _originalAuthorizationType;
			                       });
		}

		/// <summary>
		/// The label only ever holds names taken from Enum.GetNames of ProtocolMethod, so the parse
		/// finds a member; any other text would make Enum.Parse throw.
		/// </summary>
		private ProtocolMethod GetSelectedMethod()
		{
			var methodName = _methodsChooser.Text;
			return (ProtocolMethod)Enum.Parse(typeof(ProtocolMethod), methodName);
		}

		#endregion

		#region CustomScreenView handlers

		protected override void OnLeftButtonClick()
		{
			// Cancel and the back key both run the base handler and then leave the screen.
			base.OnLeftButtonClick();
			NavigateBack();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			NavigateBack();
		}

		#endregion
	}
}
