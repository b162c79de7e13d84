using Newtonsoft.Json;

namespace AsyncImageView.Common.Cache
{
	/// <summary>
	/// Details of one downloaded file kept by a cache (its index entry).
	/// </summary>
	public class StoredFileDetails
	{
		public string Url { get; set; }

		public long ContentLength { get; set; }

		[JsonIgnore]
		public ICache Cache { get; set; }
	}
}
