using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	/// <summary>
	/// Информация о заказах
	/// </summary>
	public class OrderInfo
	{

		/// <summary>
		/// ID заказа
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Номер заказа
		/// </summary>
		public string IncrementId { get; set; }

		/// <summary>
		/// Дата и время заказа
		/// </summary>
		public DateTime PlacedAt { get; set; }

		/// <summary>
		/// Сумма заказа (в руб)
		/// </summary>
		public decimal GrandTotal { get; set; }

		/// <summary>
		/// true — экспресс-заказ
		/// </summary>
		public bool Express { get; set; }

		/// <summary>
		/// Название статуса заказа
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// Ключевое название статуса заказа (processing, canceled, closed…)
		/// </summary>
		public string StatusCode { get; set; }
	}
}
