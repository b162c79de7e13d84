/*
 * Supplies device and operating-system details to the shared device repository on Android. The
 * device id is the secure Android ID from system settings, and the model and OS release string
 * come from the build info. The system name is a fixed string.
 */
using Android.OS;
using Veltenex.Client.Common.Logic.Repositories.Device;

namespace Veltenex.Client.Android.Logic.Repositories.Device
{
    public class AndroidDeviceRepository : BaseDeviceRepository
    {
        private const string AndroidSystemName = "Android";

        public AndroidDeviceRepository()
        {
        }

        protected override string GetDeviceId()
        {
            // Read through the process-wide application context's content resolver.
            return global::Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
        }

        protected override string GetDeviceModel()
        {
            return global::Android.OS.Build.Model;
        }

        protected override string GetSystemName()
        {
            return AndroidSystemName;
        }

        protected override string GetSystemVersion()
        {
            return Build.VERSION.Release;
        }
    }
}
