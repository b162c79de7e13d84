using System;
using System.Runtime.Serialization;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	/// <summary>
	/// Изображение товара
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProductImage {
		/// <summary>
		/// Уменьшенная версия
		/// </summary>
		[DataMember(Name = "small")]
		public string Small { get; set; }
		
		/// <summary>
		/// Оригинальное изображение
		/// </summary>
		[DataMember(Name = "original")]
		public string Original { get; set; }
	}
}
