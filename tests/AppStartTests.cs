/*
 * Checks the app's first and second starts through AppHarness, with a fresh server, data folder
 * and app for each test, and reads the screen as text after each Tap or Wait. The tests cover the
 * order of the session and user-info requests, the first-run city choice and its saving across a
 * restart, a location fix, Back on that screen, and the sidebar's main rows.
 */
using System;
using Xunit;

namespace Veltenex.Tests
{
	// N1, J1, J2 and the second start: RootActivity run by the launcher's Host against the in-process server.
	[Collection("Android")]
	public sealed class AppStartTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own harness and Dispose
		/// stops it.
		/// </summary>
		readonly AppHarness _app = new AppHarness();

		public void Dispose() => _app.Dispose();

		string Wait() => _app.Wait();

		string Tap(string text) => _app.Tap(text);

		[Fact]
		public void StartGetsDeviceSessionThenUserInfoAndAsksForTheCity()
		{
			var screen = Wait();

			var log = _app.ServerLog.ToString();
			Assert.Contains("GetSessionForDevice -> ok", log);
			// Comparing positions in the server log shows user info is asked for only after the
			// device session was granted.
			Assert.True(log.IndexOf("GetSessionForDevice -> ok") < log.IndexOf("GetUserInfo -> ok"));
			Assert.Contains("Выбор города", screen);
			Assert.Contains("Да, это так (disabled)", screen);
		}

		[Fact]
		public void ChosenCityIsSavedAndPromotionsShowAndSecondStartSkipsTheChoice()
		{
			Tap("Выберите город");
			var choice = Tap("Екатеринбург");
			Assert.Contains("Екатеринбург", choice);
			Assert.DoesNotContain("Да, это так (disabled)", choice);
			var screen = Tap("Да, это так");

			Assert.DoesNotContain("Выбор города", screen);
			Assert.Contains("Акции", screen);
			Assert.Contains("Товар дня", screen);

			_app.Host.Stop();
			// Splitting the log on "GetSessionForDevice" gives one part more than the number of
			// such requests; an equal count after the restart shows the stored session was reused
			// rather than requested again.
			var sessions = _app.ServerLog.ToString().Split("GetSessionForDevice").Length;
			screen = _app.Start();

			Assert.DoesNotContain("Выбор города", screen);
			Assert.Contains("Товар дня", screen);
			Assert.Equal(sessions, _app.ServerLog.ToString().Split("GetSessionForDevice").Length);
		}

		[Fact]
		public void LocationFixPreselectsTheNearestCity()
		{
			// A fix at these coordinates should make Екатеринбург the nearest city, chosen and
			// confirmable without a tap.
			_app.Host.Location(56.84, 60.60);

			var screen = Wait();

			Assert.Contains("Екатеринбург", screen);
			Assert.DoesNotContain("Да, это так (disabled)", screen);
		}

		[Fact]
		public void BackOnTheFirstRunCityChoiceClosesTheApp()
		{
			_app.Host.Back();

			Assert.Contains("the app has finished", Wait());
		}

		[Fact]
		public void SidebarOpensEachMainScreenAndRefusesEmptyBasketAndCompare()
		{
			_app.ChooseCity();

			var drawer = Tap("action_bar_home");
			foreach (var row in new[] { "Акции", "Каталог", "Корзина", "Мои заказы", "Сравнение товаров", "Адреса магазинов" })
				Assert.Contains("] " + row, drawer);

			Assert.Contains("Телефоны", Tap("Каталог"));
			Tap("action_bar_home");
			Assert.Contains("Корзина пуста", Tap("Корзина"));
			Tap("Закрыть");
			Assert.Contains("Для сравнения нужно хотя бы 2 товара", Tap("Сравнение товаров"));
			Tap("Закрыть");
			Assert.Contains("Нет заказов", Tap("Мои заказы"));
		}
	}
}
