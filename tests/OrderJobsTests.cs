/*
 * Runs the ordering journeys end to end through AppHarness against the in-process server. Screens
 * are read as text, and fields and lines are reached through Nums, which parses the bracketed line
 * numbers. Helpers build up state in layers: TwoProducts fills the basket with two lines, Contact
 * types the contact fields, SetCount changes a line's quantity, LogIn signs in the seed user, and
 * FastBuy buys the product of the day. Each test checks the screens, and where it matters the
 * server log, then stops and restarts the app to see what persists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Xunit;

namespace Veltenex.Tests
{
	// J19–J26: basket, checkout with pickup or delivery, payment, fast buy, my orders, order details and repeat, run by the launcher's Host against the in-process server.
	[Collection("Android")]
	public class OrderJobsTests
	{
		/// <summary>The numbers of the numbered lines of the screen that show the text.</summary>
		static List<int> Nums(string screen, string text)
		{
			// Line numbers are returned in screen order, so "[4] x3" gives 4; callers choose which
			// match to use by index.
			return screen.Split('\n').Select(l => l.TrimStart()).Where(l => l.StartsWith("[") && l.Contains(text))
				.Select(l => int.Parse(l.Substring(1, l.IndexOf(']') - 1))).ToList();
		}

		static string Type(AppHarness app, string screen, string field, string text)
		{
			// Types into the first matching line and returns the screen once the app has settled.
			app.Host.Type(Nums(screen, field)[0], text);
			return app.Wait();
		}

		/// <summary>Sets the quantity dialog of the basket line numbered <paramref name="line"/> (0 = first) to the count.</summary>
		static string SetCount(AppHarness app, string screen, int line, string count)
		{
			app.Host.Tap(Nums(screen, "] x")[line]);
			screen = Type(app, app.Wait(), "edit \"", count);
			return app.Tap("OK");
		}

		/// <summary>J19 twice: the product of the day once, then its similar product; "Да" opens the basket.</summary>
		static string TwoProducts(AppHarness app)
		{
			// "Нет" keeps the product screen so a second product can be added; the final "Да"
			// returns the basket screen.
			app.ChooseCity();
			app.Tap("Товар дня");
			app.Tap("Купить");
			var screen = app.Tap("Добавить в корзину");
			Assert.Contains("Товар добавлен в корзину, перейти к корзине?", screen);
			app.Tap("Нет");
			app.Tap("Boom 10");
			app.Tap("Купить");
			app.Tap("Добавить в корзину");
			return app.Tap("Да");
		}

		static string Contact(AppHarness app, string screen, string name = "Иван Петров")
		{
			// The phone goes into the first edit field as bare digits; the app formats it.
			screen = Type(app, screen, "edit \"", "9123456789");
			screen = Type(app, screen, "hint: Имя и Фамилия", name);
			return Type(app, screen, "hint: Электронная почта", "ivan@example.com");
		}

		/// <summary>Logs the seed user in from the main menu's "Вход"; the app returns to "Акции".</summary>
		static void LogIn(AppHarness app)
		{
			app.Host.Tap(1);
			app.Tap("Акции");
			app.Tap("Sandwich");
			Type(app, Type(app, app.Tap("Вход"), "hint: Электронная почта", "test@example.com"), "hint: Пароль", "qwerty123");
			app.Tap("Войти");
		}

		[Fact]
		public void J19_J20_BasketCountsLinesKeepsQuantitiesAndSurvivesARestart()
		{
			using (var app = new AppHarness()) {
				var screen = TwoProducts(app);
				Assert.Contains("Корзина", screen);
				// The dot in each pattern matches any character, so a thousands separator of any
				// kind passes. The two prices sum to 10 980.
				Assert.Matches(@"2 товара на сумму .*10.980", screen);
				// Three of the second product make 18 960: 18 960 − 10 980 = 2 × 3 990, so it
				// costs 3 990 and the first 6 990.
				screen = SetCount(app, screen, 1, "3");
				Assert.Contains("] x3", screen);
				Assert.Matches(@"Итого: 18.960", screen);
				// A count of 0 removes the line, leaving 3 × 3 990 = 11 970.
				screen = SetCount(app, screen, 0, "0");
				Assert.DoesNotContain("Go 20", screen);
				Assert.Matches(@"3 товара на сумму .*11.970", screen);

				app.Host.Stop();
				app.Start();
				app.Host.Tap(1);
				// The menu item shows the number of basket lines, here 1.
				screen = app.Tap("Корзина | 1");
				Assert.Contains("Pulsar Портативная колонка Boom 10", screen);
				Assert.Contains("] x3", screen);
				// The restored basket is rebuilt by fetching product details from the server.
				Assert.Contains("GetProductDetails", app.ServerLog.ToString());
				// the basket was shown before the log-in: now empty fields take the account's data
				LogIn(app);
				app.Host.Tap(1);
				screen = app.Tap("Корзина | 1");
				Assert.Contains("edit \"+7 (912) 345-6789\"", screen);
				Assert.Contains("edit \"test@example.com\"", screen);

				// J21 with the account's contact data: the store checked on the pickup list stays checked when a location fix sorts the list
				app.Tap("Способ получения");
				app.Tap("ЭлектроДом на Тверской");
				// A location fix re-sorts the pickup list; the store checked before it must stay
				// checked.
				app.Host.Location(55.7618, 37.6065);
				Assert.Contains("[x] ЭлектроДом на Тверской", app.Wait());
			}
		}

		[Fact]
		public void J21_J24_J25_J26_PickupWithCashIsOrderedShownAndRepeated()
		{
			using (var app = new AppHarness()) {
				var screen = SetCount(app, TwoProducts(app), 1, "3");
				screen = Contact(app, screen);
				screen = app.Tap("Способ получения");
				Assert.Contains("ЗАБЕРУ САМ", screen);
				Assert.Contains("ДОСТАВКА", screen);
				app.Tap("ЭлектроДом на Тверской");
				screen = app.Tap("Принять");
				Assert.Contains("Самовывоз / ул. Тверская, д. 12", screen);
				app.Tap("Оплата");
				screen = app.Tap("Оплата наличными");
				Assert.Contains("] Наличными", screen);
				screen = app.Tap("Оформить");
				Assert.Contains("Мои заказы", screen);
				Assert.Matches(@"100000001 \| 18.960\D*\(2 товара\) \| Новый", screen);
				// The server log confirms the total in roubles and the pickup with in-store
				// payment.
				Assert.Contains("100000001 placed: 2 item(s), 18960 руб., StorePickup, Store", app.ServerLog.ToString());

				screen = app.Tap("100000001");
				Assert.Contains("самовывоз ул. Тверская, д. 12", screen);
				Assert.Contains("оплата в магазине", screen);
				Assert.Contains("(3 шт.)", screen);
				screen = app.Tap("Штрих-код для самовывоза");
				Assert.Contains("== popup ==", screen);
				app.Host.Back();
				screen = app.Wait();
				Assert.DoesNotContain("== popup ==", screen);

				screen = app.Tap("Повторить заказ");
				Assert.Contains("Корзина", screen);
				Assert.Contains("] x3", screen);
				// the order took 3 of the store's 5 Boom 10: the repeat takes 1, then pickup there
				SetCount(app, screen, Nums(screen, "] x").IndexOf(Nums(screen, "] x3")[0]), "1");
				app.Tap("Способ получения");
				app.Tap("ЭлектроДом на Тверской");
				app.Tap("Принять");
				app.Host.Tap(1);
				app.Tap("Мои заказы");
				app.Tap("100000001");
				screen = app.Tap("Повторить заказ");
				// Repeating into a non-empty basket asks first, and accepting resets the delivery
				// choice.
				Assert.Contains("Корзина не пуста, заменить её содержимое?", screen);
				Assert.Contains("] Способ получения", app.Tap("Да"));

				// no store list yet in a new process: the details wait for it before they show
				app.Host.Stop();
				app.Start();
				app.Host.Tap(1);
				screen = app.Tap("Мои заказы");
				app.Host.Tap(Nums(screen, "100000001")[0]);
				// Polls up to 2000 times at 5 ms, about 10 seconds, because the details appear
				// only after the store list has loaded.
				for (int i = 0; i < 2000 && !screen.Contains("самовывоз"); i++) {
					System.Threading.Thread.Sleep(5);
					screen = (string)app.Host.Screen();
				}
				Assert.Contains("самовывоз ул. Тверская, д. 12", screen);
			}
		}

		[Fact]
		public void J21_J22_DeliveryToANewAddressWithAGiftCard()
		{
			using (var app = new AppHarness()) {
				var screen = Contact(app, TwoProducts(app));
				app.Tap("Способ получения");
				app.Tap("ДОСТАВКА");
				screen = app.Tap("Добавить новый");
				// The city field is prefilled with the chosen city.
				Assert.Contains("edit \"Москва\" (hint: Город", screen);
				screen = Type(app, screen, "hint: Улица", "ул. Ленина");
				screen = app.Tap("ОК");
				// The house number is checked in two steps: empty, then not starting with a digit.
				Assert.Contains("error: Не введен номер дома", screen);
				screen = Type(app, screen, "hint: Дом", "а");
				screen = app.Tap("ОК");
				Assert.Contains("error: Номер дома начинается с цифры", screen);
				screen = Type(app, screen, "hint: Дом", "5");
				screen = app.Tap("ОК");
				Assert.Contains("[x] Москва, ул. Ленина 5", screen);
				screen = app.Tap("Принять");
				Assert.Contains("Курьерская доставка / 300 руб. / Москва, ул. Ленина 5", screen);
				// one more product: the choice is dropped, so it is made again
				app.Host.Tap(1);
				app.Tap("Акции");
				app.Tap("Товар дня");
				app.Tap("Купить");
				app.Tap("Добавить в корзину");
				screen = app.Tap("Да");
				// A new product drops the delivery choice, and payment stays disabled until
				// delivery is chosen again.
				Assert.Contains("] Способ получения", screen);
				Assert.Contains("Оплата (disabled)", screen);
				app.Tap("Способ получения");
				app.Tap("ДОСТАВКА");
				app.Tap("Москва, ул. Ленина 5");
				Assert.Contains("Курьерская доставка / 300 руб.", app.Tap("Принять"));

				app.Tap("Оплата");
				app.Tap("Оплата подарочной картой");
				screen = app.Tap("ОК");
				Assert.Contains("error: Номер не введен", screen);
				screen = Type(app, screen, "hint: Номер карты", "1234567890");
				screen = app.Tap("ОК");
				Assert.Contains("Подарочная карта #1234567890", screen);
				screen = app.Tap("Оформить");
				Assert.Contains("Мои заказы", screen);
				Assert.Contains("Courier, GiftCard", app.ServerLog.ToString());

				screen = app.Tap("100000001");
				Assert.Contains("доставка курьером Москва, ул. Ленина д. 5", screen);
				Assert.Contains("оплата подарочной картой #1234567890", screen);
				Assert.DoesNotContain("Штрих-код", screen);
			}
		}

		[Fact]
		public void J21_FieldChecksAndAQuantityAboveTheStockStopTheOrder()
		{
			using (var app = new AppHarness()) {
				var screen = TwoProducts(app);
				screen = app.Tap("Способ получения");
				Assert.Contains("error: Некорректный номер телефона", screen);
				Assert.Contains("error: Не указаны имя и фамилия", screen);
				Assert.Contains("error: Не задана электронная почта", screen);
				screen = Contact(app, screen, " ");
				screen = Type(app, screen, "hint: Электронная почта", "ivan@example");
				screen = app.Tap("Способ получения");
				Assert.Contains("error: Не указаны имя и фамилия", screen);
				Assert.Contains("error: Некорректный адрес", screen);
				Assert.DoesNotContain("PlaceOrder", app.ServerLog.ToString());

				// 11 is above the stock; only that line carries the quantity error, and the order
				// stops before the delivery options.
				screen = Type(app, SetCount(app, screen, 1, "11"), "hint: Имя и Фамилия", "Иван Петров");
				screen = Type(app, screen, "hint: Электронная почта", "ivan@example.com");
				screen = app.Tap("Способ получения");
				Assert.Contains("x11 (error: Уменьшите количество товара)", screen);
				Assert.DoesNotContain("x1 (error", screen);
				Assert.DoesNotContain("ЗАБЕРУ САМ", screen);
			}
		}

		/// <summary>J23: the product of the day bought at once; closing the server's message opens "Мои заказы".</summary>
		static string FastBuy(AppHarness app)
		{
			app.Tap("Товар дня");
			app.Tap("Купить");
			var screen = Contact(app, app.Tap("Быстрая покупка"));
			screen = app.Tap("Подтвердить покупку");
			// The confirmation quotes the phone in its formatted form.
			Assert.Matches(@"Заказ №\d+ принят\. Оператор свяжется с вами по телефону \+7 \(912\) 345-6789\.", screen);
			return app.Tap("Закрыть");
		}

		[Fact]
		public void J24_ActiveOrdersComeFirstThenTheArchive()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				FastBuy(app);
				app.Host.Tap(1);
				app.Tap("Акции");
				FastBuy(app);

				// the shop rejects the first order (a call center would); the app's own session asks
				var key = (string)JObject.Parse(File.ReadAllText(Path.Combine(app.DataDir, "shared_prefs", "veltenex.settings.json")))["SessionKey"];
				var request = new Request { ApplicationId = "TI[Live]", ApplicationVersion = "1.0", ProtocolVersion = 1, RequestId = 1, Method = "CancelOrder", SessionKey = key.Substring(2), Params = new Dictionary<string, object> { { "OrderId", 1 } } };
				using (var http = new HttpClient())
					Assert.Null(JObject.Parse(http.PostAsync(app.Server.Url, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result)["Error"]?.Value<string>());

				app.Host.Tap(1);
				app.Tap("Акции");
				app.Host.Tap(1);
				var screen = app.Tap("Мои заказы");
				// The active order must come before the archive header, and the cancelled order
				// after it.
				int active = screen.IndexOf("100000002"), archive = screen.LastIndexOf("Архив заказов"), rejected = screen.IndexOf("100000001");
				Assert.True(active >= 0 && active < archive && archive < rejected, screen);
				Assert.Matches(@"100000001 \| 6.990\D*\(1 товар\) \| Отменён", screen);

				// the list cannot load: the alert shows and the wait ends
				app.Server.Stop();
				app.Host.Tap(1);
				app.Tap("Акции");
				app.Tap("Закрыть");
				app.Host.Tap(1);
				screen = app.Tap("Мои заказы");
				Assert.Contains("Не удалось загрузить список заказов", screen);
				// The failed load must also end the busy state.
				Assert.DoesNotContain("(busy)", app.Wait());
			}
		}

		[Fact]
		public void J23_FastBuyShowsTheServersMessageThenMyOrders()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				LogIn(app);
				app.Tap("Товар дня");
				app.Tap("Купить");
				var screen = app.Tap("Быстрая покупка");
				// When signed in, the fast-buy form is prefilled from the account.
				Assert.Contains("edit \"+7 (912) 345-6789\"", screen);
				Assert.Contains("edit \"Анна Петрова\" (hint: Имя и Фамилия)", screen);
				Assert.Contains("edit \"test@example.com\" (hint: Электронная почта)", screen);
				// Two Backs return to the promotions screen, where FastBuy starts from "Товар
				// дня".
				app.Host.Back();
				app.Wait();
				app.Host.Back();
				app.Wait();
				screen = FastBuy(app);
				Assert.Contains("Мои заказы", screen);
				Assert.Matches(@"100000001 \| 6.990\D*\(1 товар\) \| Новый", screen);
			}
		}
	}
}
