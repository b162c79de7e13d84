using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	/// <summary>
	/// Подробная информация о товаре
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProductDetails {
		/// <summary>
		/// Внутренний ID товара в каталоге
		/// </summary>
		[DataMember(Name = "id")]
		public int Id { get; set; }

		/// <summary>
		/// Артикул
		/// </summary>
		[DataMember(Name = "sku")]
		public string SKU { get; set; }

		/// <summary>
		/// Имя товара
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Краткое описание товара
		/// </summary>
		[DataMember(Name = "short_description")]
		public string ShortDescription { get; set; }

		/// <summary>
		/// Ключевые особенности товара
		/// </summary>
		[DataMember(Name = "key_features")]
		public string KeyFeatures { get; set; }

		/// <summary>
		/// Описание товара
		/// </summary>
		[DataMember(Name = "description")]
		public string Description { get; set; }

		/// <summary>
		/// Старая цена (null, если не выставлена)
		/// </summary>
		[DataMember(Name = "price_old")]
		public decimal? OldPrice { get; set; }

		/// <summary>
		/// Розничная цена (null, если товар не продается в розницу)
		/// </summary>
		[DataMember(Name = "price_offline")]
		public decimal? OfflinePrice { get; set; }

		/// <summary>
		/// Интернет-цена (null, если товар не продается в Интернет-магазине)
		/// </summary>
		[DataMember(Name = "price_online")]
		public decimal? OnlinePrice { get; set; }

		/// <summary>
		/// Параметры предзаказа:
		/// 	«1/1/16Б 13:14»/«1/1/2013» — формат даты предзаказа, двузначное число — номер века (16В …) или последние две цифры (13 …), буква перед временем обозначает начало работы магазина В – открытие, Б – до обеда, П – после обеда.
		/// 	0 – обычная покупка(товара есть в наличии);
		/// 	1 - обычный предзаказ(когда имеется свободное место);
		/// 	2 - предзаказ на текущую дату(когда свободное место отсутствует).
		/// </summary>
		[DataMember(Name = "preorder")]
		public string Preorder { get; set; }

		/// <summary>
		/// Период акции (null, если не акция)
		/// </summary>
		[DataMember(Name = "onsale")]
		public ProductSaleInterval OnSale { get; set; }

		/// <summary>
		/// Информация о наличии товара в магазинах
		/// </summary>
		[DataMember(Name = "stock")]
		public List<ProductStockLevel> StockLevels { get; set; }

		/// <summary>
		/// Список ссылок на картинки для товара.
		/// </summary>
		[DataMember(Name = "media_gallery")]
		public List<ProductImageDetails> MediaGallery { get; set; }

		/// <summary>
		/// Производитель товара
		/// </summary>
		[DataMember(Name = "brand")]
		public ProductProperty Brand { get; set; }

		/// <summary>
		/// Серия товаров
		/// </summary>
		[DataMember(Name = "product_line")]
		public ProductProperty ProductLine { get; set; }

		/// <summary>
		/// Модель товара
		/// </summary>
		[DataMember(Name = "product_model")]
		public ProductProperty ProductModel { get; set; }

		/// <summary>
		/// Основные технические характеристики товара
		/// </summary>
		[DataMember(Name = "specification")]
		public List<ProductSpecification> Specifications { get; set; }

		/// <summary>
		/// Рекомендуемые аксессуары
		/// </summary>
		[DataMember(Name = "accessories")]
		public List<ProductInfo> Accessories { get; set; }

		/// <summary>
		/// Рекомендации и сопутствующие товары
		/// </summary>
		[DataMember(Name = "upsell")]
		public List<ProductInfo> UpSell { get; set; }

		/// <summary>
		/// Перекрестный список сопутствующих товаров
		/// </summary>
		[DataMember(Name = "crosssell")]
		public List<ProductInfo> CrossSell { get; set; }

		/// <summary>
		/// Перечень доступных услуг
		/// </summary>
		[DataMember(Name = "services")]
		public List<ProductService> Services { get; set; }

		/// <summary>
		/// Отзывы покупателей о товаре
		/// </summary>
		[DataMember(Name = "reviews")]
		public ProductReviews Reviews { get; set; }

		/// <summary>
		/// Ссылка на товар в интернет-магазине
		/// </summary>
		[DataMember(Name = "url")]
		public string Url { get; set; }

		/// <summary>
		/// Ссылка на товар в мобильной версии сайта
		/// </summary>
		[DataMember(Name = "mobile_url")]
		public string MobileUrl { get; set; }

		// так как в самом сервисе ничего такого пока нет, добавил это, чтобы работало в интерфейсе:
		[DataMember(Name = "count_in_basket")]
		public int CountInBasket { get; set; }

		// то же самое, важное для корзины:
		[DataMember(Name = "buy_error")]
		public string BuyError { get; set; }

		/// <summary>
		/// [COALESCED] Название товара со словом "бренд".
		/// </summary>
		public string NameWithBrand
		{
			get
			{
				if(Brand != null)
					return Brand.Title + " " + Name;
				return Name;
			}
		}

		/// <summary>
		/// [COALESCED] Если true, то товар можно купить.
		/// </summary>
		public bool CanBuy
		{
            get
            {
                return (OnlinePrice != null) && (StockLevels != null) && (StockLevels.Any()) && (OnSaleSpan > TimeSpan.Zero);
            }
		}

		/// <summary>
		/// [COALESCED] Сколько еще будет действовать текущая цена.
		/// </summary>
		public TimeSpan OnSaleSpan
		{
			get { return OnSale == null ? TimeSpan.MaxValue : OnSale.To - DateTime.Now; }
		}

		/// <summary>
		/// [COALESCED] Имя средней фотки
		/// </summary>
		public string PreviewMediumPhoto
		{
			get
			{
				if(MediaGallery != null)
					foreach(var gallery in MediaGallery)
						if(gallery.MediumImage != null)
							return gallery.MediumImage;
				return null;
			}
		}

		/// <summary>
		/// [COALESCED] Имя маленькой фотки.
		/// </summary>
		public string PreviewSmallPhoto
		{
			get
			{
				if(MediaGallery != null)
					foreach(var gallery in MediaGallery)
						if(gallery.SmallImage != null)
							return gallery.SmallImage;
				return null;
			}
		}

		public OnSaleStatus OnSaleStatus
		{
			get
			{
				var timespan = OnSaleSpan;
				return timespan == TimeSpan.MaxValue ? OnSaleStatus.NullOnSale : (timespan.TotalSeconds < 1 ? OnSaleStatus.ExpiredAction : OnSaleStatus.ValidOnSale);
			}
		}
	}
}
