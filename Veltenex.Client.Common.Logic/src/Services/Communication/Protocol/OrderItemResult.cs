using System.Collections.Generic;
using Veltenex.Client.Common.Logic.Services.Caching;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	public class OrderItemResult
	{
		public int ProductId { get; set; }
		public string Error { get; set; }
		/// <summary>
		/// Доп. услуги к товару
		/// </summary>
		public List<AdditionalService> Services { get; set; }

		/// <summary>
		/// Сумма строки товара до применения скидки
		/// </summary>
		[CachableOrderStatus]
		public decimal? RowSubtotal { get; set; }

		/// <summary>
		/// Сумма скидки по строке товара
		/// </summary>
		[CachableOrderStatus]
		public decimal? RowDiscount { get; set; }

		/// <summary>
		/// Итоговая сумма строки товара (со скидкой)
		/// </summary>
		[CachableOrderStatus]
		public decimal? RowTotal { get; set; }
	}
}
