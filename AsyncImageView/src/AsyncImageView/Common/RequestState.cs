/*
 * Lifecycle states a file request reports through its State property.
 */
namespace AsyncImageView.Common
{
	public enum RequestState
	{
		Pending,
		Scheduled,
		Running,
		Successful,
		Cancelled,
		Failed
	}
}
