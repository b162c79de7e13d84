/*
 * Names the three size-threshold levels a cache can reach.
 */
namespace Common.Cache
{
	public enum Thresholds {
		Warning,
		Critical,
		Error
	}
}
