/*
 * Holds the process-wide application logic and navigation controller in static properties, which
 * Initialize creates once; repeat calls return early. Formatting is set up first, and Logic is
 * initialized before the controller is built.
 */
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Common.Logic;

namespace Veltenex.Client.Android.Phone {
	public class VeltenexApplication {
		private static bool _initialized = false;

		public static ApplicationLogic Logic { get; private set; }

		public static NavigationController NavigationController { get; private set; }

		public static void Initialize() {
			if (_initialized) {
				return;
			}

			_initialized = true;

			FormatHelper.Initialize();

			Logic = new ApplicationLogic(new AndroidPlatformLogic());
			Logic.Initialize();

			NavigationController = new NavigationController();
		}
	}
}
