/*
 * Drives promotions, the catalogue, the product page, reviews and image caching through
 * AppHarness, mostly against the shipped seed and sometimes against a changed copy written by
 * Seed. Screen waits out wait indicators, logs the screen and turns non-breaking spaces into plain
 * ones, so patterns such as "54 990" match; Line, Count and regular expressions then pick the text
 * apart, and the bracketed numbers in it address views for Host.Tap. Find walks the live view tree
 * through dynamic for what the text does not show. One test checks CanBuy and OnSaleStatus
 * directly on protocol objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AsyncImageView.Common;
using AsyncImageView.Common.Cache;
using Newtonsoft.Json.Linq;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Xunit;
using Xunit.Abstractions;

namespace Veltenex.Tests
{
	// J4–J7, J10–J14 and N9: promotions, catalogue, product page, reviews and images, run by the launcher's Host against the in-process server.
	[Collection("Android")]
	public class CatalogJobsTests
	{
		readonly ITestOutputHelper _output;

		public CatalogJobsTests(ITestOutputHelper output)
		{
			_output = output;
		}

		// the screen as the test reads it once the app shows no wait indicator (a slow reply may come after the quiet
		// spell Wait allows): ru-RU digit groups with plain spaces; kept for the test's output
		string Screen(AppHarness app, string screen)
		{
			// At most ten more Wait rounds while "(busy)" or "progress 0/100" is shown; after that
			// the screen is used as it is, and the assertions decide.
			for (int i = 0; i < 10 && (screen.Contains("(busy)") || screen.Contains("progress 0/100")); i++)
				screen = app.Wait();
			_output.WriteLine(screen);
			return screen.Replace('\u00A0', ' ');
		}

		/// <summary>A copy of the server's seed, changed by the test, in a temporary file.</summary>
		static string Seed(Action<JObject> change)
		{
			// Each call parses the seed beside the test assembly, lets the test change it and
			// writes it to a new uniquely named file, which the test then passes to AppHarness.
			var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
			change(seed);
			var path = Path.Combine(Path.GetTempPath(), "veltenex-seed-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(path, seed.ToString());
			return path;
		}

		string Back(AppHarness app)
		{
			app.Host.Back();
			return Screen(app, app.Wait());
		}

		static string Line(string screen, string text)
		{
			return screen.Split('\n').First(l => l.Contains(text));
		}

		// the first view of the type in the activity's view tree (the app's types live in the harness's own load context)
		static dynamic Find(dynamic view, string typeName)
		{
			// Types are matched by simple name because the app's types come from the harness's own
			// load context and cannot be named here.
			if (view.GetType().Name == typeName)
				return view;
			// GetProperty gives null for a view type with no ChildCount, and ?? 0 then treats it
			// as a leaf, so only view groups are searched further.
			var count = view.GetType().GetProperty("ChildCount")?.GetValue(view) ?? 0;
			for (int i = 0; i < count; i++) {
				var found = Find(view.GetChildAt(i), typeName);
				if (found != null)
					return found;
			}
			return null;
		}

		static int Count(string text, string part)
		{
			return Regex.Matches(text, Regex.Escape(part)).Count;
		}

		/// <summary>The catalogue's category, then its subcategory (J6 → J7).</summary>
		string OpenCategory(AppHarness app, string category, string subcategory)
		{
			// Tapping view 1 brings up the sidebar, from which Каталог is chosen, then the
			// category and its subcategory.
			app.Host.Tap(1);
			Screen(app, app.Tap("Каталог"));
			Screen(app, app.Tap(category));
			return Screen(app, app.Tap(subcategory));
		}

		[Fact]
		public void J4_SalesShowCardsOpenProductsAndSaveTheProductOfTheDay()
		{
			using (var app = new AppHarness()) {
				var screen = Screen(app, app.ChooseCity());
				var day = Line(screen, "Товар дня");
				// The product-of-the-day line holds a countdown, the name, the retail price and a
				// percent discount, separated by " | ".
				Assert.Matches(@"Товар дня \| \d\d:\d\d:\d\d \|.*\d Р в рознице \| -\d+ %", day);
				Assert.Matches(@"Новинки \| image 16x16 \| \S+", Line(screen, "Новинки"));
				Assert.Matches(@"Набор товаров \| \d\d:\d\d:\d\d \| image 16x16 \| Новогодний набор \| Подарки к Новому году", Line(screen, "Набор товаров"));

				// The fourth " | " field is taken as the product's name and must reappear on the
				// product page it opens.
				var name = day.Split(" | ")[3];
				var product = Screen(app, app.Tap("Товар дня"));
				Assert.Contains("Товар дня", product);
				Assert.Contains(name, product);
				var saved = (string)JObject.Parse(File.ReadAllText(Path.Combine(app.DataDir, "shared_prefs", "veltenex.settings.json")))["ProductOfTheDay"];
				// The saved ProductOfTheDay setting is base64 after a two-character prefix; its
				// decoded UTF-8 text must contain the name without its first word.
				Assert.Contains(name.Substring(name.IndexOf(' ') + 1), Encoding.UTF8.GetString(Convert.FromBase64String(saved.Substring(2))));

				var newName = Line(Back(app), "Новинки").Split(" | ")[2];
				product = Screen(app, app.Tap("Новинки"));
				Assert.Contains(newName, product);
				Assert.Contains("Купить", product);
			}
		}

		[Fact]
		public void J4_NoSalesInTheCityShowTheEmptyMessage()
		{
			var seed = Seed(s => {
				// Emptying products of the day and actions and removing every product's New flag
				// leaves the city with no promotions of any kind.
				s["ProductsOfTheDay"] = new JArray();
				s["Actions"] = new JArray();
				foreach (var p in s["Products"]) ((JObject)p).Remove("New");
			});
			using (var app = new AppHarness(seed)) {
				var screen = Screen(app, app.ChooseCity());
				Assert.Contains("Сожалеем, в вашем городе нет акций", screen);
				Assert.DoesNotContain("Товар дня", screen);
			}
		}

		[Fact]
		public void J4_ALoadErrorSaysSoAndStopsWaiting()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Host.Tap(1);
				app.Tap("Каталог");
				// Stopping the server after the catalogue has loaded makes the next promotions
				// load fail; the screen must show its error and no wait indicator.
				app.Server.Stop();
				app.Host.Tap(1);
				var screen = Screen(app, app.Tap("Акции"));
				Assert.Contains("Не удалось загрузить список акций", screen);
				Assert.DoesNotContain("(busy)", screen);
			}
		}

		[Fact]
		public void J5_ProductSetShowsItsProductsCountdownAndOpensOne()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				var screen = Screen(app, app.Tap("Набор товаров"));
				Assert.Matches(@"\d+ (день|дня|дней) и \d+ (час|часа|часов)", screen);
				// Five cards with images: the set's products.
				Assert.Equal(5, Count(screen, "image 16x16 |"));
				Assert.Contains("Vega Смартфон Vega One 128 ГБ | 29 990 \uF888 | 34 990 Р | -14%", screen);
				Assert.Contains("Портативная колонка Boom 10 | 3 990", screen);

				screen = Screen(app, app.Tap("Смартфон Vega One 128"));
				Assert.Contains("Новогодний набор", screen);
				Assert.Contains("Vega Смартфон Vega One 128 ГБ", screen);
			}
		}

		[Fact]
		public void J5_J10_AnEndedSaleSaysSoAndItsProductCannotBeBought()
		{
			var seed = Seed(s => {
				// Days set to 0 makes the first action already ended, and the products of the day
				// are replaced by the single id 1003.
				s["Actions"][0]["Days"] = 0;
				s["ProductsOfTheDay"] = new JArray(1003);
			});
			using (var app = new AppHarness(seed)) {
				app.ChooseCity();
				var screen = Screen(app, app.Tap("Набор товаров"));
				Assert.Contains("Время проведения акции истекло", screen);

				screen = Screen(app, app.Tap("Робот-пылесос"));
				Assert.Contains("00:00:00", screen);
				Assert.Contains("Купить (disabled)", screen);
			}
		}

		[Fact]
		public void J6_CatalogueShowsLevelsAndPopularProducts()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				app.Host.Tap(1);
				var screen = Screen(app, app.Tap("Каталог"));
				foreach (var name in new[] { "ТВ, аудио, видео", "Компьютеры", "Бытовая техника", "Телефоны" })
					Assert.Contains(name, screen);

				screen = Screen(app, app.Tap("Компьютеры"));
				Assert.Contains("Популярное", screen);
				// The subcategories must appear in this order, each with its own view number.
				Assert.Matches(@"Периферия\s+\[\d+\] Мыши\s+\[\d+\] Клавиатуры\s+\[\d+\] Другое\s+\[\d+\] Ноутбуки\s+\[\d+\] Планшеты", screen);
				Assert.Contains("image 16x16 | 54 990", screen);

				// The view number of the 54 990 card is read from the screen and tapped to open
				// that product.
				app.Host.Tap(int.Parse(Regex.Match(screen, @"\[(\d+)\] image 16x16 \| 54 990").Groups[1].Value));
				screen = Screen(app, app.Wait());
				Assert.Contains("О товаре", screen);
				Assert.Contains("Ноутбук Terra Book 14", screen);

				Back(app);
				Back(app);
				screen = Screen(app, app.Tap("Телефоны"));
				Assert.Matches(@"Аксессуары для телефонов\s+\[\d+\] Чехлы\s+\[\d+\] Зарядные устройства\s+\[\d+\] Другое\s+\[\d+\] Смартфоны", screen);

				// both loads fail; with the server back, each alert's retry loads again: the popular products come once
				Back(app);
				// With the server down both loads for Компьютеры fail, giving two alerts, each
				// with a Закрыть button.
				app.Server.Stop();
				Assert.Equal(2, Count(app.Tap("Компьютеры"), "Закрыть"));
				// A new server on the old port makes the same address answer again before the
				// alerts are closed.
				var server = new Veltenex.Stubs.Shop.ShopServer(app.Server.Port) { Log = TextWriter.Null };
				server.Start();
				try {
					app.Tap("Закрыть");
					// After both retries the popular product appears exactly once, so the two
					// retries do not add the list twice.
					Assert.Equal(1, Count(Screen(app, app.Tap("Закрыть")), "image 16x16 | 54 990"));
				} finally {
					server.Stop();
				}
			}
		}

		[Fact]
		public void J7_CategoryProductsByPriceNarrowedByThePriceFilter()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				var screen = OpenCategory(app, "Компьютеры", "Ноутбуки");
				// The price filter runs from 0 to 90 000 р. with view 3 as its drag area, and the
				// products come sorted by price.
				Assert.Matches(@"0 р\.\s+\[3\] \(drag area\)\s+90 000 р\.", screen);
				Assert.Matches(@"Terra Book 14 \| 54 990[\s\S]*Vega Air 13 \| 64 990[\s\S]*Terra Book 16 Pro \| 89 990 \uF888 \|[^\n]*-10%", screen);

				// After the first drag the 89 990 product is gone; after the second the 54 990 one
				// is gone too, leaving the 64 990 product.
				app.Host.Drag(3, 1f, 0.8f);
				screen = Screen(app, app.Wait());
				Assert.Contains("Vega Air 13", screen);
				Assert.DoesNotContain("Terra Book 16 Pro", screen);
				app.Host.Drag(3, 0f, 0.65f);
				screen = Screen(app, app.Wait());
				Assert.DoesNotContain("Terra Book 14", screen);
				Assert.Contains("Vega Air 13", screen);

				screen = Screen(app, app.Tap("Vega Air 13"));
				Assert.Contains("О товаре", screen);
				Assert.Contains("64 990", screen);
			}
		}

		// Paging by 30 stops at Total; a category with no products says so and leaves.
		[Fact]
		public void J7_PagesUntilTotalAndAnEmptyCategoryLeaves()
		{
			// Forty copies of product 1018 are added with prices 1000 + i·10, from 1010 to 1400,
			// and every product of category 232 is removed.
			var seed = Seed(s => {
				var products = (JArray)s["Products"];
				var mouse = products.First(p => (int)p["Id"] == 1018);
				for (int i = 1; i <= 40; i++) {
					var copy = (JObject)mouse.DeepClone();
					copy["Id"] = 2000 + i;
					copy["Name"] = "Мышь N" + i;
					copy["Price"] = 1000 + i * 10;
					products.Add(copy);
				}
				foreach (var p in products.Where(p => (int)p["Category"] == 232).ToList())
					p.Remove();
			});
			using (var app = new AppHarness(seed)) {
				app.ChooseCity();
				app.Host.Tap(1);
				app.Tap("Каталог");
				app.Tap("Компьютеры");
				var requests = Count(app.ServerLog.ToString(), "GetCategoryProducts");
				var screen = Screen(app, app.Tap("Мыши"));
				// 42 cards: the 40 copies and two others.
				Assert.Equal(42, Count(screen, "image 16x16 |"));
				// 42 products at 30 per page take two requests, 30 and then 12, after which Total
				// is reached.
				Assert.Equal(requests + 2, Count(app.ServerLog.ToString(), "GetCategoryProducts"));
				Assert.Contains("Мышь N40 | 1 400", screen);

				Back(app);
				screen = Screen(app, app.Tap("Клавиатуры"));
				Assert.Contains("Не найдено ни одного товара", screen);
				// Назад on the empty category leads back to the subcategory list without the empty
				// message.
				screen = Screen(app, app.Tap("Назад"));
				Assert.Contains("Мыши", screen);
				Assert.DoesNotContain("Не найдено", screen);
			}
		}

		[Fact]
		public void J10_ProductPageShowsPricesSpecsStoresByDistanceReviewsAndOtherProducts()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				OpenCategory(app, "ТВ, аудио, видео", "LED-телевизоры");
				var screen = Screen(app, app.Tap("55LX800"));
				Assert.Matches(@"О товаре[\s\S]*image 16x16\s+Lumina LED-телевизор 55LX800 55"" 4K[\s\S]*44 990 \uF888\s+52 990 Р\s+\[\d+\] Купить\n", screen);
				Assert.Contains("Lumina LED-телевизор 55LX800 55\" 4K — диагональ: 55\"", screen);
				// Find reaches the page indicator and the pager through the activity's decor view;
				// both must report two images.
				var indicator = Find(app.Host.Activity.Window.DecorView, "LinePageIndicator");
				Assert.Equal(2, (int)indicator.ChildCount);
				Assert.Equal(2, (int)Find(app.Host.Activity.Window.DecorView, "ViewPager").Adapter.Count);
				// the header was filled twice (details, then reviews): a swipe to the second image leaves only its page
				var pager = Find(app.Host.Activity.Window.DecorView, "ViewPager");
				pager.CurrentItem = 1;
				Assert.Equal(1, (int)pager.ChildCount);
				Assert.Contains("Диагональ: 55\" /  / Разрешение: 3840x2160", screen);
				Assert.Matches(@"Итоговая оценка: 4,5[\s\S]*Всего отзывов: 2[\s\S]*Мария[\s\S]*Сергей", screen);
				Assert.Matches(@"Аксессуары:[\s\S]*Кабель HDMI 2.1, 2 м \| 590[\s\S]*Похожие товары:[\s\S]*50UA700", screen);
				Assert.Matches(@"Наличие в магазинах:\s+\[\d+\] Постамат ЭлектроДом[^\n]*\n\s*\[\d+\] ЭлектроДом на Таганке[^\n]*\n\s*\[\d+\] ЭлектроДом на Тверской", screen);

				// A location fix reorders the stores by distance and adds a distance to each line,
				// in metres under a kilometre and in kilometres above.
				app.Host.Location(55.74, 37.66);
				screen = Screen(app, app.Wait());
				Assert.Matches(@"Наличие в магазинах:\s+\[\d+\] ЭлектроДом на Таганке[^\n]*\| \d+ м\n\s*\[\d+\] ЭлектроДом на Тверской[^\n]*\| 4 км\n\s*\[\d+\] Постамат ЭлектроДом[^\n]*\| \d+ км", screen);

				// The similar product opens with its own price and no reviews section.
				screen = Screen(app, app.Tap("50UA700"));
				Assert.Contains("34 990", screen);
				Assert.DoesNotContain("Отзывы", screen);
			}
		}

		[Fact]
		public void J11_J12_J13_AllSpecificationsOtherProductsAndReviews()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				OpenCategory(app, "ТВ, аудио, видео", "LED-телевизоры");
				app.Tap("55LX800");

				var screen = Screen(app, app.Tap("Все"));
				Assert.Matches(@"Характеристики\s+Экран:\s+Диагональ: 55"" / Разрешение: 3840x2160 / HDR: HDR10, HLG\s+Звук:", screen);
				var product = Back(app);

				// The number of the "Все" view after "Похожие товары:" opens the full list of
				// similar products.
				app.Host.Tap(int.Parse(Regex.Match(product, @"Похожие товары:\s+\[(\d+)\] Все").Groups[1].Value));
				screen = Screen(app, app.Wait());
				Assert.Contains("Похожие товары:", screen);
				Assert.Equal(2, Count(screen, "image 16x16 |"));
				Assert.Contains("OLED-телевизор 55OA900 55\" | 99 990", screen);
				Back(app);

				// The number of the "Все" view after "Отзывы" opens the review list with its
				// rating breakdown.
				app.Host.Tap(int.Parse(Regex.Match(product, @"Отзывы\s+\[(\d+)\] Все").Groups[1].Value));
				screen = Screen(app, app.Wait());
				Assert.Matches(@"Ваш отзыв[\s\S]*Итоговая оценка: 4,5[\s\S]*Всего отзывов: 2\s+rating 5/5\s+1\s+rating 4/5\s+1\s+rating 3/5\s+0\s[\s\S]*rating 4/5\s+Мария\s+20.11.2026\s+Хороший телевизор[\s\S]*rating 5/5\s+Сергей\s+02.11.2026", screen);
			}
		}

		[Fact]
		public void J14_ReviewShowsTheServersFieldErrorsThenThanks()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				OpenCategory(app, "Компьютеры", "Ноутбуки");
				var screen = Screen(app, app.Tap("Vega Air 13"));
				Assert.Contains("Ваш отзыв", screen);

				// The number of the rating view under "Ваш отзыв" opens the review dialog.
				app.Host.Tap(int.Parse(Regex.Match(screen, @"Ваш отзыв\s+\[(\d+)\] rating").Groups[1].Value));
				screen = Screen(app, app.Wait());
				Assert.Contains("== dialog ==\n  Оставить отзыв", screen);
				// Submitting the empty form must bring back the server's field error for the name,
				// shown on that field.
				screen = Screen(app, app.Tap("ОК"));
				Assert.Contains("hint: Имя, error: Указано некорректное значение отображаемого имени", screen);

				// The fields are filled by view number; a bad email is tried first, so only that
				// field's error shows on the next submit.
				app.Host.Type(2, "Олег");
				app.Host.Type(3, "oleg@");
				app.Host.Type(4, "Тихий и лёгкий.");
				app.Host.Type(1, "4");
				screen = Screen(app, app.Tap("ОК"));
				Assert.Contains("error: Указан некорректный Email", screen);

				app.Host.Type(3, "oleg@example.com");
				// With a valid email the review is accepted: the thanks message replaces the
				// dialog.
				screen = Screen(app, app.Tap("ОК"));
				Assert.Contains("Большое спасибо за Ваше внимание. Ваш отзыв будет рассмотрен в ближайшее время.", screen);
				Assert.DoesNotContain("Оставить отзыв", screen);

				app.Tap("Закрыть");
				Back(app);
				// Reopening the product shows the new review with its rating and text, counted in
				// the total.
				screen = Screen(app, app.Tap("Vega Air 13"));
				Assert.Matches(@"Всего отзывов: 1[\s\S]*rating 4/5\s+Олег\s+[\d.]+\s+Тихий и лёгкий.", screen);
			}
		}

		// What the lists (CanBuy filter), the product page ("Купить") and the countdowns rest on.
		[Fact]
		public void CanBuyNeedsPriceStockAndAnOpenSale()
		{
			// The cases show CanBuy needs an online price, stock (InStock on ProductInfo, a
			// non-empty StockLevels on ProductDetails) and either no sale interval or one that has
			// not ended; OnSaleStatus tells which of the three sale states applies.
			var stock = new List<ProductStockLevel> { new ProductStockLevel { StoreId = 1, Qty = 2 } };
			var open = new ProductSaleInterval { To = DateTime.Now.AddHours(1) };
			var ended = new ProductSaleInterval { To = DateTime.Now.AddSeconds(-1) };

			Assert.Equal(OnSaleStatus.NullOnSale, new ProductInfo { OnlinePrice = 10, InStock = true }.OnSaleStatus);
			Assert.True(new ProductInfo { OnlinePrice = 10, InStock = true }.CanBuy);
			Assert.True(new ProductInfo { OnlinePrice = 10, InStock = true, OnSale = open }.CanBuy);
			Assert.Equal(OnSaleStatus.ValidOnSale, new ProductInfo { OnSale = open }.OnSaleStatus);
			Assert.False(new ProductInfo { OnlinePrice = 10, InStock = true, OnSale = ended }.CanBuy);
			Assert.Equal(OnSaleStatus.ExpiredAction, new ProductInfo { OnSale = ended }.OnSaleStatus);
			Assert.False(new ProductInfo { OnlinePrice = 10, InStock = false }.CanBuy);
			Assert.False(new ProductInfo { InStock = true }.CanBuy);

			Assert.True(new ProductDetails { OnlinePrice = 10, StockLevels = stock }.CanBuy);
			Assert.False(new ProductDetails { OnlinePrice = 10, StockLevels = new List<ProductStockLevel>() }.CanBuy);
			Assert.False(new ProductDetails { OnlinePrice = 10, StockLevels = stock, OnSale = ended }.CanBuy);
			Assert.Equal(OnSaleStatus.ExpiredAction, new ProductDetails { OnSale = ended }.OnSaleStatus);
		}

		[Fact]
		public void N9_ImagesDownloadOnceAndComeFromTheDiskCacheOnTheNextStart()
		{
			using (var app = new AppHarness()) {
				var screen = Screen(app, app.ChooseCity());
				// Three images on the promotions screen lead to three downloads and a cache
				// database in the data folder.
				Assert.Equal(3, Count(screen, "image 16x16"));
				var downloads = Count(app.ServerLog.ToString(), "[img] GET /img/");
				Assert.Equal(3, downloads);
				Assert.True(File.Exists(Path.Combine(app.DataDir, "files", ".config", "FilesCache.db")));

				app.Host.Stop();
				// After a restart the same three images show without a new download, so they come
				// from the disk cache.
				screen = Screen(app, app.Start());
				Assert.Equal(3, Count(screen, "image 16x16"));
				Assert.Equal(downloads, Count(app.ServerLog.ToString(), "[img] GET /img/"));

				// the disk cache of the same folder: a write to 60 % of its size is a warning, and an entry saved just before Dispose is kept
				var url = "http://127.0.0.1/img/saved.png";
				var images = new FilesDownloader();
				var level = "";
				images.Cache.WarningThreshold += (s, e) => level = "warning";
				images.Cache.FatalThreshold += (s, e) => level = "fatal";
				// The limit is set after the handlers, so the 60-byte write into a 100-byte cache
				// reaches 60 % and raises the warning.
				images.Cache.MaxSizeInBytes = 100;
				using (var stream = images.Cache.CreateStreamForWriting(new StoredFileDetails { Url = url }))
					stream.Write(new byte[60], 0, 60);
				Assert.Equal("warning", level);
				// The entry's details are saved before the cache is disposed; a new
				// FilesDownloader on the same folder must still report it cached.
				images.Cache.SaveFileDetails(new StoredFileDetails { Url = url, ContentLength = 60 });
				images.Cache.Dispose();
				images.Dispose();
				images = new FilesDownloader();
				Assert.True(images.Cache.IsCached(url));
				images.Cache.Dispose();
				images.Dispose();
			}
		}
	}
}
