/*
 * Supplies the Android side of a Xamarin.Forms app. It registers a QR scanner as the IBarcodeScan
 * dependency and defines the main activity. Scan shows the ZXing scanner under a custom overlay
 * with cancel and torch buttons. It then waits on a background task until a decoded text or a
 * cancel sets its result. MainActivity starts App Center, requests any missing runtime
 * permissions, initialises Essentials, Forms and ZXing, and loads the shared App. Bundled PDFs are
 * copied into the public downloads folder, either at once when no permission must be requested or
 * after the permission answer arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DocuApp.Droid.Services;
using DocuApp.Interfaces;
using ObdaRo.Models;
using ObdaRo.Models.Lang;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZXing.Mobile;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(DocuApp.Droid.BarcodeScan_Android))]

namespace DocuApp.Droid
{
    public class BarcodeScan_Android : Java.Lang.Object, IBarcodeScan
    {
        public object BindingContext { get; set; }

        /// <summary>
        /// Returns the decoded QR text, or an empty string after a cancel. Scanning is continuous,
        /// so the result callback can fire more than once; whichever value is in tres when the
        /// polling loop next checks is returned.
        /// </summary>
        public async Task<string> Scan()
        {
            MobileBarcodeScanner bcs = new MobileBarcodeScanner() { UseCustomOverlay = true };

            var layoutInflater = LayoutInflater.From(global::Android.App.Application.Context);
            // The overlay is inflated without a parent from the application context, then handed
            // to the scanner as its custom overlay.
            var overlay = layoutInflater.Inflate(Resource.Layout.activity_zxingscan, null);
            var button = overlay.FindViewById<Button>(Resource.Id.cancel_button);
            // The Cancel button only stops the scanner. The wait below ends only once tres is set,
            // which on cancel is done by the canceled handler registered further down.
            button.Click += (sender, e) => { bcs.Cancel(); };
            bcs.CustomOverlay = overlay;
            ImageButton button_torch = overlay.FindViewById<ImageButton>(Resource.Id.torch_button);
            TextView header = overlay.FindViewById<TextView>(Resource.Id.header_text);
            header.Text = Translator.Translate("QR");
            TextView info_text = overlay.FindViewById<TextView>(Resource.Id.bar_text);
            info_text.Text = "";
            button.Text = Translator.Translate("Cancel");

            button_torch.Touch += (sender, e) =>
            {
                // The torch toggles only when the finger is released, so one tap flips it once
                // rather than on every down or move event. The icon is then chosen from IsTorchOn
                // as read after the toggle.
                if (e.Event.Action == MotionEventActions.Up)
                {
                    bcs.Torch(!bcs.IsTorchOn);
                    if (bcs.IsTorchOn)
                    {
                        button_torch.SetImageResource(Resource.Drawable.ic_flash_on);
                    }
                    else
                    {
                        button_torch.SetImageResource(Resource.Drawable.ic_flash_off);
                    }
                }
            };
            button_torch.Click += (sender, e) =>
            {
            };

            // Only QR codes are decoded, with the back camera and no auto-rotation. Each of the
            // three delays is 100 ms.
            MobileBarcodeScanningOptions opts = new MobileBarcodeScanningOptions()
            {
                AutoRotate = false,
                UseFrontCameraIfAvailable = false,
                DelayBetweenContinuousScans = 100,
                DelayBetweenAnalyzingFrames = 100,
                InitialDelayBeforeAnalyzingFrames = 100,
                PossibleFormats = new List<ZXing.BarcodeFormat>() { ZXing.BarcodeFormat.QR_CODE },
            };

            string tres = null;
            // Cancel sets tres to an empty string only when no result has arrived yet, so a code
            // read just before cancelling is kept. The handler is removed once the wait ends.
            Action canceled = () =>
            {
                if (tres == null)
                    tres = "";
            };
            ZxingActivity.CanceledHandler += canceled;

            bcs.ScanContinuously(opts, (res) =>
            {
                // Each non-null result overwrites tres; the first one ends the waiting loop.
                if (res != null)
                    tres = res.Text;
            });

            // Checks every 50 ms on a thread-pool thread, so the UI thread stays free while the
            // scanner runs. For example, a code read at 120 ms is noticed at the 150 ms check.
            await Task.Run(() =>
            {
                while (tres == null)
                { System.Threading.Thread.Sleep(50); }
            });
            ZxingActivity.CanceledHandler -= canceled;
            // Stops the scanner after a result as well as after a cancel, because continuous
            // scanning would otherwise keep reading frames.
            bcs.Cancel();

            return tres ?? "";
        }


    }

    [Activity(
        Label = "DocuAPP"
      , Icon = "@drawable/icon"
        , MainLauncher = false
      , Theme = "@style/MainTheme"
      , ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
    )]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Holds the most recently created activity. It is set first in OnCreate so that other code
        /// can reach the running activity.
        /// </summary>
        public static MainActivity Current;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                Current = this;

                // The tab and toolbar layouts must be assigned before base.OnCreate, which builds
                // the app-compat chrome from them.
                FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;
                FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;
                AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

                base.OnCreate(savedInstanceState);

                // If permissions are requested, the answer comes later in
                // OnRequestPermissionsResult while startup continues here.
                CheckPermissions();

                Xamarin.Forms.Forms.SetFlags("MediaElement_Experimental");
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                Xamarin.Forms.Forms.Init(this, savedInstanceState);
                ZXing.Net.Mobile.Forms.Android.Platform.Init();
                MobileBarcodeScanner.Initialize(this.Application);
                LoadApplication(new App());
            }
            catch (Exception ex)
            {
                // Startup failures are recorded in App Center and then rethrown, so the activity
                // still fails visibly.
                Crashes.TrackError(ex);
                throw;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The result is forwarded to both Essentials and ZXing so that either one's pending
            // permission request can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            global::ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // The PDF copy runs after every permission answer, granted or not. When no request
            // is made, CheckPermissions copies them itself.
            CopyAssets();

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void CheckPermissions()
        {
            // Runtime permission requests apply only from API 23; older devices skip straight to
            // copying the PDFs.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                List<string> permissions = new List<string>();
                CheckOrAddPermission(permissions, Android.Manifest.Permission.ReadExternalStorage,
                                                  Android.Manifest.Permission.WriteExternalStorage,
                                                  Android.Manifest.Permission.Camera,
                                                  Android.Manifest.Permission.Internet);
                if (permissions.Count > 0)
                {
                    // Only permissions not yet granted are requested, all under request code 1.
                    RequestPermissions(permissions.ToArray(), 1);
                    return;
                }
            }
            // No permission answer follows, so the PDFs are copied here.
            CopyAssets();
        }

        void CheckOrAddPermission(List<string> permissions, params string[] required)
        {
            foreach (var permission in required)
            {
                // A permission listed twice in required would be added twice.
                Permission requestCode = PackageManager.CheckPermission(permission, PackageName);
                if (requestCode != Permission.Granted)
                {
                    permissions.Add(permission);
                }
            }
        }

        void CopyAssets()
        {
            CopyPDFsToDownloadsFolder(new FileHelper());
        }

        private void CopyPDFsToDownloadsFolder(FileHelper helper)
        {
            try
            {
                // Only the folder is created here; each file's target path comes from
                // helper.GetPublicDownloadPath.
                var targetDirectoryPath = System.IO.Path.Combine(StaticValues.PublicDownloadsDirectoryPath, "Bratero");
                if (!System.IO.Directory.Exists(targetDirectoryPath))
                {
                    System.IO.Directory.CreateDirectory(targetDirectoryPath);
                }

                foreach (var file in Assets.List("Content/PDFs"))
                {
                    var downloadPath = helper.GetPublicDownloadPath(file);

                    // Files that already exist are skipped, so repeated launches don't copy again
                    // or overwrite them.
                    if (!System.IO.File.Exists(downloadPath))
                    {
                        try
                        {
                            // A failed file is logged and the loop continues with the next one.
                            // The outer catch covers listing the assets and creating the folder.
                            helper.CopyAssets($"Content/PDFs/{file}", downloadPath);
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            Android.Util.Log.Error(nameof(CopyPDFsToDownloadsFolder), "'" + file + "' konnte nicht aus den Assets kopiert werden." + System.Environment.NewLine + ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Android.Util.Log.Error("Copy pdfs from assets", ex.ToString());
            }
        }
    }
}
