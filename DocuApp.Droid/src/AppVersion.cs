/*
 * Reports the installed Android package's version name and version code to shared code through the
 * IAppVersion dependency registration. Each method looks up the app's own package info again on
 * every call, with no caching.
 */
using Android.App;
using Android.Content;
using DocuApp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(DocuApp.Droid.AppVersion))]

namespace DocuApp.Droid
{
    public class AppVersion : IAppVersion
    {
        public string GetVersion()
        {
            Context context = Application.Context;
            Android.Content.PM.PackageManager manager = context.PackageManager;
            Android.Content.PM.PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }

        public int GetBuild()
        {
            Context context = Application.Context;
            Android.Content.PM.PackageManager manager = context.PackageManager;
            Android.Content.PM.PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            // VersionCode is the integer build number, separate from the user-facing VersionName
            // string.
            return info.VersionCode;
        }
    }
}
