/*
 * Drives the running app through AppHarness as a user would, tapping and typing by the text or
 * number of lines in its textual screen dump. OpenDebugScreen reaches a debug screen through the
 * side menu, and Number turns a matching screen line into the index that Host.Type and Host.Tap
 * take. CrashReports recovers the JSON bodies posted to the crash endpoint from the in-process
 * server's log. The tests cover the debug screens, the analytics hits, posted fatal reports, and
 * how a screen chain and typed fields are saved at Stop and rebuilt at the next Start.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Veltenex.Tests
{
	/// <summary>Debug screens (J35), analytics (N6), crash reports (N7) and state save and restore (N8), run as a user does.</summary>
	[Collection("Android")]
	public class DebugStateTests
	{
		/// <summary>
		/// Every debug screen is reached the same way: choose a city, open the side menu through
		/// "Sandwich", then tap the title; the result is the screen after that last tap.
		/// </summary>
		static string OpenDebugScreen(AppHarness app, string title)
		{
			app.ChooseCity();
			app.Tap("Sandwich");
			return app.Tap(title);
		}

		// the number of the first numbered line on the screen that shows the text
		static int Number(string screen, string text)
		{
			var line = screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("[") && l.Contains(text));
			return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
		}

		// the JSON bodies posted to the crash-report endpoint, as the server printed them
		static JsonElement[] CrashReports(AppHarness app)
		{
			var lines = app.ServerLog.ToString().Split(Environment.NewLine);
			// After Skip(1), element i is lines[i + 1], so lines[i] is the line before it. Each
			// body kept is thus the line directly after a POST header for the crash endpoint, and
			// it must be a single line of JSON for Parse to succeed.
			return lines.Skip(1).Where((l, i) => lines[i] == "[bugs.example] POST /Error/Add-Json")
				.Select(l => JsonDocument.Parse(l).RootElement).ToArray();
		}

		[Fact]
		public void J35_AnalyticsDebug_SendsItsTestEventAndView()
		{
			using (var app = new AppHarness()) {
				OpenDebugScreen(app, "AnalyticsDebug");
				app.Tap("TrackEvent");
				app.Tap("TrackView");

				var hits = (string)app.Host.Analytics();
				Assert.Contains("event: category \"Стандартная категория\", action \"Тестовое событие\", label \"Стандартный ярлык\"", hits);
				Assert.Contains("view: screen \"Форма отладки аналитики\"", hits);
			}
		}

		[Fact]
		public void J35_CommunicationDebug_SendsTheTestRequest()
		{
			using (var app = new AppHarness()) {
				var screen = OpenDebugScreen(app, "CommunicationDebug");
				Assert.Contains("Server URL: " + app.Server.Url, screen);

				screen = app.Tap("Send Test Request");

				Assert.Contains("[api] TestRequest -> ok", app.ServerLog.ToString());
				Assert.DoesNotContain("Ожидание ответа", screen);
			}
		}

		[Fact]
		public void J35_CommunicationDebug_ChangeServer_AsksForARestart_AndTheNextStartUsesTheNewAddress()
		{
			using (var app = new AppHarness()) {
				var screen = OpenDebugScreen(app, "CommunicationDebug");
				// Swapping the host name gives a different address that still reaches the same
				// server, so the new URL can be told apart from the old one while requests keep
				// working.
				var url = app.Server.Url.Replace("127.0.0.1", "localhost");
				app.Host.Type(Number(screen, "edit \"http"), url);

				screen = app.Tap("Change Server");
				Assert.Contains("Адрес сервера был изменён, необходим перезапуск приложения.", screen);
				Assert.Contains("Server URL: " + url, screen);
				// the old server's session and city went with the cleared settings
				dynamic logic = ((object)app.Host.Activity).GetType().Assembly.GetType("Veltenex.Client.Android.Phone.VeltenexApplication").GetProperty("Logic").GetValue(null);
				Assert.Null(logic.SettingsRepository.SessionKey);
				Assert.Null(logic.SettingsRepository.UserRegionId);
				app.Tap("Закрыть");
				Assert.Contains("kill-process", (string)app.Host.Intents());

				// the process is gone (it saved no state); the app is started again without a server address
				app.Start(setServer: false);
				screen = OpenDebugScreen(app, "CommunicationDebug");
				Assert.Contains("Server URL: " + url, screen);
			}
		}

		[Fact]
		public void J35_LoggingDebug_WritesItsItems_AndPostsTheFatalOne()
		{
			using (var app = new AppHarness()) {
				OpenDebugScreen(app, "LoggingDebug");
				app.Tap("Debug");
				app.Tap("Error");
				var screen = app.Tap("Exception");

				Assert.Contains("[Debug: ", screen);
				Assert.Contains("Test debug log.", screen);
				Assert.Contains("Test error log.", screen);
				// Only the Exception item is posted; the Debug and Error items appear in the
				// on-screen log but add no crash report.
				var report = Assert.Single(CrashReports(app));
				Assert.Equal("Fatal", report.GetProperty("Level").GetString());
				Assert.Equal("Exception", report.GetProperty("Tag").GetString());
				Assert.Equal("System.Exception: Test exception.", report.GetProperty("Text").GetString());
			}
		}

		[Fact]
		public void J35_ProtocolDebug_SendsTheChosenMethodsTemplate_AndShowsTheFormattedResponse()
		{
			using (var app = new AppHarness()) {
				OpenDebugScreen(app, "ProtocolDebug");
				app.Tap("GetSessionForDevice");
				var screen = app.Tap("GetRegions");
				// The screen is read after the second choice, so the template in the edit field is
				// GetRegions', not GetSessionForDevice's.
				Assert.Contains("edit \"{ / \t / }\"", screen);
				Assert.Contains("[x] Authorized", app.Tap("Not authorized"));

				screen = app.Tap("Send");

				Assert.Contains("[api] GetRegions -> ok", app.ServerLog.ToString());
				// The formatted response indents with tabs, so a name four levels deep starts with
				// four tabs.
				Assert.Contains("\t\t\t\t\"Name\": \"Москва\",", screen);
			}
		}

		[Fact]
		public void N6_ScreensAndBusinessEventsReachTheTracker_WithTheirCustomDimensions()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Tap("Sandwich");
				var screen = app.Tap("Вход");
				app.Host.Type(Number(screen, "hint: Электронная почта"), "test@example.com");
				app.Host.Type(Number(screen, "hint: Пароль"), "qwerty123");
				app.Tap("Войти");
				app.Tap("Товар дня");

				var hits = ((string)app.Host.Analytics()).Split('\n');
				Assert.Contains("view: screen \"Форма №5. Акции\"", hits);
				// The product event's custom dimension 3 is only required to be digits, so any
				// product from the server's data matches; dimensions 4 and 5 must be null.
				Assert.Contains(hits, h => Regex.IsMatch(h, "^event: category \"Стандартная категория\", action \"Форма №10.3 Товара\", label \"Стандартный ярлык\"; custom 3=\"\\d+\", 4=null, 5=null$"));
				Assert.Contains("view: screen \"Форма №10.3 Товара\"", hits);
				Assert.Contains("event: category \"Стандартная категория\", action \"Вход пользователя\", label \"Стандартный ярлык\"", hits);
			}
		}

		[Fact]
		public void N7_AnUnhandledExceptionIsPostedAsAFatalItem()
		{
			using (var app = new AppHarness()) {
				OpenDebugScreen(app, "LoggingDebug");

				app.Host.Tap("Crash");

				Assert.Equal("Test crash.", ((Exception)app.Host.Errors[0]).Message);
				app.Host.Errors.Clear();
				// Last rather than Single: the report of the crash is the newest one posted.
				var report = CrashReports(app).Last();
				Assert.Equal("Fatal", report.GetProperty("Level").GetString());
				Assert.Equal("UnhandledExceptions", report.GetProperty("SourceTypeName").GetString());
				// The text holds the stack trace after the exception line, so only its start is
				// compared.
				Assert.StartsWith("System.Exception: Test crash.\n   at ", report.GetProperty("Text").GetString());
			}
		}

		[Fact]
		public void N8_StopSavesTheScreenChain_AndTheNextStartRestoresIt()
		{
			using (var app = new AppHarness()) {
				// Stopping before any city is chosen brings the city chooser back at the next
				// start.
				app.Host.Stop();
				Assert.Contains("Выберите город", app.Start());
				app.ChooseCity();
				// a restored promotion's product screen is saved again at the next stop
				app.Tap("Новинки");
				app.Host.Stop();
				app.Start();
				// A second stop and start after the restore checks that the restored product
				// screen is itself saved again.
				app.Host.Stop();
				Assert.Contains("Купить", app.Start());
				// Back and Wait leave the restored product screen before the catalogue is
				// navigated afresh.
				app.Host.Back();
				app.Wait();

				app.Host.Tap("action_bar_home");
				app.Tap("Каталог");
				app.Tap("Телефоны");
				app.Tap("Смартфоны");
				app.Tap("Orion X5");

				// Stopping four levels into the catalogue: the restart must rebuild both the
				// product screen and the list behind it, which Back then shows.
				app.Host.Stop();
				var screen = app.Start();

				Assert.Contains("arrow_left", screen);
				Assert.Contains("О товаре", screen);
				Assert.Contains("Orion Смартфон Orion X5", screen);
				app.Host.Back();
				screen = app.Wait();
				Assert.Contains("Смартфоны", screen);
				Assert.Contains("Vega Смартфон Vega One 128 ГБ", screen);

				// the basket, with the contact fields typed in
				app.Host.Tap("Orion X5");
				app.Tap("Купить");
				app.Tap("Добавить в корзину");
				screen = app.Tap("Да");
				app.Host.Type(Number(screen, "hint: Имя и Фамилия"), "Иван Петров");
				app.Host.Type(Number(screen, "hint: Электронная почта"), "ivan@example.com");
				// Stopped while the basket's contact fields hold typed text that was never
				// submitted.
				app.Host.Stop();
				screen = app.Start();

				Assert.Contains("Корзина", screen);
				Assert.Contains("Orion Смартфон Orion X5", screen);
				Assert.Contains("edit \"Иван Петров\"", screen);
				Assert.Contains("edit \"ivan@example.com\"", screen);
			}
		}
	}
}
