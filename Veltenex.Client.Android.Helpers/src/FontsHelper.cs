/*
 * Loads the Roboto typefaces once from the application's assets under fonts/ and exposes them as
 * read-only static properties for the view code, such as the alert dialogs that use RobotoRegular.
 */
namespace Veltenex.Client.Android.Helpers
{
	using global::Android.App;
	using global::Android.Widget;
	using global::Android.Graphics;
	using global::Android.Util;

	public static class FontsHelper
	{
		public static Typeface RobotoBold { get; private set; }

		public static Typeface RobotoBoldItalic { get; private set; }

		public static Typeface RobotoItalic { get; private set; }

		public static Typeface RobotoLight { get; private set; }

		public static Typeface RobotoLightItalic { get; private set; }

		public static Typeface RobotoMedium { get; private set; }

		public static Typeface RobotoMediumItalic { get; private set; }

		public static Typeface RobotoRegular { get; private set; }

		/// <summary>
		/// Runs once, on the first use of FontsHelper, and needs Application.Context to be
		/// available. If any load throws, the class fails as a TypeInitializationException and
		/// every later access to it fails too.
		/// </summary>
		static FontsHelper()
		{
			var assets = Application.Context.Assets;
			RobotoBold = Typeface.CreateFromAsset(assets, "fonts/Roboto-Bold.ttf");
			RobotoBoldItalic = Typeface.CreateFromAsset(assets, "fonts/Roboto-BoldItalic.ttf");
			RobotoItalic = Typeface.CreateFromAsset(assets, "fonts/Roboto-Italic.ttf");
			RobotoLight = Typeface.CreateFromAsset(assets, "fonts/Roboto-Light.ttf");
			RobotoLightItalic = Typeface.CreateFromAsset(assets, "fonts/Roboto-LightItalic.ttf");
			RobotoMedium = Typeface.CreateFromAsset(assets, "fonts/Roboto-Medium.ttf");
			RobotoMediumItalic = Typeface.CreateFromAsset(assets, "fonts/Roboto-MediumItalic.ttf");
			RobotoRegular = Typeface.CreateFromAsset(assets, "fonts/Roboto-Regular.ttf");
		}
	}
}
