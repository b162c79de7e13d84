// The replacement shop server's data (see ShopServer.cs): the shape of seed.json, loaded once into memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Stubs.Shop
{
	/// <summary>
	/// Holds the shape of seed.json. LoadSeed reads it into memory, indexes products by id and each
	/// category by its parent (0 for a top-level one), makes each user's address list that user's
	/// address book, and sets the id counters from the largest seeded ids.
	/// </summary>
	sealed class Seed
	{
		public List<SeedRegion> Regions;
		public List<Category> Categories;
		public List<ProductProperty> Brands;
		public List<SeedProduct> Products;
		public List<SeedReview> Reviews;
		public List<int> ProductsOfTheDay;
		public List<SeedAction> Actions;
		public List<SeedCoupon> Coupons;
		public List<SeedUser> Users;
		public List<SeedAuction> Auctions = new List<SeedAuction>();
	}

	sealed class SeedRegion : Veltenex.Client.Common.Logic.Services.Communication.Protocol.RegionInfo
	{
		public List<ShippingOption> Zones = new List<ShippingOption>();
		public List<StoreInfo> Stores = new List<StoreInfo>();
	}

	sealed class SeedProduct
	{
		public int Id, Brand, Category, Popularity, Images = 1;
		public string Sku, Barcode, Name, Short, Features, Description;
		public decimal Price;
		public decimal? OldPrice, OfflinePrice;
		public bool New;
		/// <summary>Store id → quantity; orders take from it and cancellations give back.</summary>
		public Dictionary<int, int> Stock = new Dictionary<int, int>();
		/// <summary>Specification group → property → value.</summary>
		public Dictionary<string, Dictionary<string, string>> Specs = new Dictionary<string, Dictionary<string, string>>();
		public List<int> Accessories = new List<int>(), Similar = new List<int>();
		public List<ProductService> Services = new List<ProductService>();

		public int StockAt(int storeId)
		{
			int qty;
			return Stock.TryGetValue(storeId, out qty) ? qty : 0;
		}
	}

	sealed class SeedReview : Review
	{
		public int ProductId;
		public string Email;
	}

	sealed class SeedAction
	{
		public int Id, Days;
		public string Name, Description, Image;
		public List<int> ProductIds = new List<int>();
	}

	sealed class SeedAuction
	{
		public int Id;
		public List<AuctionBet> Bets = new List<AuctionBet>();
	}

	sealed class SeedCoupon
	{
		public string Code;
		public decimal Percent;
	}

	sealed class SeedUser : UserInfo
	{
		public string Password;
		public List<LooseAddress> Addresses = new List<LooseAddress>();
	}

	public sealed partial class ShopServer
	{
		Seed _seed;
		Dictionary<int, SeedProduct> _products;
		Dictionary<int, int> _parentCategory;

		void LoadSeed(string path)
		{
			_seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(path));
			_products = _seed.Products.ToDictionary(p => p.Id);
			_parentCategory = new Dictionary<int, int>();
			IndexCategories(_seed.Categories, 0);
			foreach (var user in _seed.Users)
				_addressBooks["user:" + user.Id] = user.Addresses;
			_lastUserId = _seed.Users.Max(u => u.Id);
			_lastAddressId = _seed.Users.SelectMany(u => u.Addresses).Select(a => a.Id ?? 0).DefaultIfEmpty().Max();
			_lastReviewId = _seed.Reviews.Select(r => r.Id).DefaultIfEmpty().Max();
		}

		void IndexCategories(List<Category> categories, int parentId)
		{
			foreach (var category in categories ?? new List<Category>())
			{
				_parentCategory[category.Id] = parentId;
				IndexCategories(category.Children, category.Id);
			}
		}
	}
}
