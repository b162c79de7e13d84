/*
 * Drives log-in, social log-in, registration, password reset by SMS code and log-out through
 * AppHarness, with a fresh app and server in each test. Views are reached by the number the screen
 * text shows in brackets: Number finds the first numbered line that contains a text, Type writes
 * into that view, and the server's log shows which requests went out and in what order.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Veltenex.Tests
{
	// J28-J32: log in, social log in, register, password reset by SMS code, log out; RootActivity run by the
	// launcher's Host against the in-process server.
	[Collection("Android")]
	public class AuthJobsTests
	{
		/// <summary>
		/// Numbered lines start, after indentation, with "[n]"; the text between the brackets is
		/// parsed, so "[4] edit hint: Пароль" gives 4. First throws when no line matches, which
		/// fails the test.
		/// </summary>
		static int Number(string screen, string text)
		{
			var line = screen.Split('\n').Select(l => l.TrimStart()).First(l => l.StartsWith("[") && l.Contains(text));
			return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
		}

		/// <summary>Types into the first numbered field whose line shows the text (its hint, or its content).</summary>
		static string Type(AppHarness app, string field, string text)
		{
			app.Host.Type(Number((string)app.Host.Screen(), field), text);
			return (string)app.Host.Screen();
		}

		/// <summary>
		/// The first-run city choice comes before everything else, so it is made first; the menu
		/// then opens the log-in screen.
		/// </summary>
		static string OpenLogin(AppHarness app)
		{
			app.ChooseCity();
			app.Tap("Sandwich");
			return app.Tap("Вход");
		}

		static string LogIn(AppHarness app, string email, string password)
		{
			Type(app, "Электронная почта", email);
			Type(app, "hint: Пароль", password);
			return app.Tap("Войти");
		}

		/// <summary>
		/// Opens the menu, reads it and closes it with Back; the text is cut before the "== screen
		/// ==" marker so only the menu is returned, not the screen beneath it.
		/// </summary>
		static string MainMenu(AppHarness app)
		{
			var screen = app.Tap("Sandwich");
			app.Host.Back();
			app.Wait();
			return screen.Substring(0, screen.IndexOf("== screen =="));
		}

		[Fact]
		public void J28_LogIn_FieldsAreCheckedWrongPasswordShowsItsMessageThenTheUserIsInTheSidebar()
		{
			using (var app = new AppHarness())
			{
				OpenLogin(app);
				// The email field is tapped and left empty while the password field is used; its
				// error then shows before any submit.
				app.Host.Tap(Number((string)app.Host.Screen(), "Электронная почта"));
				Assert.Contains("error: Не задана электронная почта", Type(app, "hint: Пароль", "x"));
				Type(app, "Электронная почта", "anna@mail");
				Assert.Contains("error: Некорректный адрес", Type(app, "hint: Пароль", ""));
				var screen = app.Tap("Войти");
				Assert.Contains("error: Не задан пароль", screen);
				Assert.Contains("error: Некорректный адрес", screen);
				// The invalid fields stop the log-in in the app: no GetSessionForUser request
				// reaches the server.
				Assert.DoesNotContain("GetSessionForUser", app.ServerLog.ToString());

				screen = LogIn(app, "test@example.com", "wrong");
				Assert.Contains("error: Неверный пароль или адрес", screen);

				screen = LogIn(app, "test@example.com", "qwerty123");
				Assert.DoesNotContain("Войти", screen);
				var log = app.ServerLog.ToString();
				// A successful log-in drops the device session, and user info is asked for again
				// after the user session was granted, as the part of the log after
				// GetSessionForUser shows.
				Assert.Contains("DropSession -> ok", log);
				Assert.Contains("GetUserInfo -> ok", log.Substring(log.IndexOf("GetSessionForUser -> ok")));
				Assert.Contains("Петрова Анна", app.Tap("action_bar_home"));
				app.Tap("action_bar_home");
				Assert.Contains("Выход", MainMenu(app));
			}
		}

		[Fact]
		public void J29_SocialLogIn_FollowsTheNetworkPageToTheTokenAndLogsIn()
		{
			using (var app = new AppHarness())
			{
				OpenLogin(app);
				var screen = app.Tap("login_btn_fb_selector");
				Assert.Contains("Акции", screen);
				Assert.Contains("GetSocialSession -> ok", app.ServerLog.ToString());
				Assert.Contains("facebook.user@social.example", app.Tap("action_bar_home"));
			}
		}

		[Fact]
		public void J30_Register_ServerErrorsShowTheirMessagesAndANewAccountLogsIn()
		{
			using (var app = new AppHarness())
			{
				OpenLogin(app);
				app.Tap("Зарегистрироваться");
				Type(app, "Электронная почта", "test@example.com");
				Type(app, "hint: Пароль", "123");
				Assert.Contains("error: Некорректный пароль", app.Tap("Создать аккаунт"));

				Type(app, "hint: Пароль", "secret77");
				var screen = app.Tap("Создать аккаунт");
				Assert.Contains("Для почты test@example.com уже создан аккаунт. Попробуйте войти.", screen);
				Assert.Contains("Войти с аккаунтом", app.Tap("Войти"));

				app.Tap("Зарегистрироваться");
				Type(app, "Электронная почта", "oleg@example.com");
				Type(app, "hint: Пароль", "secret77");
				screen = app.Tap("Создать аккаунт");
				Assert.DoesNotContain("Регистрация", screen);
				Assert.Contains("RegisterUser -> ok", app.ServerLog.ToString());
				Assert.Contains("oleg@example.com", app.Tap("action_bar_home"));
			}
		}

		[Fact]
		public void J31_PasswordReset_WrongCodeShowsItsMessageTheSmsCodeLogsInAndTheNewPasswordWorks()
		{
			using (var app = new AppHarness())
			{
				OpenLogin(app);
				Type(app, "Электронная почта", "test@example.com");
				app.Tap("login_btn_q_selector");
				app.Tap("Отправить");
				// The server writes the SMS code into its log on an "[sms] ...: digits" line; the
				// test reads the code from there to enter it.
				var code = Regex.Match(app.ServerLog.ToString(), @"\[sms\] .*: (\d+)").Groups[1].Value;

				// A one-digit code is entered first and must be refused with its message before
				// the real code is tried.
				Type(app, "edit", "1");
				Assert.Contains("Указан неверный код", app.Tap("Отправить"));
				app.Tap("Закрыть");
				Type(app, "edit", code);
				var screen = app.Tap("Отправить");
				Assert.Contains("Введите новый пароль", screen);
				Type(app, "edit", "newpass99");
				Assert.Contains("Пароль был успешно изменен", app.Tap("Изменить"));
				Assert.DoesNotContain("Войти", app.Tap("Закрыть"));
				Assert.Contains("Выход", app.Tap("Sandwich"));
				app.Tap("Выход");
				app.Tap("Sandwich");
				app.Tap("Вход");
				Assert.DoesNotContain("Войти", LogIn(app, "test@example.com", "newpass99"));
			}
		}

		[Fact]
		public void J31_ResetErrorCodeShowsItsMessageAndTheEmailStepAgain()
		{
			using (var app = new AppHarness())
			{
				OpenLogin(app);
				Type(app, "Электронная почта", "nophone@example.com");
				app.Tap("login_btn_q_selector");
				var screen = app.Tap("Отправить");
				Assert.Contains("У найденного аккаунта не указан номер телефона", screen);
				screen = app.Tap("Закрыть");
				Assert.Contains("Введите электронную почту", screen);
				// After the error the email step comes back with the address the user entered
				// still in its field.
				Assert.Contains("edit \"nophone@example.com\"", screen);
			}
		}

		[Fact]
		public void J32_LogOut_DropsTheSessionGetsANewDeviceSessionAndTheMenuSaysLogInAgain()
		{
			using (var app = new AppHarness())
			{
				OpenLogin(app);
				LogIn(app, "nophone@example.com", "qwerty123");
				// Only the log written after this point is examined, so requests made during the
				// log-in itself are not counted.
				var logged = app.ServerLog.ToString().Length;
				app.Tap("Sandwich");
				app.Tap("Выход");
				var log = app.ServerLog.ToString().Substring(logged);
				Assert.Contains("DropSession -> ok", log);
				Assert.Contains("GetSessionForDevice -> ok", log);
				var sidebar = app.Tap("action_bar_home");
				Assert.Contains("Адреса магазинов", sidebar);
				Assert.DoesNotContain("Смирнов Олег", sidebar);
				app.Tap("action_bar_home");
				Assert.Contains("Вход", MainMenu(app));
			}
		}
	}
}
