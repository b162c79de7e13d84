/*
 * Padding constants shared by layout code; AlertHelper passes Padding and HalfPadding to
 * UiHelper.SetPaddingInDp.
 */
namespace Veltenex.Client.Android.Helpers
{
	public static class UiDefaults
	{
		public const int Padding = 14;
		public const int HalfPadding = 7;
		public const int BigPadding = 20;
		public const int HalfBigPadding = 10;
		public const int BigPaddingAfterHalfPadding = 13;
	}
}
