using System;
using System.Runtime.Serialization;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol {
	/// <summary>
	/// Ссылки на изображения товара
	/// </summary>
	[Serializable]
	[DataContract]
	public class ProductImageDetails {
		/// <summary>
		/// Ссылка на миниатюру
		/// </summary>
		[DataMember(Name = "s")]
		public string SmallImage { get; set; }
		
		/// <summary>
		/// Ссылка на среднее изображение
		/// </summary>
		[DataMember(Name = "m")]
		public string MediumImage { get; set; }

		/// <summary>
		/// Ссылка на большое изображение
		/// </summary>
		[DataMember(Name = "l")]
		public string LargeImage { get; set; }
	}
}
