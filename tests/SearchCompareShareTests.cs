/*
 * Drives the phone app through AppHarness and reads each screen as text in which numbered lines
 * such as "[7] label" stand for views, to check text and barcode search, search history, product
 * comparison and sharing. Small helpers find a view's number by its label, press back and wait for
 * the screen to settle, and chain taps into longer routes (OpenSearch, Search, AddToCompare,
 * CompareThree), each starting from a chosen city. Where screen text is not enough, the tests
 * reach into the running app by reflection: its types are found in the load context of the Host's
 * assembly, and static properties give the app's logic or its compare view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Xunit;

namespace Veltenex.Tests
{
	// J8, J9 (search by text and by barcode), J16–J18 (comparison and sharing), run by the launcher's Host against the in-process server.
	[Collection("Android")]
	public class SearchCompareShareTests
	{
		/// <summary>
		/// Returns the number of the first screen line that starts with "[" after its indentation
		/// and contains the text; for "  [7] Поиск" it trims to "[7] Поиск" and parses the
		/// characters between "[" and the first "]" as 7. If no line matches, First throws and the
		/// test fails.
		/// </summary>
		static int Number(string screen, string text)
		{
			var line = screen.Split('\n').Select(l => l.TrimStart()).First(l => l.StartsWith("[") && l.Contains(text));
			return int.Parse(line.Substring(1, line.IndexOf(']') - 1));
		}

		/// <summary>A type of the running app (it lies in the start's own load context).</summary>
		static Type AppType(AppHarness app, string name)
		{
			// The app is loaded into the same load context as the Host, not the test's own, so it
			// is looked up there by assembly name; Assembly.GetType returns null for an unknown
			// type name.
			var phone = AssemblyLoadContext.GetLoadContext(((object)app.Host).GetType().Assembly).Assemblies.First(a => a.GetName().Name == "VeltenexClientAndroidPhone");
			return phone.GetType("Veltenex.Client.Android.Phone." + name);
		}

		static string Back(AppHarness app)
		{
			app.Host.Back();
			// Back gives no screen of its own, so Wait is what returns the screen after the app
			// has settled.
			return app.Wait();
		}

		/// <summary>Types the term into the search field of MainSearchView and presses the keyboard's search key.</summary>
		static string Search(AppHarness app, string term)
		{
			// The search field is found by its hint text, so this works only while the field is on
			// screen.
			int field = Number(app.Host.Screen(), "Название или тип товара");
			app.Host.Type(field, term);
			app.Host.Enter(field);
			return app.Wait();
		}

		static string OpenSearch(AppHarness app)
		{
			// A city has to be chosen before the search action is shown.
			app.ChooseCity();
			return app.Tap("action_search");
		}

		/// <summary>From MainSearchView: finds the product, opens it and adds it to the comparison through the "…" menu.</summary>
		static string AddToCompare(AppHarness app, string term, string product)
		{
			Search(app, term);
			app.Tap(product);
			app.Tap("ProductMoreButtonImage");
			return app.Tap("Добавить к сравнению");
		}

		[Fact]
		public void J8_TextSearchShowsResultsOpensProductsAndRemembersTerms()
		{
			using (var app = new AppHarness()) {
				var screen = OpenSearch(app);
				Assert.Contains("Поиск", screen);
				Assert.DoesNotContain("Вы искали", screen);
				// A term of spaces only leaves the field empty and sends no SearchProducts
				// request, which the server log proves.
				Assert.Contains("edit \"\"", Search(app, "   "));
				Assert.DoesNotContain("SearchProducts", app.ServerLog.ToString());

				screen = Search(app, "  колонка ");
				// The term is shown trimmed on a line of its own.
				Assert.Contains("\nколонка\n", screen);
				Assert.Contains("Pulsar Портативная колонка Boom 10", screen);
				Assert.Contains("Sonar Портативная колонка Go 20", screen);
				Assert.DoesNotContain("телевизор", screen);

				screen = app.Tap("Pulsar");
				Assert.Contains("О товаре", screen);
				Assert.Contains("Мощность: 10 Вт", screen);
				Back(app);
				// The first Back leaves the product and the second leaves the results, which
				// returns to the search screen with the term kept and the history heading shown.
				screen = Back(app);
				Assert.Contains("edit \"колонка\"", screen);
				Assert.Contains("Вы искали", screen);

				Search(app, "наушники");
				screen = Back(app);
				// Matching "] колонка" picks the history line for the earlier term and not any
				// other line that contains the word.
				app.Host.Tap(Number(screen, "] колонка"));
				screen = app.Wait();
				Assert.Contains("Sonar Портативная колонка Go 20", screen);
				Assert.DoesNotContain("Наушники", screen);
				Back(app);

				screen = Search(app, "утюг");
				Assert.Contains("Не найдено ни одного товара", screen);
				Assert.Contains("Поиск", app.Tap("Назад"));
			}
		}

		[Fact]
		public void J8_RestoredResultScreenIsShownOnceAboveTheSearch()
		{
			using (var app = new AppHarness()) {
				OpenSearch(app);
				Search(app, "колонка");
				// Stopping and starting the host restores the result screen; one Back must then
				// show the search screen and not the results a second time.
				app.Host.Stop();
				Assert.Contains("Sonar Портативная колонка Go 20", app.Start());

				var screen = Back(app);
				Assert.Contains("edit \"колонка\"", screen);
				Assert.DoesNotContain("Sonar", screen);
			}
		}

		[Fact]
		public void SearchHistoryKeepsTheLastFiveDistinctTerms()
		{
			using (var app = new AppHarness()) {
				app.ChooseCity();
				// Search terms are put straight into the settings repository, so no searches are
				// run; the app's static Logic property is read through dynamic.
				dynamic logic = AppType(app, "VeltenexApplication").GetProperty("Logic").GetValue(null);
				foreach (var term in new[] { "колонка", "наушники", "чайник", "мышь", "колонка", "холодильник", "ноутбук" })
					logic.SettingsRepository.AddSearchRequest(term);
				string screen = app.Tap("action_search");
				// Only unindented lines after the "Вы искали" heading that start with "[" count as
				// history, and each keeps the text after "] ".
				var history = screen.Substring(screen.IndexOf("Вы искали")).Split('\n').Skip(1).Where(l => l.StartsWith("[")).Select(l => l.Substring(l.IndexOf(']') + 2)).ToArray();
				// The second "колонка" is not moved to the end: the list stays колонка, наушники,
				// чайник, мышь, then холодильник and ноутбук push the oldest entries out, so
				// колонка is gone and five terms remain.
				Assert.Equal(new[] { "наушники", "чайник", "мышь", "холодильник", "ноутбук" }, history);
			}
		}

		[Fact]
		public void J9_ScannedBarcodeIsRememberedAndFindsItsProduct()
		{
			using (var app = new AppHarness()) {
				OpenSearch(app);
				Assert.Contains("Наведите камеру на штрих-код", app.Tap("ic_barcode"));

				// Scan returns true while the scanner screen is open; after a result it is closed,
				// so the same code scanned again returns false.
				Assert.True(app.Host.Scan("4607001310099"));
				var screen = app.Wait();
				Assert.Contains("4607001310099", screen);
				Assert.Contains("Pulsar Портативная колонка Boom 10", screen);
				Assert.DoesNotContain("Sonar", screen);
				Assert.False(app.Host.Scan("4607001310099"));

				screen = Back(app);
				Assert.Contains("] 4607001310099", screen);
				Assert.Contains("edit \"4607001310099\"", screen);
			}
		}

		[Fact]
		public void ScannedCodeOf24CharactersIsCutToItsSevenCharacterSku()
		{
			using (var app = new AppHarness()) {
				OpenSearch(app);
				app.Tap("ic_barcode");
				app.Host.Scan("2000030101050000012345X7");
				var screen = app.Wait();
				Assert.Contains("Sonar Портативная колонка Go 20", screen);
				// Only the seven characters "3010105" are expected in the history; they sit at
				// zero-based positions 5 to 11 of the 24-character code.
				Assert.Contains("] 3010105", Back(app));
			}
		}

		[Fact]
		public void J16_AddingToComparisonAlertsAndCountsInTheSidebar()
		{
			using (var app = new AppHarness()) {
				OpenSearch(app);
				AddToCompare(app, "колонка", "Pulsar");
				app.Tap("Закрыть");
				app.Tap("ProductMoreButtonImage");
				// While Pulsar is the only product in the comparison, the alert can only be
				// closed; once Sonar makes two, the alerts also offer to open the comparison.
				Assert.Contains("Товар уже был добавлен к сравнению.", app.Tap("Добавить к сравнению"));
				app.Tap("Закрыть");
				Back(app);
				app.Tap("Sonar");
				app.Tap("ProductMoreButtonImage");
				Assert.Contains("Товар добавлен к сравнению, перейти на экран сравнения товаров?", app.Tap("Добавить к сравнению"));
				app.Tap("Нет");
				app.Tap("ProductMoreButtonImage");
				Assert.Contains("Товар уже был добавлен к сравнению, перейти на экран сравнения товаров?", app.Tap("Добавить к сравнению"));
				Assert.Contains("Сравнение товаров", app.Tap("Да"));
				// The sidebar's comparison row shows the count after "| ".
				Assert.Contains("] Сравнение товаров | 2", app.Tap("action_bar_home"));
			}
		}

		/// <summary>From the start: the Pulsar and Sonar speakers (sound and power specifications, Sonar also a case), a TV with two reviews (screen, sound and general ones), and the comparison.</summary>
		static string CompareThree(AppHarness app)
		{
			// Back from Pulsar's alert returns to the results; two Backs after Sonar reach the
			// search screen for the second search; "Да" opens the comparison.
			OpenSearch(app);
			AddToCompare(app, "колонка", "Pulsar");
			app.Tap("Закрыть");
			Back(app);
			app.Tap("Sonar");
			app.Tap("ProductMoreButtonImage");
			app.Tap("Добавить к сравнению");
			app.Tap("Нет");
			Back(app);
			Back(app);
			AddToCompare(app, "55LX800", "Lumina");
			return app.Tap("Да");
		}

		[Fact]
		public void J17_ComparisonTableUnitesThePropertiesAndEditModeRemovesProducts()
		{
			using (var app = new AppHarness()) {
				// Non-breaking spaces are replaced so the prices, such as "3 990", match with
				// plain spaces.
				var screen = CompareThree(app).Replace('\u00A0', ' ');
				Assert.Matches("Pulsar Портативная колонка Boom 10\nSonar Портативная колонка Go 20\nLumina LED-телевизор 55LX800 55\" 4K\n3 990 \\S*\n6 990 \\S*\n44 990 \\S*\n", screen);
				Assert.Matches(@"rating 4,5/5\n \(2\)", screen);
				// every specification property of any product, each with a value per product (empty where a product lacks it)
				object compare = AppType(app, "Screens.ProductsCompareView").GetProperty("Instance").GetValue(null);
				// Walks the compare view's whole view tree and keeps each TableRow whose children
				// all have a Text property, as an array of their texts.
				var rows = Descendants(compare).Where(v => v.GetType().Name == "TableRow").Select(r => Children(r).ToArray())
					.Where(r => r.All(v => v.GetType().GetProperty("Text") != null)).Select(r => r.Select(v => (string)((dynamic)v).Text).ToArray()).ToList();
				// A one-cell row is a property name, and the row after it holds one value per
				// product; the expected order follows first appearance: Pulsar's two properties,
				// Sonar's Защита, then the TV's own.
				var names = rows.Where(r => r.Length == 1).Select(r => r[0]).ToArray();
				Assert.Equal(new[] { "Мощность", "Время работы", "Защита", "Диагональ", "Разрешение", "HDR", "Smart TV", "Вес" }, names);
				string[] Values(string name) { return rows[rows.FindIndex(r => r.Length == 1 && r[0] == name) + 1]; }
				Assert.Equal(new[] { "10 Вт", "20 Вт", "2x10 Вт" }, Values("Мощность"));
				Assert.Equal(new[] { "12 ч", "16 ч", "" }, Values("Время работы"));
				Assert.Equal(new[] { "", "IP67", "" }, Values("Защита"));
				Assert.Equal(new[] { "", "", "14 кг" }, Values("Вес"));

				screen = app.Tap("Action_Edit");
				Assert.Contains("Удалить товары из списка", screen);
				// Back leaves edit mode without leaving the comparison.
				Assert.Contains("Сравнение товаров", Back(app));
				screen = app.Tap("Action_Edit");
				// The photo numbers are read once and reused after each removal.
				var photos = Photos(screen);
				app.Host.Tap(photos[2]);
				screen = app.Wait();
				Assert.DoesNotContain("Lumina", screen);
				Assert.Contains("Sonar", screen);
				app.Host.Tap(photos[0]);
				app.Wait();
				app.Host.Tap(photos[0]);
				screen = app.Wait();
				// Fewer than two products remaining brings up this alert, and closing it leaves
				// for the sales screen with no count on the sidebar row.
				Assert.Contains("Для сравнения нужно хотя бы 2 товара", screen);
				screen = app.Tap("Закрыть");
				Assert.Contains("Акции", screen);
				Assert.Contains("] Сравнение товаров\n", app.Tap("action_bar_home"));
			}
		}

		/// <summary>The numbers of the product photos: the numbered views that follow the edit button.</summary>
		static int[] Photos(string screen)
		{
			int edit = Number(screen, "Action_Edit");
			// Assumes exactly three products, numbered right after the edit button.
			return new[] { edit + 1, edit + 2, edit + 3 };
		}

		static IEnumerable<object> Children(object view)
		{
			// Views without ChildCount yield no children, so leaves end the walk.
			var count = view.GetType().GetProperty("ChildCount");
			for (int i = 0; count != null && i < (int)count.GetValue(view); i++)
				yield return ((dynamic)view).GetChildAt(i);
		}

		static IEnumerable<object> Descendants(object view)
		{
			// Pre-order: the view first, then each child's subtree in order.
			return new[] { view }.Concat(Children(view).SelectMany(Descendants));
		}

		[Fact]
		public void J18_ShareSignsInOnceAndPostsNameWithPriceAndLink()
		{
			using (var app = new AppHarness()) {
				OpenSearch(app);
				Search(app, "колонка");
				app.Tap("Pulsar");
				// Twitter is used twice so that a second share through the same network can be
				// counted.
				foreach (var network in new[] { "ВКонтакте", "Facebook", "Twitter", "Twitter" }) {
					Assert.Contains("Рассказать друзьям", app.Tap("ActionButtonShareImageStates"));
					Assert.DoesNotContain("Рассказать друзьям", app.Tap(network));
				}
				string intents = app.Host.Intents();
				foreach (var network in new[] { "ВКонтакте", "Facebook", "Twitter" })
					Assert.Matches("AUTHENTICATE {service=" + network + "}\n.*SHARE {service=" + network
						+ @", text=Pulsar Портативная колонка Boom 10 по цене 3990(,0+)? руб\. http://127\.0\.0\.1:\d+/product/1009}", intents);
				// Each network signs in once, so three sign-ins serve four shares.
				Assert.Equal(3, Regex.Matches(intents, "AUTHENTICATE").Count);
				Assert.Equal(4, Regex.Matches(intents, "SHARE").Count);
			}
		}
	}
}
