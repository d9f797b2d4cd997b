// Stand-in for the AndroidX, Xamarin.Forms Android platform, Xamarin.Essentials Platform and
// ZXing.Net.Mobile members DocuApp.Droid calls. Forms.Init hands Xamarin.Forms the device's
// platform services; the scanner shows the app's overlay and reads what `scan TEXT` gives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceStandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// A content URI for a file under one of the paths that the manifest's provider for this
        /// authority exposes; else it throws, as Android does.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var paths = Phone.Current.ProviderPaths(authority)
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            foreach (var path in paths.Where(x => x.Name.LocalName == "external-path"))
            {
                var root = Path.GetFullPath(Path.Combine(Phone.Current.ExternalStorage, (string)path.Attribute("path") ?? "."));
                var relative = Path.GetRelativePath(root, file.AbsolutePath);
                if (!relative.StartsWith(".."))
                    return new Android.Net.Uri("content://" + authority + "/" + (string)path.Attribute("name") + "/" + relative);
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            Handler = handler;
            Target = target;
        }

        internal Type Handler { get; }
        internal Type Target { get; }
    }

    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        /// <summary>
        /// The flags are ignored, whereas Xamarin.Forms turns on the named feature flags.
        /// </summary>
        public static void SetFlags(params string[] flags)
        {
        }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            Phone.Current.InitForms();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Phone.Current.LoadApplication(application);
        }
    }

    public class VisualElementChangedEventArgs : EventArgs
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public VisualElement OldElement { get; }
        public VisualElement NewElement { get; }
    }

    /// <summary>
    /// The device makes one for each ScrollView it shows; its one child stands for the content.
    /// </summary>
    public class ScrollViewRenderer : global::Android.Widget.ScrollView
    {
        public ScrollView Element { get; private set; }

        public void SetElement(ScrollView element)
        {
            var old = Element;
            Element = element;
            Children.Clear();
            if (element.Content != null)
                Children.Add(new global::Android.Views.View());
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// This does nothing, whereas Xamarin.Essentials records the current activity here.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }

        /// <summary>
        /// This does nothing, whereas Xamarin.Essentials completes its pending permission requests
        /// here.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int InitialDelayBeforeAnalyzingFrames { get; set; }
        public List<ZXing.BarcodeFormat> PossibleFormats { get; set; }
    }

    public static class ZxingActivity
    {
        public static event Action CanceledHandler;

        internal static void RaiseCanceled() => CanceledHandler?.Invoke();
    }

    /// <summary>
    /// The camera: while it scans, the device shows the custom overlay, and `scan TEXT` hands it
    /// a QR code holding TEXT.
    /// </summary>
    public class MobileBarcodeScanner
    {
        private Action<ZXing.Result> _onResult;
        private List<ZXing.BarcodeFormat> _formats;

        public static void Initialize(global::Android.App.Application application)
        {
        }

        public bool UseCustomOverlay { get; set; }
        public global::Android.Views.View CustomOverlay { get; set; }
        public bool IsTorchOn { get; private set; }

        /// <summary>
        /// This only records the state; no light is switched.
        /// </summary>
        public void Torch(bool on)
        {
            IsTorchOn = on;
        }

        public void ScanContinuously(MobileBarcodeScanningOptions options, Action<ZXing.Result> scanHandler)
        {
            _onResult = scanHandler;
            _formats = options.PossibleFormats;
            Phone.Current.OpenScanner(this);
        }

        internal void Read(string text, ZXing.BarcodeFormat format)
        {
            // A code whose format is not in PossibleFormats is dropped; with no list set, every
            // format is reported.
            if (_onResult != null && (_formats == null || _formats.Contains(format)))
                _onResult(new ZXing.Result(text, null, null, format));
        }

        public void Cancel()
        {
            if (_onResult == null) return;
            _onResult = null;
            Phone.Current.CloseScanner(this);
            ZxingActivity.RaiseCanceled();
        }
    }
}
