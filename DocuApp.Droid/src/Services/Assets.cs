/*
 * Android implementation of IAssets, registered as a Xamarin.Forms dependency. It reads a bundled
 * asset as text, reports whether internet access is available and shows a short toast. Failures
 * while reading or toasting are reported to App Center Crashes instead of being thrown.
 */
using Android.App;
using Android.OS;
using Android.Util;
using DocuApp.Interfaces;
using System;
using System.IO;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(DocuApp.Droid.Services.Assets))]

namespace DocuApp.Droid.Services
{
    public class Assets : IAssets
    {
        public string GetAsset(string file)
        {
            try
            {
                using var stream = Android.App.Application.Context.Assets.Open(file);
                using var reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                Log.WriteLine(LogPriority.Error, "GetAsset", e.ToString());
                // Callers get null instead of an exception for a missing or unreadable asset, so
                // they must check for it.
                return null;
            }
        }

        public bool isOnline()
        {
            // Only full Internet access counts as online; any other NetworkAccess value returns
            // false.
            if (Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void showToast(string msg)
        {
            try
            {
                // Posting to the main looper lets showToast be called from any thread, because a
                // toast must be shown on the UI thread.
                Handler mMainThread = new Handler(Looper.MainLooper);
                Java.Lang.Runnable runnable = new Java.Lang.Runnable(() =>
                {
                    Android.Widget.Toast.MakeText(Xamarin.Forms.Forms.Context, msg, Android.Widget.ToastLength.Short).Show();
                });
                mMainThread.Post(runnable);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }
    }
}
