using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	/// <summary>
	/// Товар в заказе
	/// </summary>
	public class OrderItem : ExpressOrderItem {
		/// <summary>
		/// Доп. услуги к товару
		/// <seealso cref="AdditionalService"/>
		/// </summary>
		public List<AdditionalService> Services { get; set; }
	}
}
