// The replacement shop server (see ShopServer.cs): regions, stores, categories, products, search, reviews, sales, recommendations, auctions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Stubs.Shop
{
	public sealed partial class ShopServer
	{
		const int DefaultLimit = 30, MaxLimit = 100;
		readonly DateTime _startDay = Today;
		int _lastReviewId;

		// Local time without an offset, as the client compares it with DateTime.Now (OnSaleSpan).
		static DateTime Now
		{
			get
			{
				var now = DateTime.Now;
				return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Unspecified);
			}
		}

		static DateTime Today
		{
			get { return Now.Date; }
		}

		#region Helpers

		SeedRegion RegionArg(Call c)
		{
			int id = c.Arg<int>("RegionId");
			return _seed.Regions.Find(r => r.Id == id) ?? throw new ShopError("InvalidRegionId");
		}

		SeedProduct ProductArg(Call c)
		{
			return ProductById(c.Arg<int>("ProductId"));
		}

		SeedProduct ProductById(int id)
		{
			SeedProduct product;
			return _products.TryGetValue(id, out product) ? product : throw new ShopError("InvalidProductId");
		}

		static int Stock(SeedProduct p, SeedRegion r)
		{
			return r.Stores.Sum(s => p.StockAt(s.Id));
		}

		IEnumerable<SeedProduct> InStock(IEnumerable<SeedProduct> products, SeedRegion r)
		{
			return products.Where(p => Stock(p, r) > 0);
		}

		IEnumerable<SeedProduct> ProductsByIds(IEnumerable<int> ids)
		{
			return ids.Where(_products.ContainsKey).Select(id => _products[id]);
		}

		string ImageUrl(string name, string size)
		{
			return Url + "img/" + name + "-" + size + ".png";
		}

		IEnumerable<SeedReview> ReviewsOf(SeedProduct p)
		{
			return _seed.Reviews.Where(r => r.ProductId == p.Id);
		}

		float RatingOf(SeedProduct p)
		{
			return (float)ReviewsOf(p).Select(r => r.Rating).DefaultIfEmpty().Average();
		}

		ProductProperty BrandOf(SeedProduct p)
		{
			var brand = _seed.Brands.Find(b => b.Id == p.Brand);
			return brand == null ? null : new ProductProperty { Id = brand.Id, Title = brand.Title, Url = Url + "brand/" + brand.Id };
		}

		/// <summary>Today's product of the day: the seed's list taken in turn by day from its first on the day the server started, skipping what the region lacks.</summary>
		SeedProduct ProductOfTheDay(SeedRegion r)
		{
			var ids = _seed.ProductsOfTheDay;
			return Enumerable.Range(0, ids.Count).Select(i => _products[ids[((Today - _startDay).Days + i) % ids.Count]])
				.FirstOrDefault(p => Stock(p, r) > 0);
		}

		ProductSaleInterval SaleOf(SeedProduct p, SeedRegion r)
		{
			if (ProductOfTheDay(r) == p)
				return new ProductSaleInterval { From = Today, To = Today.AddDays(1), Qty = Stock(p, r) };
			var action = _seed.Actions.Find(a => a.ProductIds.Contains(p.Id));
			return action == null ? null : new ProductSaleInterval { From = _startDay, To = _startDay.AddDays(action.Days) };
		}

		ProductInfo Info(SeedProduct p, SeedRegion r)
		{
			return new ProductInfo {
				Id = p.Id, SKU = p.Sku, Name = p.Name, Brand = BrandOf(p), ShortDescription = p.Short, KeyFeatures = p.Features,
				OldPrice = p.OldPrice, OfflinePrice = p.OfflinePrice ?? p.Price, OnlinePrice = p.Price, InStock = Stock(p, r) > 0,
				OnSale = SaleOf(p, r), Rating = RatingOf(p), Url = Url + "product/" + p.Id, MobileUrl = Url + "m/product/" + p.Id,
				Image = new ProductImage { Small = ImageUrl("p" + p.Id + "-1", "s"), Original = ImageUrl("p" + p.Id + "-1", "l") }
			};
		}

		List<ProductInfo> Infos(IEnumerable<SeedProduct> products, SeedRegion r)
		{
			return products.Select(p => Info(p, r)).ToList();
		}

		/// <summary>Orders by Order {Type, Direction} (names of the 008 enums), then by id so that pages never overlap.</summary>
		IEnumerable<SeedProduct> Sort(IEnumerable<SeedProduct> products, SeedRegion r, JObject order)
		{
			var type = ProductsOrderingType.Popular;
			var direction = ProductsOrderingDirection.DESC;
			if (order != null && (!Enum.TryParse((string)order["Type"], true, out type) || !Enum.IsDefined(typeof(ProductsOrderingType), type)
				|| !Enum.TryParse((string)order["Direction"] ?? "ASC", true, out direction) || !Enum.IsDefined(typeof(ProductsOrderingDirection), direction)))
				throw new ShopError("ProtocolViolation");
			Func<SeedProduct, decimal> key;
			switch (type)
			{
				case ProductsOrderingType.Price: key = p => p.Price; break;
				case ProductsOrderingType.Count: key = p => Stock(p, r); break;
				case ProductsOrderingType.Rating: key = p => (decimal)RatingOf(p); break;
				default: key = p => p.Popularity + _orders.Where(o => o.Details.StatusCode != CanceledStatus).SelectMany(o => o.Details.Items).Where(i => i.Id == p.Id).Sum(i => i.Qty); break;
			}
			return (direction == ProductsOrderingDirection.DESC ? products.OrderByDescending(key) : products.OrderBy(key)).ThenBy(p => p.Id);
		}

		static void Paging(Call c, int count, out int limit, out int offset, int defaultLimit = DefaultLimit)
		{
			limit = Math.Min(Math.Max(c.Arg<int?>("Limit") ?? defaultLimit, 1), MaxLimit);
			offset = Math.Min(Math.Max(c.Arg<int?>("Offset") ?? 0, 0), count);
		}

		/// <summary>Sorts, then cuts one page: Total, Limit, Offset and the page's products.</summary>
		T Page<T>(Call c, IEnumerable<SeedProduct> products, SeedRegion r, Func<int, int, int, List<ProductInfo>, T> make)
		{
			var all = Sort(products, r, c.Arg<JObject>("Order")).ToList();
			int limit, offset;
			Paging(c, all.Count, out limit, out offset);
			return make(all.Count, limit, offset, Infos(all.Skip(offset).Take(limit), r));
		}

		#endregion

		object GetRegions(Call c)
		{
			return new RegionList { Regions = _seed.Regions.Select(r => new Veltenex.Client.Common.Logic.Services.Communication.Protocol.RegionInfo { Id = r.Id, Name = r.Name, Location = r.Location }).ToList() };
		}

		object GetStores(Call c)
		{
			return new StoreList {
				Stores = RegionArg(c).Stores.Select(s => new StoreInfo {
					Id = s.Id, Name = s.Name, Address = s.Address, Location = s.Location, IsPostamat = s.IsPostamat,
					Metro = s.Metro == null ? null : new MetroInfo {
						Station = s.Metro.Station,
						Line = new MetroLineInfo { Id = s.Metro.Line.Id, Name = s.Metro.Line.Name, Img = s.Metro.Line.Img }
					}
				}).ToList()
			};
		}

		Category FindCategory(List<Category> categories, int id)
		{
			foreach (var category in categories ?? new List<Category>())
			{
				var found = category.Id == id ? category : FindCategory(category.Children, id);
				if (found != null)
					return found;
			}
			return null;
		}

		// Children always come as a list (empty at a leaf or below the requested depth): the catalogue screens add to it.
		static List<Category> CopyTree(List<Category> categories, int levels)
		{
			return (categories ?? new List<Category>()).Select(x => new Category {
				Id = x.Id, Name = x.Name, Children = levels > 1 ? CopyTree(x.Children, levels - 1) : new List<Category>()
			}).ToList();
		}

		object GetCategoriesTree(Call c)
		{
			RegionArg(c);
			var parentId = c.Arg<int?>("ParentId");
			var level = parentId == null ? _seed.Categories : (FindCategory(_seed.Categories, parentId.Value) ?? throw new ShopError("InvalidCategoryId")).Children;
			return new Categories { CategoriesTree = CopyTree(level, c.Arg<int?>("Levels") ?? int.MaxValue) };
		}

		bool IsInCategory(SeedProduct p, int categoryId)
		{
			for (int id = p.Category; id != 0; _parentCategory.TryGetValue(id, out id))
				if (id == categoryId)
					return true;
			return false;
		}

		/// <summary>Filters: {"Type":"price","Values":[min, max]} (either may be empty) and {"Type":"brand","Values":[brand ids]}.</summary>
		static Func<SeedProduct, bool> Filter(ProductsFilter filter)
		{
			var values = filter.Values ?? new List<string>();
			Func<int, decimal?> bound = i => i < values.Count && !string.IsNullOrWhiteSpace(values[i]) ? decimal.Parse(values[i], CultureInfo.InvariantCulture) : (decimal?)null;
			switch ((filter.Type ?? "").ToLowerInvariant())
			{
				case "price":
					decimal? min = bound(0), max = bound(1);
					return p => (min == null || p.Price >= min) && (max == null || p.Price <= max);
				case "brand":
					return p => values.Contains(p.Brand.ToString(CultureInfo.InvariantCulture));
				default:
					throw new ShopError("ProtocolViolation");
			}
		}

		object GetCategoryProducts(Call c)
		{
			var r = RegionArg(c);
			int categoryId = c.Arg<int>("CategoryId");
			if (!_parentCategory.ContainsKey(categoryId))
				throw new ShopError("InvalidCategoryId");
			var products = _seed.Products.Where(p => IsInCategory(p, categoryId));
			foreach (var filter in c.Arg<List<ProductsFilter>>("Filters") ?? new List<ProductsFilter>())
				products = products.Where(Filter(filter));
			return Page(c, products, r, (total, limit, offset, page) => new CategoryProducts { Total = total, Limit = limit, Offset = offset, Products = page });
		}

		object GetProductDetails(Call c)
		{
			var r = RegionArg(c);
			var p = ProductArg(c);
			var reviews = ReviewsOf(p).ToList();
			var boughtWith = _orders.Where(o => o.Details.Items.Any(i => i.Id == p.Id)).SelectMany(o => o.Details.Items).Select(i => i.Id).Where(id => id != p.Id).Distinct();
			return new ProductDetails {
				Id = p.Id, SKU = p.Sku, Name = p.Name, ShortDescription = p.Short, KeyFeatures = p.Features, Description = p.Description,
				OldPrice = p.OldPrice, OfflinePrice = p.OfflinePrice ?? p.Price, OnlinePrice = p.Price, OnSale = SaleOf(p, r),
				StockLevels = r.Stores.Where(s => p.StockAt(s.Id) > 0).Select(s => new ProductStockLevel { StoreId = s.Id, Qty = p.StockAt(s.Id) }).ToList(),
				MediaGallery = Enumerable.Range(1, p.Images).Select(n => "p" + p.Id + "-" + n)
					.Select(name => new ProductImageDetails { SmallImage = ImageUrl(name, "s"), MediumImage = ImageUrl(name, "m"), LargeImage = ImageUrl(name, "l") }).ToList(),
				Brand = BrandOf(p),
				Specifications = p.Specs.Select(g => new ProductSpecification {
					Group = g.Key, Properties = g.Value.Select(v => new ProductSpecificationProperty { Name = v.Key, Value = v.Value }).ToList()
				}).ToList(),
				Accessories = Infos(ProductsByIds(p.Accessories), r), UpSell = Infos(ProductsByIds(p.Similar), r), CrossSell = Infos(ProductsByIds(boughtWith), r),
				Services = p.Services, Reviews = new ProductReviews { Count = reviews.Count, AverageRating = RatingOf(p) },
				Url = Url + "product/" + p.Id, MobileUrl = Url + "m/product/" + p.Id
			};
		}

		// An exact SKU or barcode finds that product; otherwise every word of the term must occur in brand, name or category.
		object SearchProducts(Call c)
		{
			var r = RegionArg(c);
			var term = (c.Arg<string>("Term") ?? "").Trim();
			var found = _seed.Products.Where(p => p.Sku == term || p.Barcode == term).ToList();
			if (found.Count == 0 && term.Length > 0)
			{
				var words = term.ToLowerInvariant().Split(new[] { ' ', ',', '.', '-', '"' }, StringSplitOptions.RemoveEmptyEntries);
				found = _seed.Products.Where(p => {
					var text = ((BrandOf(p)?.Title ?? "") + " " + p.Name + " " + FindCategory(_seed.Categories, p.Category)?.Name).ToLowerInvariant();
					return words.All(text.Contains);
				}).ToList();
			}
			return Page(c, found, r, (total, limit, offset, page) => new FoundProducts { Total = total, Limit = limit, Offset = offset, Products = page });
		}

		object GetProductReviews(Call c)
		{
			var reviews = ReviewsOf(ProductArg(c)).OrderByDescending(x => x.PlacedAt).ThenByDescending(x => x.Id).ToList();
			int limit, offset;
			Paging(c, reviews.Count, out limit, out offset);
			return new ProductReviewList {
				Total = reviews.Count, Limit = limit, Offset = offset,
				Reviews = reviews.Skip(offset).Take(limit).Select(x => new Review { Id = x.Id, Text = x.Text, PlacedAt = x.PlacedAt, Author = x.Author, Rating = x.Rating }).ToList()
			};
		}

		object PlaceProductReview(Call c)
		{
			var p = ProductArg(c);
			string name = c.Arg<string>("DisplayName"), email = c.Arg<string>("Email"), text = c.Arg<string>("Text");
			int rating = c.Arg<int>("Rating");
			if (string.IsNullOrWhiteSpace(name) || name.Length > 100)
				throw new ShopError("InvalidDisplayName");
			if (!IsEmail(email))
				throw new ShopError("InvalidEmail");
			if (string.IsNullOrWhiteSpace(text) || text.Length > 5000)
				throw new ShopError("InvalidText");
			if (rating < 1 || rating > 5)
				throw new ShopError("InvalidRatingValue");
			_seed.Reviews.Add(new SeedReview { Id = ++_lastReviewId, ProductId = p.Id, Author = name.Trim(), Email = email, Text = text.Trim(), Rating = rating, PlacedAt = Now });
			return null;
		}

		#region Sales

		IEnumerable<SeedProduct> SaleProducts(SaleType type, SeedRegion r)
		{
			switch (type)
			{
				case SaleType.ProductsOfTheDay:
				case SaleType.ProductsOfTheDayMobile:
					return new[] { ProductOfTheDay(r) }.Where(p => p != null);
				case SaleType.NewProducts:
					return InStock(_seed.Products.Where(p => p.New), r).OrderByDescending(p => p.Id);
				default:
					return InStock(_seed.Products.Where(p => p.OldPrice > p.Price), r).OrderByDescending(p => p.Popularity);
			}
		}

		ActionInfo ActionOf(SeedAction a, SeedRegion r)
		{
			return new ActionInfo { Id = a.Id, Name = a.Name, Description = a.Description, Image = ImageUrl(a.Image, "l"), Products = Infos(ProductsByIds(a.ProductIds), r) };
		}

		// Each list holds at most the requested count; a list not asked for (null or 0) stays null, and so does Auction.
		object GetSales(Call c)
		{
			var r = RegionArg(c);
			var types = c.Arg<SaleTypes>("SaleTypes") ?? new SaleTypes();
			Func<IEnumerable<SeedProduct>, int?, List<ProductInfo>> take = (products, count) => count > 0 ? Infos(products.Take(count.Value), r) : null;
			return new Sales {
				ProductsOfTheDay = take(SaleProducts(SaleType.ProductsOfTheDay, r), types.ProductsOfTheDay),
				ProductsOfTheDayMobile = take(SaleProducts(SaleType.ProductsOfTheDayMobile, r), types.ProductsOfTheDayMobile),
				NewProducts = take(SaleProducts(SaleType.NewProducts, r), types.NewProducts),
				ProductsOnSale = take(SaleProducts(SaleType.ProductsOnSale, r), types.ProductsOnSale),
				ProductsSuperSale = take(InStock(_seed.Products.Where(p => p.OldPrice > p.Price), r).OrderByDescending(p => (p.OldPrice - p.Price) / p.OldPrice), types.ProductsSuperSale),
				ProductsPopular = take(Sort(InStock(_seed.Products, r), r, null), types.ProductsPopular),
				Actions = types.Actions > 0 ? _seed.Actions.Take(types.Actions.Value).Select(a => ActionOf(a, r)).ToList() : null
			};
		}

		object GetSaleProducts(Call c)
		{
			var r = RegionArg(c);
			return Page(c, SaleProducts(c.EnumArg<SaleType>("SaleType", "ProtocolViolation"), r), r, (total, limit, offset, page) => new ProductList { Total = total, Limit = limit, Offset = offset, Products = page });
		}

		object GetActionProducts(Call c)
		{
			var r = RegionArg(c);
			int actionId = c.Arg<int>("ActionId");
			var action = _seed.Actions.Find(a => a.Id == actionId) ?? throw new ShopError("InvalidActionId");
			return Page(c, ProductsByIds(action.ProductIds), r, (total, limit, offset, page) => new ProductList { Total = total, Limit = limit, Offset = offset, Products = page });
		}

		// ProductType names two of the SaleType lists.
		object GetPushedProducts(Call c)
		{
			var r = RegionArg(c);
			var type = (SaleType)Enum.Parse(typeof(SaleType), c.EnumArg<ProductType>("ProductType", "ProtocolViolation").ToString());
			var products = Infos(SaleProducts(type, r), r);
			return new ProductsList { Total = products.Count, Products = products };
		}

		// Similar products for Similar, accessories for the other types: those in stock in the region, less the items asked about.
		object GetRecommendations(Call c)
		{
			var r = RegionArg(c);
			bool similar = c.EnumArg<RecommendationType>("Type", "ProtocolViolation") == RecommendationType.Similar;
			var items = (c.Arg<List<int>>("ItemsIds") ?? new List<int>()).Select(ProductById).ToList();
			var found = InStock(ProductsByIds(items.SelectMany(p => similar ? p.Similar : p.Accessories).Distinct()), r).Except(items).ToList();
			int limit, offset;
			Paging(c, 0, out limit, out offset);
			return new ProductsList { Total = found.Count, Products = Infos(found.Take(limit), r) };
		}

		#endregion

		#region Auctions

		SeedAuction AuctionArg(Call c)
		{
			int id = c.Arg<int>("AuctionId");
			return _seed.Auctions.Find(a => a.Id == id) ?? throw new ShopError("InvalidAuctionId");
		}

		object GetAuctionBets(Call c)
		{
			return new AuctionBetList { Bets = AuctionArg(c).Bets.OrderByDescending(b => b.Id).ToList() };
		}

		// A bet must top every bet so far; a device session bets as a guest.
		object RaiseAuctionBet(Call c)
		{
			var auction = AuctionArg(c);
			var value = c.Arg<decimal>("BetValue");
			if (auction.Bets.Any(b => b.PriceAfter >= value))
				throw new ShopError("AuctionAlreadyRaised");
			auction.Bets.Add(new AuctionBet { Id = auction.Bets.Select(b => b.Id).DefaultIfEmpty().Max() + 1, UserName = c.Session.User?.DisplayName ?? "Гость", PriceAfter = value, PlacedAt = Now });
			return null;
		}

		#endregion
	}
}
