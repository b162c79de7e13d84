/*
 * Debug screen for switching the server address and sending a test request. The label shows the
 * address stored in settings. The three preset buttons only fill the text field, and nothing is
 * stored until Change Server writes the field to settings, refreshes the label and shows an alert
 * that ends the process. The test request button opens a progress dialog, and closing that dialog,
 * whether by the reply or by the user, aborts the request handle. One shared instance is built on
 * first use and reused.
 */
namespace Veltenex.Client.Android.Phone.Screens.DebugScreens
{
	using global::Android.App;
	using global::Android.Content;
	using global::Android.OS;
	using global::Android.Text;
	using global::Android.Views;
	using global::Android.Widget;

	using Veltenex.Client.Android.Helpers;
	using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;

	public class CommunicationDebugView : CustomScreenView
	{
		#region Fields

		/// <summary>
		/// Created on first use of the type; the private constructor keeps this the only instance,
		/// so typed text and labels persist between visits.
		/// </summary>
		public static CommunicationDebugView Instance = new CommunicationDebugView();

		private const string ScreenTitle = "CommunicationDebug";

		private const string ServerUrlLabelText = "Server URL: ";

		private const string TestRequestParameter = "Value";

		private const string NornevanServerButtonTitle = "New Nornevan Server";

		private const string NornevanServerUrl = "http://api.new-test-server.example/";

		private const string NornevanOldServerButtonTitle = "Old Nornevan Server";

		private const string NornevanOldServerUrl = "http://api.old-test-server.example/";

		private const string CalvalinServerButtonTitle = "Calvalin Server";

		private const string CalvalinServerUrl = "http://rpc.dev-server.example/json-rpc?workspace=default";

		private const string ChangeServerButtonTitle = "Change Server";

		private const string ChangeServerAlertViewTitle = "Перезапустите приложение";

		private const string ChangeServerAlertViewMessage = "Адрес сервера был изменён, необходим перезапуск приложения.";

		private const string SendTestRequestButtonTitle = "Send Test Request";

		private const string ProgressAlertViewTitle = "Ожидание ответа";

		private const string ProgressAlertViewMessage = "Асинхронный тестовый запрос отправлен из потока графического пользовательского интерфейса.";

		private const string ProgressAlertViewCancelButtonTitle = "Прервать";

		/// <summary>
		/// Kept as a field so Change Server can refresh it after writing the new address.
		/// </summary>
		private TextView _serverUrlLabel;

		/// <summary>
		/// Wraps the single-line label so a long address can be scrolled sideways instead of
		/// wrapping.
		/// </summary>
		private HorizontalScrollView _serverUrlScrollView;

		private Button _nornevanServerButton;

		private Button _nornevanOldServerButton;

		private Button _calvalinServerButton;

		/// <summary>
		/// Starts with the stored address; the preset buttons overwrite it and Change Server reads
		/// it.
		/// </summary>
		private EditText _serverUrlTextField;

		private Button _changeServerButton;

		private Button _sendTestRequestButton;

		#endregion

		#region .ctor

		private CommunicationDebugView()
			: base(LeftButtonTypes.Cancel, false)
		{
			Title = ScreenTitle;

			_serverUrlScrollView = new HorizontalScrollView(Context);
			ContentView.AddView(_serverUrlScrollView);

			_serverUrlLabel = new TextView(Context);
			_serverUrlLabel.Text = ServerUrlLabelText + VeltenexApplication.Logic.SettingsRepository.ServerUrl;
			_serverUrlLabel.SetSingleLine();
			_serverUrlScrollView.AddView(_serverUrlLabel);

			_nornevanServerButton = new Button(Context);
			_nornevanServerButton.Text = NornevanServerButtonTitle;
			// The handler uses _serverUrlTextField, which is assigned further down; that works
			// because the lambda runs only on a click, after the constructor has finished.
			_nornevanServerButton.Click += (sender, e) => { _serverUrlTextField.Text = NornevanServerUrl; };
			ContentView.AddView(_nornevanServerButton);

			_nornevanOldServerButton = new Button(Context);
			_nornevanOldServerButton.Text = NornevanOldServerButtonTitle;
			_nornevanOldServerButton.Click += (sender, e) => { _serverUrlTextField.Text = NornevanOldServerUrl; };
			ContentView.AddView(_nornevanOldServerButton);

			_calvalinServerButton = new Button(Context);
			_calvalinServerButton.Text = CalvalinServerButtonTitle;
			_calvalinServerButton.Click += (sender, e) => { _serverUrlTextField.Text = CalvalinServerUrl; };
			ContentView.AddView(_calvalinServerButton);

			_serverUrlTextField = new EditText(Context);
			_serverUrlTextField.Text = VeltenexApplication.Logic.SettingsRepository.ServerUrl;
			_serverUrlTextField.SetSingleLine();
			ContentView.AddView(_serverUrlTextField);

			_changeServerButton = new Button(Context);
			_changeServerButton.Text = ChangeServerButtonTitle;
			_changeServerButton.Click += (sender, e) =>
			                             {
				                             // The typed text is stored as given, and the label is
				                             // then re-read from settings so it shows the stored
				                             // value.
				                             VeltenexApplication.Logic.SettingsRepository.ServerUrl = _serverUrlTextField.Text;
				                             _serverUrlLabel.Text = ServerUrlLabelText + VeltenexApplication.Logic.SettingsRepository.ServerUrl;

				                             // The alert's action kills the app's own process, so
				                             // the app has to be started again after the address
				                             // changes.
				                             AlertHelper.ShowAlert(
					                             ChangeServerAlertViewMessage,
					                             () => { Process.KillProcess(Process.MyPid()); },
					                             "Закрыть",
					                             ChangeServerAlertViewTitle);
			                             };

			ContentView.AddView(_changeServerButton);

			_sendTestRequestButton = new Button(Context);
			_sendTestRequestButton.Text = SendTestRequestButtonTitle;
			_sendTestRequestButton.Click += (sender, e) =>
			                                {
				                                // Prepare and run asynchronous request from UI thread
				                                var progressAlertView = new ProgressDialog(UiHelper.CurrentActivity);
				                                progressAlertView.SetTitle(ProgressAlertViewTitle);
				                                progressAlertView.SetMessage(ProgressAlertViewMessage);
				                                progressAlertView.SetCancelable(true);
				                                // The empty listener is enough because an alert
				                                // dialog button closes the dialog after its click.
				                                progressAlertView.SetButton(ProgressAlertViewCancelButtonTitle, (a, b) => { });

				                                // The completion callback ignores the reply and
				                                // status and only dismisses the dialog.
				                                var asyncHandle =
					                                VeltenexApplication.Logic.CommunicationController.TestRequest(
						                                TestRequestParameter,
						                                (r, s) => { progressAlertView.Dismiss(); });

				                                // Ask for cancelling on main UI thread
				                                progressAlertView.DismissEvent += (s, ev) => { asyncHandle.Abort(); };

				                                // Closing the dialog through the reply callback, the
				                                // cancel button or the back key (it is cancelable)
				                                // raises DismissEvent, so Abort is also called after
				                                // a normal reply.
				                                progressAlertView.Show();
			                                };

			ContentView.AddView(_sendTestRequestButton);
		}

		#endregion

		#region CustomScreenView handlers

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();
			// Both the Cancel button and the back key run the base handler first and then leave
			// the screen.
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
