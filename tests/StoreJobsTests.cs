// J15 stores and map, J3 hotline, J33 settings, N3/N4 radar notification: RootActivity run by the launcher's Host
// against the in-process server (two seeded regions with several stores each).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

namespace Veltenex.Tests
{
	[Collection("Android")]
	public class StoreJobsTests
	{
		// seeded stores: Таганка (Moscow) and Невский (Petersburg); a point far from every store
		const double TagankaLat = 55.7397, TagankaLon = 37.66, FarLat = 55.95, FarLon = 37.2;

		/// <summary>
		/// Finds a loaded assembly by name in the load context of the Host's assembly, where the
		/// app and its Android assemblies live.
		/// </summary>
		static Assembly AppAssembly(AppHarness app, string name)
		{
			return AssemblyLoadContext.GetLoadContext(((object)app.Host).GetType().Assembly).Assemblies.First(a => a.GetName().Name == name);
		}

		/// <summary>The app's settings repository (the settings the radar reads).</summary>
		static dynamic Settings(AppHarness app)
		{
			dynamic logic = AppAssembly(app, "VeltenexClientAndroidPhone").GetType("Veltenex.Client.Android.Phone.VeltenexApplication").GetProperty("Logic").GetValue(null);
			return logic.SettingsRepository;
		}

		/// <summary>Sets the machine's time zone so that the local clock shows the hour; undone on Dispose.</summary>
		sealed class LocalHour : IDisposable
		{
			/// <summary>
			/// Captured when the object is built, so a nested LocalHour restores the zone set by
			/// the outer one.
			/// </summary>
			readonly string _old = Environment.GetEnvironmentVariable("TZ");

			public LocalHour(int hour)
			{
				// The offset is brought into the -12..14 range; for hour 21 at 02 UTC, 19 becomes
				// -5, and since the sign in Etc/GMT names is inverted, "Etc/GMT+5" is UTC-5, so
				// the local clock shows 21.
				int offset = hour - DateTime.UtcNow.Hour;
				offset = offset > 14 ? offset - 24 : offset < -12 ? offset + 24 : offset;
				Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
				// Without clearing the cache, DateTime.Now would keep the earlier zone.
				TimeZoneInfo.ClearCachedData();
				Assert.Equal(hour, DateTime.Now.Hour);
			}

			public void Dispose()
			{
				// Setting a variable to null removes it, which restores a machine that had no TZ.
				Environment.SetEnvironmentVariable("TZ", _old);
				TimeZoneInfo.ClearCachedData();
			}
		}

		static string EnterTaganka(AppHarness app)
		{
			// Starting far away and then moving to the store makes an entry into the store's
			// region that the radar can see.
			app.Host.Location(FarLat, FarLon);
			app.Host.Location(TagankaLat, TagankaLon);
			app.Wait();
			return (string)app.Host.Notifications();
		}

		[Fact]
		public void J15_StoresByDistanceOnTheListATappedRowSelectedOnTheMapAndPushedFromAProduct()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Tap("action_bar_home");
				var list = app.Tap("Адреса магазинов");
				Assert.Contains("[4] КАРТА", list);
				// With no location known, the list is not in distance order.
				Assert.True(list.IndexOf("Постамат") < list.IndexOf("в Сокольниках"), list);

				// 0.0003 degrees of latitude is about 33 m, the distance the Taganka row must
				// show.
				app.Host.Location(TagankaLat + 0.0003, TagankaLon);
				list = app.Wait();
				Assert.Contains("] ЭлектроДом на Таганке —   Таганская | ул. Марксистская, д. 3 | 33 м", list);
				Assert.Contains("ЭлектроДом на Тверской —   Тверская | ул. Тверская, д. 12 | 4 км", list);
				var order = new[] { "на Таганке", "на Тверской", "в Сокольниках", "Постамат" }.Select(s => list.IndexOf(s)).ToList();
				// The rows must appear in order of increasing distance.
				Assert.Equal(order.OrderBy(i => i), order);

				var map = app.Tap("в Сокольниках");
				// The map shows one marker per store of the region and is centred on the tapped
				// store.
				Assert.Equal(4, map.Split('\n').Count(l => l.Contains("marker \"ул.")));
				Assert.Contains("map at 55.789,37.679", map);
				Assert.Contains("  ул. Русаковская, д. 22 - ЭлектроДом в Сокольниках\n  +7 (000) 555-0-100", map.Replace("\r", ""));

				app.Tap("action_bar_home");
				app.Tap("Акции");
				app.Tap("Товар дня");
				// A store opened from a product's availability list shows a back arrow, and Back
				// returns to the product.
				map = app.Tap("Тверская");
				Assert.Contains("arrow_left", map);
				Assert.Contains("ул. Тверская, д. 12 - ЭлектроДом на Тверской\n  +7 (000) 555-0-100", map.Replace("\r", ""));
				app.Host.Back();
				Assert.Contains("Наличие в магазинах", app.Wait());

				// a load error stops the wait
				app.Host.Back();
				app.Wait();
				app.Server.Stop();
				app.Tap("action_bar_home");
				Assert.Contains("Не удалось загрузить список магазинов", app.Tap("Адреса магазинов"));
				// After the error alert is closed, no busy indicator may remain.
				Assert.DoesNotContain("(busy)", app.Tap("Закрыть"));
			}
		}

		[Fact]
		public void J3_SidebarPhoneRowDialsTheMoscowHotline()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Tap("action_bar_home");
				app.Tap("+7 (495) 000-0-000");

				// The dialled number keeps only the plus and the digits.
				Assert.Contains("android.intent.action.DIAL tel:+74950000000", (string)app.Host.Intents());
			}
		}

		[Fact]
		public void J33_CityChangeAppliesOnLeavingAndRadarTogglesRegionMonitoring()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Tap("Sandwich");
				var settings = app.Tap("Настройки");
				Assert.Contains("[x] Разрешить определять моё местоположение", settings);

				app.Tap("Разрешить определять");
				Assert.False((bool)Settings(app).RegionMonitorEnabled);
				Assert.Empty(EnterTaganka(app));
				// Split gives one more piece than there are requests, so a rise in the count means
				// new GetStores requests.
				var stores = app.ServerLog.ToString().Split("GetStores").Length;
				Assert.Contains("[x] Разрешить", app.Tap("Разрешить определять"));
				Assert.True(app.ServerLog.ToString().Split("GetStores").Length > stores);
				Assert.True((bool)Settings(app).RegionMonitorEnabled);

				app.Tap("Москва");
				app.Tap("Санкт-Петербург");
				var sales = app.ServerLog.ToString().Split("GetSales").Length;
				// A new city takes effect only on leaving the settings screen, which loads the
				// sales again.
				app.Host.Back();
				Assert.Contains("Товар дня", app.Wait());
				Assert.True(app.ServerLog.ToString().Split("GetSales").Length > sales);

				app.Tap("action_bar_home");
				app.Tap("+7 (800) 000-0-000");
				Assert.Contains("android.intent.action.DIAL tel:+78000000000", (string)app.Host.Intents());
				var list = app.Tap("Адреса магазинов");
				Assert.Contains("ЭлектроДом на Невском", list);
				Assert.DoesNotContain("на Таганке", list);

				app.Tap("action_bar_home");
				app.Tap("Акции");
				app.Server.Stop();
				app.Tap("Sandwich");
				Assert.Contains("Не удалось загрузить список городов", app.Tap("Настройки"));
				Assert.DoesNotContain("(busy)", app.Tap("Закрыть"));
			}
		}

		[Fact]
		public void J33_RadarWithNetworkLocationOffShowsItsFailureAndOffersTheLocationSettings()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Tap("Sandwich");
				app.Tap("Настройки");
				app.Tap("Разрешить определять");
				var providers = (HashSet<string>)AppAssembly(app, "Mono.Android").GetType("Android.Locations.LocationManager").GetField("EnabledProviders").GetValue(null);
				// With the network provider taken from the enabled set, switching the radar on
				// must fail.
				providers.Remove("network");

				var screen = app.Tap("Разрешить определять");

				Assert.Contains("Не удалось включить радар", screen);
				Assert.Contains("[ ] Разрешить", screen);
				app.Tap("Проверить");
				Assert.Contains("android.settings.LOCATION_SOURCE_SETTINGS", (string)app.Host.Intents());
			}
		}

		[Fact]
		public void N3_N4_EnteringAStoreNotifiesTheProductOfTheDayWhichOpensOnce()
		{
			using (new LocalHour(12))
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Host.Location(FarLat, FarLon);
				app.Wait();
				Assert.Empty((string)app.Host.Notifications());

				// One notification is expected, numbered 1 and naming the product of the day.
				Assert.Equal("[1] Товар дня: Портативная колонка Go 20\n", EnterTaganka(app));
				app.Host.OpenNotification(1);
				var screen = app.Wait();

				Assert.Contains("Товар дня\n", screen.Replace("\r", ""));
				Assert.Contains("Наличие в магазинах", screen);
				// The extra is cleared after the product opens, which keeps the pause and resume
				// below from opening it again.
				Assert.Equal(0, (int)app.Host.Activity.Intent.GetIntExtra("from_notify", 0));

				// screen off and on: the product is not opened again
				app.Host.Activity.PerformPause();
				app.Host.Activity.PerformResume();
				app.Host.Back();
				Assert.Contains("Новинки", app.Wait());
			}
		}

		[Fact]
		public void RadarNotifiesOnceAnIntervalAndOnlyWithinTheHours()
		{
			using (var hour = new LocalHour(12))
			using (var app = new AppHarness()) {
				app.ChooseCity();
				Assert.NotEmpty(EnterTaganka(app));
				app.Host.OpenNotification(1);
				app.Wait();

				// A second entry straight away gives nothing; moving the last notice seven minutes
				// back allows one more.
				Assert.Empty(EnterTaganka(app));
				Settings(app).LastRadarNotifyTime = DateTime.UtcNow.AddMinutes(-7);
				Assert.NotEmpty(EnterTaganka(app));
				app.Host.OpenNotification(1);
				app.Wait();

				Settings(app).LastRadarNotifyTime = DateTime.UtcNow.AddMinutes(-7);
				// In the same interval, hours 21 and 8 give no notice but 20 does; each inner
				// LocalHour restores hour 12 when it is disposed.
				using (new LocalHour(21))
					Assert.Empty(EnterTaganka(app));
				using (new LocalHour(8))
					Assert.Empty(EnterTaganka(app));
				using (new LocalHour(20))
					Assert.NotEmpty(EnterTaganka(app));
			}
		}
	}
}
