using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Stubs.Shop;
using Xunit;

namespace Veltenex.Tests
{
	// The replacement shop server's own rules, over HTTP with JSON as the client sends it.
	public class ShopServerTests : IDisposable
	{
		const int Moscow = 1, TvAudioVideo = 1;
		const int NoStockInMoscow = 1005, ThreeInMoscow = 1012, HdmiCable = 1011;

		readonly ShopServer _server = new ShopServer { Log = TextWriter.Null };
		readonly HttpClient _http = new HttpClient();
		readonly string _key;

		public ShopServerTests()
		{
			_server.Start();
			_key = Send<Session>("GetSessionForDevice", new { DeviceId = "device-1" }).Result.SessionKey;
		}

		public void Dispose()
		{
			_http.Dispose();
			_server.Stop();
		}

		// Params keyed by the property names, holding the 008 objects themselves, as BaseCommunicationService builds them.
		Response<T> Send<T>(string method, object parameters, string key = null)
		{
			var request = new Request {
				ApplicationId = "TI[Live]", ApplicationVersion = "1.0", ProtocolVersion = 1, RequestId = 1, Method = method, SessionKey = key,
				Params = parameters.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parameters))
			};
			var body = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
			var reply = _http.PostAsync(_server.Url, body).Result.Content.ReadAsStringAsync().Result;
			return JsonConvert.DeserializeObject<Response<T>>(reply);
		}

		Response<CategoryProducts> CategoryPage(int? limit, int? offset, ProductsFilter[] filters = null)
		{
			return Send<CategoryProducts>("GetCategoryProducts", new {
				RegionId = Moscow, CategoryId = TvAudioVideo, Limit = limit, Offset = offset,
				Order = new ProductsOrdering(ProductsOrderingType.Price, ProductsOrderingDirection.ASC), Filters = filters
			}, _key);
		}

		Response<OrderResultInfo> PlaceOrder(OrderItem[] items, ShippingInfo shipping = null, BillingInfo billing = null, LooseAddress address = null)
		{
			return Send<OrderResultInfo>("PlaceOrder", new {
				RegionId = Moscow, Items = items, CouponCode = (string)null, LoyaltyCard = (string)null, Shipping = shipping, ShippingAddress = address, Billing = billing
			}, _key);
		}

		[Fact]
		public void UnknownKeyIsDeniedAndDeviceSessionGetsNoUserInfo()
		{
			Assert.Equal("AccessDenied", Send<RegionList>("GetRegions", new { }, "no-such-key").Error);

			var userInfo = Send<UserInfo>("GetUserInfo", new { }, _key);
			Assert.Null(userInfo.Error);
			Assert.Null(userInfo.Result);

			Assert.Null(Send<object>("DropSession", new { }, _key).Error);
			Assert.Equal("AccessDenied", Send<RegionList>("GetRegions", new { }, _key).Error);
		}

		[Fact]
		public void CategoryPagesCoverTotalOnceInPriceOrder()
		{
			var all = CategoryPage(100, null).Result;
			var paged = new List<ProductInfo>();
			for (int offset = 0; offset < all.Total; offset += 4)
			{
				var page = CategoryPage(4, offset).Result;
				Assert.Equal(all.Total, page.Total);
				Assert.Equal(offset, page.Offset);
				paged.AddRange(page.Products);
			}

			Assert.Equal(all.Products.Select(p => p.Id), paged.Select(p => p.Id));
			Assert.Equal(all.Total, paged.Select(p => p.Id).Distinct().Count());
			Assert.Equal(paged.Select(p => p.OnlinePrice).OrderBy(p => p), paged.Select(p => p.OnlinePrice));
		}

		[Fact]
		public void PriceFilterKeepsOnlyProductsInRange()
		{
			var all = CategoryPage(100, null).Result;
			var filtered = CategoryPage(100, null, new[] { new ProductsFilter { Type = "price", Values = new List<string> { "1000", "5000" } } }).Result;

			Assert.Equal(all.Products.Count(p => p.OnlinePrice >= 1000 && p.OnlinePrice <= 5000), filtered.Total);
			Assert.NotEmpty(filtered.Products);
			Assert.All(filtered.Products, p => Assert.InRange(p.OnlinePrice.Value, 1000m, 5000m));
		}

		[Fact]
		public void PlaceOrderMarksItemsThatTheRegionCannotSupply()
		{
			var result = PlaceOrder(new[] {
				new OrderItem { ProductId = NoStockInMoscow, Qty = 1 },
				new OrderItem { ProductId = ThreeInMoscow, Qty = 50 },
				new OrderItem { ProductId = HdmiCable, Qty = 1 }
			});

			Assert.Null(result.Error);
			Assert.Equal(new[] { "OutOfStock", "RequestedTooMuch", null }, result.Result.Items.Select(i => i.Error));
			Assert.Equal("ChooseShippingMethod", result.Result.Shipping.Error);
			Assert.NotNull(result.Result.Shipping.Method);
			Assert.NotNull(result.Result.Billing.Method);
			Assert.Null(result.Result.OrderId);
		}

		[Fact]
		public void PickupOrderIsPlacedOnceAllIsChosenAndTakesTheStock()
		{
			var items = new[] { new OrderItem { ProductId = ThreeInMoscow, Qty = 3 } };
			var shipping = new ShippingInfo { Method = DeliveryType.StorePickup.ToString() };

			var probe = PlaceOrder(items, shipping).Result;
			Assert.Equal("ChooseStoreId", probe.Shipping.Method.Error);
			Assert.Null(probe.OrderId);

			shipping.Options = new ShippingMethodOptions { StoreId = probe.Shipping.Method.Options.Single().StoreId };
			var contact = new LooseAddress { Customer = "Анна Петрова", PhoneNumber = "+7 (912) 345-6789", Email = "test@example.com" };
			var placed = PlaceOrder(items, shipping, new BillingInfo { Method = BillingType.Store.ToString() }, contact).Result;
			Assert.NotNull(placed.OrderId);

			var history = Send<OrderList>("GetOrdersHistory", new { Limit = (int?)null, Offset = (int?)null }, _key).Result;
			Assert.Equal(placed.OrderId, history.Orders.Single().Id);
			Assert.Equal("OutOfStock", PlaceOrder(items).Result.Items.Single().Error);
		}
	}
}
