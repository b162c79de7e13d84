using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	/// <summary>
	/// Список заказов
	/// </summary>
	public class OrderList
	{
		public OrderList()
		{
			Orders = new List<OrderInfo>();
		}
		/// <summary>
		/// Всего заказов в списке
		/// </summary>
		public int Total { get; set; }

		/// <summary>
		/// Лимит заказов (максимальное количество заказов в одном ответе)
		/// </summary>
		public int Limit { get; set; }

		/// <summary>
		/// Смещение (с какого заказа включительно получены данные)
		/// </summary>
		public int Offset { get; set; }

		public List<OrderInfo> Orders { get; set; }
	}
}
