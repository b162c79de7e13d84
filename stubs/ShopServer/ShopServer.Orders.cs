// The replacement shop server (see ShopServer.cs): the basket calculator and orders, express orders, order history.
using System;
using System.Collections.Generic;
using System.Linq;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Stubs.Shop
{
	public sealed partial class ShopServer
	{
		// DeliveryType and BillingType values (008 [Flags] enums); the names on the wire are the enums' own names.
		const int Pickup = 1, Courier = 2;
		const int PayInStore = 1, PayCourier = 2, PayGiftCard = 4;
		const int MaxQty = 99, FirstOrderNumber = 100000000, DefaultOrdersLimit = 20;
		const string NewStatus = "new", CanceledStatus = "rejected";

		sealed class Taken
		{
			public SeedProduct Product;
			public int StoreId, Qty;
		}

		sealed class StoredOrder
		{
			public OrderDetails Details;
			public string Owner;
			public List<Taken> Taken = new List<Taken>();
		}

		readonly List<StoredOrder> _orders = new List<StoredOrder>();

		/// <summary>Every name of the enum whose value is one of <paramref name="values"/>, e.g. all aliases of StorePickup.</summary>
		static List<string> MethodNames<TEnum>(params int[] values)
		{
			return Enum.GetNames(typeof(TEnum)).Where(n => values.Contains(Convert.ToInt32(Enum.Parse(typeof(TEnum), n)))).ToList();
		}

		/// <summary>0 when no method is given, -1 for a name the enum lacks.</summary>
		static int MethodValue<TEnum>(string name)
		{
			if (string.IsNullOrEmpty(name))
				return 0;
			return Enum.GetNames(typeof(TEnum)).Contains(name) ? Convert.ToInt32(Enum.Parse(typeof(TEnum), name)) : -1;
		}

		// The names the order screens show (OrderDetailsView).
		static string ShippingName(int value)
		{
			return value == Pickup ? "StorePickup" : "Courier";
		}

		static string BillingName(int value)
		{
			return value == PayInStore ? "Store" : value == PayCourier ? "CashOnDelivery" : "GiftCard";
		}

		StoredOrder NewOrder(Call c, SeedRegion r, bool express)
		{
			int id = _orders.Count + 1;
			var order = new StoredOrder {
				Owner = c.Session.Owner,
				Details = new OrderDetails {
					Id = id, IncrementId = (FirstOrderNumber + id).ToString(), RegionId = r.Id, PlacedAt = Now, Express = express,
					Status = "Новый", StatusCode = NewStatus, Items = new List<OrderDetailsItem>()
				}
			};
			_orders.Add(order);
			return order;
		}

		// Takes qty of p from the stores in turn; the caller has checked that they hold enough.
		static void TakeStock(StoredOrder order, SeedProduct p, int qty, IEnumerable<StoreInfo> stores)
		{
			foreach (var store in stores)
			{
				int take = Math.Min(qty, p.StockAt(store.Id));
				if (take <= 0)
					continue;
				p.Stock[store.Id] -= take;
				order.Taken.Add(new Taken { Product = p, StoreId = store.Id, Qty = take });
				qty -= take;
			}
		}

		/// <summary>
		/// The basket's calculator: checks items, shipping and billing, and prices what it can. Items, Shipping (with
		/// Method), Billing (with Method) and ShippingAddress are always present. Once everything is chosen and valid the
		/// order is placed for real: stock is taken and OrderId is set.
		/// </summary>
		object PlaceOrder(Call c)
		{
			var r = RegionArg(c);
			var items = c.Arg<List<OrderItem>>("Items");
			if (items == null || items.Count == 0)
				throw new ShopError("CartIsEmpty");
			string couponCode = c.Arg<string>("CouponCode"), loyaltyCard = c.Arg<string>("LoyaltyCard");
			var coupon = string.IsNullOrEmpty(couponCode) ? null : _seed.Coupons.Find(x => string.Equals(x.Code, couponCode, StringComparison.OrdinalIgnoreCase)) ?? throw new ShopError("InvalidCouponCode");
			if (!string.IsNullOrEmpty(loyaltyCard) && !loyaltyCard.All(char.IsDigit))
				throw new ShopError("InvalidLoyaltyCard");
			var shipping = c.Arg<ShippingInfo>("Shipping") ?? new ShippingInfo();
			var billing = c.Arg<BillingInfo>("Billing") ?? new BillingInfo();
			var address = c.Arg<LooseAddress>("ShippingAddress");
			var result = new OrderResultInfo {
				Items = new List<OrderItemResult>(), ShippingAddress = new AddressValidationResult(),
				Shipping = new ShippingResult { Method = new ShippingMethodResult() }, Billing = new BillingResult { Method = new BillingMethodResult() }
			};

			var lines = new List<Tuple<SeedProduct, OrderItem, OrderItemResult, List<ProductService>>>();
			foreach (var item in items)
			{
				var row = new OrderItemResult { ProductId = item.ProductId, Services = item.Services };
				result.Items.Add(row);
				SeedProduct p;
				var serviceIds = (item.Services ?? new List<AdditionalService>()).Select(s => s.ServiceId).ToList();
				if (!_products.TryGetValue(item.ProductId, out p))
					row.Error = "InvalidProductId";
				else if (item.Qty <= 0 || item.Qty > MaxQty)
					row.Error = "InvalidQtyValue";
				else if (serviceIds.Any(id => p.Services.All(s => s.Id != id)))
					row.Error = "InvalidServiceId";
				if (row.Error != null)
					continue;
				var services = p.Services.Where(s => serviceIds.Contains(s.Id)).ToList();
				row.RowSubtotal = (p.Price + services.Sum(s => s.Price ?? 0)) * item.Qty;
				row.RowDiscount = coupon == null ? 0 : Math.Round(row.RowSubtotal.Value * coupon.Percent / 100, 2);
				row.RowTotal = row.RowSubtotal - row.RowDiscount;
				int stock = Stock(p, r);
				row.Error = stock == 0 ? "OutOfStock" : item.Qty > stock ? "RequestedTooMuch" : null;
				if (row.Error == null)
					lines.Add(Tuple.Create(p, item, row, services));
			}
			result.Subtotal = lines.Sum(l => l.Item3.RowSubtotal);
			result.Discount = lines.Sum(l => l.Item3.RowDiscount);

			// Shipping: pickup from a store that holds every item, or courier to one of the region's zones.
			var stores = r.Stores.Where(s => lines.All(l => l.Item1.StockAt(s.Id) >= l.Item2.Qty)).ToList();
			var methods = new List<int>();
			if (stores.Count > 0)
				methods.Add(Pickup);
			if (r.Zones.Count > 0)
				methods.Add(Courier);
			result.Shipping.Methods = MethodNames<DeliveryType>(methods.ToArray());
			int method = MethodValue<DeliveryType>(shipping.Method);
			var options = shipping.Options ?? new ShippingMethodOptions();
			if (method == 0)
				result.Shipping.Error = "ChooseShippingMethod";
			else if (method != Pickup && method != Courier)
				result.Shipping.Error = "InvalidShippingMethod";
			else if (!methods.Contains(method))
				result.Shipping.Error = "UnavailableShippingMethod";
			else if (method == Pickup)
			{
				result.Shipping.Method.Options = stores.Select(s => new ShippingOption { StoreId = s.Id, Title = s.Name, Description = s.Address }).ToList();
				result.ShippingCost = 0;
				if (options.StoreId == null)
					result.Shipping.Method.Error = "ChooseStoreId";
				else if (stores.All(s => s.Id != options.StoreId))
					result.Shipping.Method.Error = "InvalidStoreId";
			}
			else
			{
				result.Shipping.Method.Options = r.Zones.Select(z => new ShippingOption { ZoneId = z.ZoneId, Title = z.Title, Cost = z.Cost, Description = z.Description }).ToList();
				var zone = r.Zones.Find(z => z.ZoneId == options.ZoneId);
				if (options.ZoneId == null)
					result.Shipping.Method.Error = "ChooseZoneId";
				else if (zone == null)
					result.Shipping.Method.Error = "InvalidZoneId";
				else
					result.ShippingCost = zone.Cost;
			}

			// Billing: in the store or by gift card for pickup, cash to the courier or by gift card for delivery.
			var payments = method == Pickup ? new[] { PayInStore, PayGiftCard } : method == Courier ? new[] { PayCourier, PayGiftCard } : new[] { PayInStore, PayCourier, PayGiftCard };
			result.Billing.Methods = MethodNames<BillingType>(payments);
			int payment = MethodValue<BillingType>(billing.Method);
			if (payment == 0)
				result.Billing.Error = "ChooseBillingMethod";
			else if (payment != PayInStore && payment != PayCourier && payment != PayGiftCard)
				result.Billing.Error = "InvalidBillingMethod";
			else if (!payments.Contains(payment))
				result.Billing.Error = "UnavailableBillingMethod";
			else if (payment == PayGiftCard && (string.IsNullOrEmpty(billing.Options?.CardNumber) || !billing.Options.CardNumber.All(char.IsDigit)))
				result.Billing.Method.Error = "InvalidCardNumber";
			result.GrandTotal = result.Subtotal - result.Discount + (result.ShippingCost ?? 0);

			bool chosen = result.Items.All(i => i.Error == null) && result.Shipping.Error == null && result.Shipping.Method.Error == null
				&& result.Billing.Error == null && result.Billing.Method.Error == null;
			if (address != null || chosen)
				result.ShippingAddress = CheckAddress(address ?? new LooseAddress(), method == Courier, chosen);
			if (!chosen || HasErrors(result.ShippingAddress))
				return result;

			var order = NewOrder(c, r, false);
			var details = order.Details;
			foreach (var line in lines)
			{
				details.Items.Add(new OrderDetailsItem {
					Id = line.Item1.Id, Name = (BrandOf(line.Item1)?.Title + " " + line.Item1.Name).Trim(), Price = line.Item1.Price, Qty = line.Item2.Qty,
					Discount = line.Item3.RowDiscount > 0 ? Math.Round(line.Item1.Price * coupon.Percent / 100, 2) : (decimal?)null,
					Services = line.Item4.Select(s => new AdditionalServiceDetails { Id = s.Id, Name = s.Name, Price = s.Price ?? 0, Qty = line.Item2.Qty }).ToList()
				});
				TakeStock(order, line.Item1, line.Item2.Qty, method == Pickup ? r.Stores.Where(s => s.Id == options.StoreId) : r.Stores);
			}
			details.Subtotal = result.Subtotal.Value;
			details.Discount = result.Discount.Value;
			details.ShippingCost = result.ShippingCost.Value;
			details.GrandTotal = result.GrandTotal.Value;
			details.Shipping = new ShippingInfo { Method = ShippingName(method), Options = options };
			details.Billing = new BillingInfo { Method = BillingName(payment), Options = payment == PayGiftCard ? billing.Options : null };
			details.ShippingAddress = address;
			result.OrderId = details.Id;
			result.OrderIncrementId = details.IncrementId;
			Print("[order] " + details.IncrementId + " placed: " + details.Items.Count + " item(s), " + details.GrandTotal + " руб., " + details.Shipping.Method + ", " + details.Billing.Method);
			return result;
		}

		object PlaceExpressOrder(Call c)
		{
			var r = RegionArg(c);
			var item = c.Arg<ExpressOrderItem>("Item") ?? new ExpressOrderItem();
			var customer = c.Arg<CustomerInfo>("Customer") ?? new CustomerInfo();
			SeedProduct p;
			if (!_products.TryGetValue(item.ProductId, out p))
				throw new ShopError("InvalidProductId");
			if (item.Qty <= 0 || item.Qty > MaxQty)
				throw new ShopError("InvalidQtyValue");
			if (Stock(p, r) < item.Qty)
				throw new ShopError("OutOfStock");
			if (string.IsNullOrWhiteSpace(customer.Name))
				throw new ShopError("InvalidCustomerName");
			if (!IsEmail(customer.Email))
				throw new ShopError("InvalidCustomerEmail");
			if (!IsPhone(customer.PhoneNumber))
				throw new ShopError("InvalidPhoneNumber");

			var order = NewOrder(c, r, true);
			var details = order.Details;
			details.Items.Add(new OrderDetailsItem { Id = p.Id, Name = (BrandOf(p)?.Title + " " + p.Name).Trim(), Price = p.Price, Qty = item.Qty, Services = new List<AdditionalServiceDetails>() });
			details.Subtotal = details.GrandTotal = p.Price * item.Qty;
			details.ShippingAddress = new LooseAddress { Customer = customer.Name, Email = customer.Email, PhoneNumber = customer.PhoneNumber };
			TakeStock(order, p, item.Qty, r.Stores);
			Print("[order] " + details.IncrementId + " express: " + p.Name + " x" + item.Qty + ", " + customer.Name + ", " + customer.PhoneNumber);
			return new ExpressOrder {
				Order = new ExpressOrderInfo { Id = details.Id, IncrementId = details.IncrementId },
				Message = "Заказ №" + details.IncrementId + " принят. Оператор свяжется с вами по телефону " + customer.PhoneNumber + "."
			};
		}

		StoredOrder OrderArg(Call c)
		{
			int id = c.Arg<int>("OrderId");
			return _orders.Find(o => o.Details.Id == id && o.Owner == c.Session.Owner) ?? throw new ShopError("InvalidOrderId");
		}

		// Newest first; Limit is always above 0 and Total counts all of the caller's orders, so the client's paging ends.
		object GetOrdersHistory(Call c)
		{
			var orders = _orders.Where(o => o.Owner == c.Session.Owner).Select(o => o.Details).OrderByDescending(o => o.Id).ToList();
			int limit, offset;
			Paging(c, orders.Count, out limit, out offset, DefaultOrdersLimit);
			return new OrderList {
				Total = orders.Count, Limit = limit, Offset = offset,
				Orders = orders.Skip(offset).Take(limit).Select(o => new OrderInfo {
					Id = o.Id, IncrementId = o.IncrementId, PlacedAt = o.PlacedAt, GrandTotal = o.GrandTotal, Express = o.Express, Status = o.Status, StatusCode = o.StatusCode
				}).ToList()
			};
		}

		object GetOrderDetails(Call c)
		{
			return OrderArg(c).Details;
		}

		// A new order can be cancelled: its stock goes back to the stores.
		object CancelOrder(Call c)
		{
			var order = OrderArg(c);
			if (order.Details.StatusCode != NewStatus)
				throw new ShopError("CantCancelOrder");
			foreach (var taken in order.Taken)
				taken.Product.Stock[taken.StoreId] += taken.Qty;
			order.Details.Status = "Отменён";
			order.Details.StatusCode = CanceledStatus;
			return null;
		}
	}
}
