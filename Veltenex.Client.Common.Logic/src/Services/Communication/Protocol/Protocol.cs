/*
 * Plain data classes describe the products, reviews, regions, sales, sessions and shipping data
 * that the client's communication protocol carries, as settable properties with no validation.
 * Most classes only hold values. ProductInfo alone computes things: read-only properties derive
 * image paths, a display name, a time left on sale, a sale status and a buy flag from its stored
 * fields. Every derived value is recomputed on each read, and none of them is stored.
 */
using System;
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	/// <summary>
	/// Stored prices, stock, sale window and image feed the read-only properties below. Those
	/// change whenever the stored fields change, and the time-based ones also change as the clock
	/// moves.
	/// </summary>
	[Serializable]
	public class ProductInfo
	{
		public int Id {
			get;
			set;
		}
		
		public string SKU {
			get;
			set;
		}
		
		public string Name {
			get;
			set;
		}
		
		public ProductProperty Brand {
			get;
			set;
		}
		
		public string ShortDescription {
			get;
			set;
		}
		
		public string KeyFeatures {
			get;
			set;
		}
		
		public decimal? OldPrice {
			get;
			set;
		}
		
		public decimal? OfflinePrice {
			get;
			set;
		}
		
		public decimal? OnlinePrice {
			get;
			set;
		}
		
		public bool InStock {
			get;
			set;
		}
		
		public ProductSaleInterval OnSale {
			get;
			set;
		}
		
		public ProductImage Image {
			get;
			set;
		}
		
		/// <summary>
		/// Both image getters give null rather than throwing when no Image is set.
		/// </summary>
		public string ImageSmall { 
			get {
				return (Image == null) ? null : Image.Small;
			}
		}
		
		public string ImageOriginal { 
			get {
				return (Image == null) ? null : Image.Original;
			}
		}
		
		public float Rating {
			get;
			set;
		}
		
		public string Url {
			get;
			set;
		}
		
		public string MobileUrl {
			get;
			set;
		}
		
		/// <summary>
		/// All three conditions must hold. A product with no OnSale window is not blocked by the
		/// sale check, because OnSaleSpan then reports TimeSpan.MaxValue.
		/// </summary>
		public bool CanBuy {
			get {
				return OnlinePrice != null && InStock && OnSaleSpan > TimeSpan.Zero;
			}
		}
		
		/// <summary>
		/// Time left until OnSale.To, measured against the local clock DateTime.Now. It goes
		/// negative once To has passed, and TimeSpan.MaxValue means there is no sale window at all.
		/// </summary>
		public TimeSpan OnSaleSpan {
			get {
				if(OnSale == null) {
					return TimeSpan.MaxValue;
				}
				return OnSale.To - DateTime.Now;
			}
		}
		
		/// <summary>
		/// A char is appended between the two parts. Brand.Title "Brand" and Name "X1" give "Brand
		/// X1". When Brand is set but Title is null, the result starts with a space.
		/// </summary>
		public string NameWithBrand {
			get {
				if(Brand != null) {
					return Brand.Title + ' ' + Name;
				}
				return Name;
			}
		}
		
		/// <summary>
		/// Reads OnSaleSpan once so that both checks see the same instant.
		/// </summary>
		public OnSaleStatus OnSaleStatus {
			get {
				TimeSpan span = OnSaleSpan;
				if(span == TimeSpan.MaxValue)
					return OnSaleStatus.NullOnSale;
				// Under one second counts as expired even while the span is still positive. With
				// To 0.5 seconds ahead, CanBuy can still be true while the status here is already
				// ExpiredAction.
				if(span.TotalSeconds < 1) {
					return OnSaleStatus.ExpiredAction;
				}
				return OnSaleStatus.ValidOnSale;
			}
		}
	}
	
	/// <summary>
	/// One page of results: Offset and Limit describe the page, Total the full count, and Products
	/// holds the items. ProductReviewList has the same shape for Review items.
	/// </summary>
	public class ProductList
	{
		public int Total {
			get;
			set;
		}
		
		public int Limit {
			get;
			set;
		}
		
		public int Offset {
			get;
			set;
		}
		
		public List<ProductInfo> Products {
			get;
			set;
		}
	}
	
	[Serializable]
	public class ProductProperty
	{
		public int Id {
			get;
			set;
		}
		
		public string Title {
			get;
			set;
		}
		
		public string Url {
			get;
			set;
		}
	}
	
	public class ProductReviewList
	{
		public int Total {
			get;
			set;
		}
		
		public int Limit {
			get;
			set;
		}
		
		public int Offset {
			get;
			set;
		}
		
		public List<Review> Reviews {
			get;
			set;
		}
	}
	
	[Serializable]
	public class ProductReviews
	{
		public int Count {
			get;
			set;
		}
		
		public float AverageRating {
			get;
			set;
		}
	}

	[Serializable]
	public class ProductSaleInterval
	{
		public DateTime From {
			get;
			set;
		}
		
		public DateTime To {
			get;
			set;
		}
		
		public int? Qty {
			get;
			set;
		}
	}
	
	[Serializable]
	public class ProductService
	{
		public int Id {
			get;
			set;
		}
		
		public string Name {
			get;
			set;
		}
		
		public decimal? Price {
			get;
			set;
		}
	}
	
	public class ProductsFilter
	{
		public string Type {
			get;
			set;
		}
		
		public List<string> Values {
			get;
			set;
		}
	}
	
	public class ProductsOrdering
	{
		public string Type {
			get;
			set;
		}
		
		public string Direction {
			get;
			set;
		}
		
		/// <summary>
		/// Stores the enum member names as text. The ordering keeps no typed value after
		/// construction, so later reads see only these strings.
		/// </summary>
		public ProductsOrdering(ProductsOrderingType type, ProductsOrderingDirection direction)
		{
			Type = type.ToString();
			Direction = direction.ToString();
		}
	}
	
	[Serializable]
	public class ProductSpecification
	{
		public string Group {
			get;
			set;
		}
		
		public List<ProductSpecificationProperty> Properties {
			get;
			set;
		}
	}
	[Serializable]
	public class ProductSpecificationProperty
	{
		public string Name {
			get;
			set;
		}
		
		public string Value {
			get;
			set;
		}
	}
	
	[Serializable]
	public class ProductStockLevel
	{
		public int StoreId {
			get;
			set;
		}
		
		public int Qty {
			get;
			set;
		}
	}
	
	public class PushMessagesSettings
	{
		public bool Enabled {
			get;
			set;
		}
		
		public string Service {
			get;
			set;
		}
		
		public string Token {
			get;
			set;
		}
	}
	
	[Serializable]
	public class RegionInfo
	{
		public int Id {
			get;
			set;
		}
		
		public string Name {
			get;
			set;
		}
		
		public Location Location {
			get;
			set;
		}
	}
	
	public class RegionList
	{
		public List<RegionInfo> Regions {
			get;
			set;
		}
	}
	
	[Serializable]
	public class Review
	{
		public int Id {
			get;
			set;
		}
		
		public string Text {
			get;
			set;
		}
		
		public DateTime PlacedAt {
			get;
			set;
		}
		
		public string Author {
			get;
			set;
		}
		
		public int Rating {
			get;
			set;
		}
	}
	
	public class Sales
	{
		public AuctionInfo Auction {
			get;
			set;
		}
		public List<ProductInfo> ProductsOfTheDay {
			get;
			set;
		}
		public List<ProductInfo> ProductsOfTheDayMobile {
			get;
			set;
		}
		public List<ProductInfo> NewProducts {
			get;
			set;
		}
		public List<ProductInfo> ProductsOnSale {
			get;
			set;
		}
		public List<ActionInfo> Actions {
			get;
			set;
		}
		public List<ProductInfo> ProductsSuperSale {
			get;
			set;
		}
		public List<ProductInfo> ProductsPopular {
			get;
			set;
		}
	}
	
	/// <summary>
	/// Property names mirror those of Sales. Here they are a flag and nullable counts, not product
	/// lists.
	/// </summary>
	public class SaleTypes
	{
		public bool Auction {
			get;
			set;
		}
		
		public int? ProductsOfTheDay {
			get;
			set;
		}
		
		public int? ProductsOfTheDayMobile {
			get;
			set;
		}
		
		public int? NewProducts {
			get;
			set;
		}
		
		public int? ProductsOnSale {
			get;
			set;
		}
		
		public int? Actions {
			get;
			set;
		}
		
		public int? ProductsSuperSale {
			get;
			set;
		}
		
		public int? ProductsPopular {
			get;
			set;
		}
	}
	
	public class Session
	{
		public string SessionKey {
			get;
			set;
		}
	}
	
	/// <summary>
	/// Adds a Token to the SessionKey inherited from Session, so it can be used wherever a Session
	/// is expected.
	/// </summary>
	public class SessionWithToken : Session
	{
		public string Token {
			get;
			set;
		}
	}
	
	public class ShippingInfo
	{
		public string Method {
			get;
			set;
		}
		
		public ShippingMethodOptions Options {
			get;
			set;
		}
	}
	[Serializable]
	public class ShippingMethodOptions
	{
		public int? StoreId {
			get;
			set;
		}
		
		public int? ZoneId {
			get;
			set;
		}
	}
	
	/// <summary>
	/// Holds either an Error text or a list of ShippingOption values. Nothing here makes the two
	/// exclusive, so callers must check both.
	/// </summary>
	[Serializable]
	public class ShippingMethodResult
	{
		public string Error {
			get;
			set;
		}
		
		public List<ShippingOption> Options {
			get;
			set;
		}
	}
}
