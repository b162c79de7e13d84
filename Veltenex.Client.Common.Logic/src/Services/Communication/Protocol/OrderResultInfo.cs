using System.Collections.Generic;
using Veltenex.Client.Common.Logic.Services.Caching;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	/// <summary>
	/// Результат размещения заказа.
	/// </summary>
	public class OrderResultInfo {
		/// <summary>
		/// Номер ордера. Null, если не удалось разместить заказ.
		/// </summary>
		[CachableOrderStatus]
		public int? OrderId { get; set; }

		/// <summary>
		/// Внутренний номер ордера. В отличии от OrderId, доступен только после размещения заказа.
		/// </summary>
		[CachableOrderStatus]
		public string OrderIncrementId { get; set; }

		/// <summary>
		/// Товары в заказе
		/// </summary>
		/// <see cref="OrderItemResult"/>
		public List<OrderItemResult> Items { get; set; }

		/// <summary>
		/// Предварительная сумма заказа (без учёта доставки и скидки по общей сумме заказа)
		/// </summary>
		public decimal? Subtotal { get; set; }

		/// <summary>
		/// Скидка по общей сумме товаров. Этот параметр не изменяет информацию о скидках на отдельные товары, для этого нужно смотреть RowDiscount.
		/// </summary>
		public decimal? Discount { get; set; }

		/// <summary>
		/// Выбранный и примененный способ доставки в случае успешного размещения заказа, предложенные способы доставки если заказ не размещён.
		/// </summary>
		public ShippingResult	Shipping { get; set; }

		/// <summary>
		/// Используемый адрес доставки
		/// </summary>
		public AddressValidationResult	ShippingAddress { get; set; }

		/// <summary>
		/// Стоимость доставки
		/// </summary>
		public decimal? ShippingCost { get; set; }

		/// <summary>
		/// Используемый способ выставления счёта
		/// </summary>
		public BillingResult Billing { get; set; }

		/// <summary>
		/// Общая сумма заказа с учётом доставки и скидок
		/// </summary>
		public decimal? GrandTotal { get; set; }
	}
}
