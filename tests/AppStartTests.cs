using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Veltenex.Stubs.Shop;
using Xunit;

namespace Veltenex.Tests
{
	// N1, J1, J2 and the second start: RootActivity run by the launcher's Host against the in-process server.
	// Each start loads the app into its own AssemblyLoadContext, so its static state begins anew, as in a new process.
	public sealed class AppStartTests : IDisposable
	{
		readonly StringWriter _serverLog = new StringWriter();
		readonly ShopServer _server;
		readonly string _dataDir = Path.Combine(Path.GetTempPath(), "veltenex-start-" + Guid.NewGuid().ToString("N"));
		readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
		dynamic _host;
		IDisposable _reflectionContext;

		public AppStartTests()
		{
			_server = new ShopServer { Log = TextWriter.Synchronized(_serverLog) };
			_server.Start();
		}

		public void Dispose()
		{
			_reflectionContext?.Dispose();
			_server.Stop();
			Thread.CurrentThread.CurrentCulture = _culture;
			Thread.CurrentThread.CurrentUICulture = _culture;
			try { Directory.Delete(_dataDir, true); } catch (IOException) { }
		}

		sealed class AppProcess : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name)
			{
				var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				return File.Exists(path) && !name.Name.StartsWith("System.") ? LoadFromAssemblyPath(path) : null;
			}
		}

		string Start()
		{
			var process = new AppProcess();
			_reflectionContext?.Dispose();
			// types named in saved data (BinaryFormatter) resolve in this start's context
			_reflectionContext = process.EnterContextualReflection();
			var host = process.LoadFromAssemblyName(new AssemblyName("Launcher")).GetType("Launcher.Host");
			var app = process.LoadFromAssemblyName(new AssemblyName("VeltenexClientAndroidPhone"));
			_host = Activator.CreateInstance(host, _dataDir, _server.Url, app);
			_host.Start();
			return Wait();
		}

		string Wait()
		{
			_host.Wait();
			Assert.Equal(0, (int)_host.Errors.Count);
			return (string)_host.Screen();
		}

		string Tap(string text)
		{
			_host.Tap(text);
			return Wait();
		}

		[Fact]
		public void StartGetsDeviceSessionThenUserInfoAndAsksForTheCity()
		{
			var screen = Start();

			var log = _serverLog.ToString();
			Assert.Contains("GetSessionForDevice -> ok", log);
			Assert.True(log.IndexOf("GetSessionForDevice -> ok") < log.IndexOf("GetUserInfo -> ok"));
			Assert.Contains("Выбор города", screen);
			Assert.Contains("Да, это так (disabled)", screen);
		}

		[Fact]
		public void ChosenCityIsSavedAndPromotionsShowAndSecondStartSkipsTheChoice()
		{
			Start();
			Tap("Выберите город");
			var choice = Tap("Екатеринбург");
			Assert.Contains("Екатеринбург", choice);
			Assert.DoesNotContain("Да, это так (disabled)", choice);
			var screen = Tap("Да, это так");

			Assert.DoesNotContain("Выбор города", screen);
			Assert.Contains("Акции", screen);
			Assert.Contains("Товар дня", screen);

			_host.Stop();
			var sessions = _serverLog.ToString().Split("GetSessionForDevice").Length;
			screen = Start();

			Assert.DoesNotContain("Выбор города", screen);
			Assert.Contains("Товар дня", screen);
			Assert.Equal(sessions, _serverLog.ToString().Split("GetSessionForDevice").Length);
		}

		[Fact]
		public void LocationFixPreselectsTheNearestCity()
		{
			Start();
			_host.Location(56.84, 60.60);

			var screen = Wait();

			Assert.Contains("Екатеринбург", screen);
			Assert.DoesNotContain("Да, это так (disabled)", screen);
		}

		[Fact]
		public void BackOnTheFirstRunCityChoiceClosesTheApp()
		{
			Start();
			_host.Back();

			Assert.Contains("the app has finished", Wait());
		}

		[Fact]
		public void SidebarOpensEachMainScreenAndRefusesEmptyBasketAndCompare()
		{
			Start();
			Tap("Выберите город");
			Tap("Москва");
			Tap("Да, это так");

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
