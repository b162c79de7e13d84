/*
 * Supplies the app's identity to the shared application repository on Android. It reads the
 * package name, display label and version name from the process-wide application context and its
 * package manager. Each value is looked up fresh on every call and nothing is cached.
 */
using Veltenex.Client.Common.Logic.Repositories.Application;

namespace Veltenex.Client.Android.Logic.Repositories.Application
{
    public class AndroidApplicationRepository : BaseApplicationRepository
    {
        public AndroidApplicationRepository()
        {
        }

        protected override string GetApplicationId()
        {
            return global::Android.App.Application.Context.PackageName;
        }

        protected override string GetApplicationName()
        {
            var pm = global::Android.App.Application.Context.PackageManager;
            // Fetches this app's own package info. Of the result, only ApplicationInfo is used
            // here, to resolve the display label.
            var pi = pm.GetPackageInfo(global::Android.App.Application.Context.PackageName, global::Android.Content.PM.PackageInfoFlags.MetaData);
            return global::Android.App.Application.Context.PackageManager.GetApplicationLabel(pi.ApplicationInfo);
        }

        protected override string GetApplicationVersion()
        {
            var pm = global::Android.App.Application.Context.PackageManager;
            var pi = pm.GetPackageInfo(global::Android.App.Application.Context.PackageName, global::Android.Content.PM.PackageInfoFlags.MetaData);
            return pi.VersionName;
        }
    }
}
