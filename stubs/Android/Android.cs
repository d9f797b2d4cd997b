// Stand-in for the Mono.Android members DocuApp.Droid calls. What a phone would do is handed to
// the device in Phone.cs: activities, permissions, storage, assets, layouts and toasts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceStandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        /// <summary>
        /// The app's context, set by the device when it starts the app.
        /// </summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Application Application => (Application)Android.App.Application.Context;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>
        /// Calls OnCreate with a null bundle and then OnResume straight away, without the OnStart
        /// step Android runs between them.
        /// </summary>
        internal void Create()
        {
            OnCreate(null);
            OnResume();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Phone.Current.RequestPermissions(this, permissions, requestCode);
        }
    }
}

namespace Android.Content
{
    using Android.Content.PM;
    using Android.Content.Res;

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearWhenTaskReset = 0x80000,
        GrantReadUriPermission = 1
    }

    public class Context : Java.Lang.Object
    {
        public AssetManager Assets { get; } = new AssetManager();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => Phone.Current.Manifest.Package;

        public void StartActivity(Type activity)
        {
            Phone.Current.StartActivity(activity);
        }

        public void StartActivity(Intent intent)
        {
            Phone.Current.StartActivity(intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's assets: the Assets folder of its build output.
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        private static string Full(string path) => Path.Combine(Phone.Current.AppDirectory, "Assets", path);

        public string[] List(string path)
        {
            var dir = Full(path);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.EnumerateFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).ToArray();
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(Full(fileName));
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    /// <summary>
    /// Answers from the app's manifest and the permissions the user granted.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        public Permission CheckPermission(string permName, string packageName)
        {
            return Phone.Current.IsGranted(permName) ? Permission.Granted : Permission.Denied;
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = Phone.Current.Manifest;
            // An unknown package throws InvalidOperationException, not
            // PackageManager.NameNotFoundException as on Android, so a catch for that type will
            // not see it; flags are ignored.
            if (packageName != manifest.Package) throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { VersionName = manifest.VersionName, VersionCode = manifest.VersionCode };
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        internal Uri(string text)
        {
            _text = text;
        }

        public override string ToString() => _text;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports Q (29), whereas Android reports the API level of the device it runs
            /// on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        public static readonly string DirectoryDownloads = "Download";

        /// <summary>
        /// The public folders lie in the device's storage folder.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(Phone.Current.ExternalStorage, type));
        }
    }

    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// The looper is ignored: every Post goes to the device's main queue, where Android would
        /// run it on that looper's thread.
        /// </summary>
        public Handler(Looper looper)
        {
        }

        public bool Post(Java.Lang.Runnable runnable)
        {
            Phone.Current.Post(runnable.Run);
            return true;
        }
    }
}

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6
    }

    /// <summary>
    /// The device log is stderr.
    /// </summary>
    public static class Log
    {
        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            Console.Error.WriteLine(priority + "/" + tag + ": " + msg);
            // Returns 0, whereas Android's Log returns the number of bytes written.
            return 0;
        }

        public static int Error(string tag, string msg) => WriteLine(LogPriority.Error, tag, msg);
    }
}

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public class View : Java.Lang.Object
    {
        public class TouchEventArgs : EventArgs
        {
            internal TouchEventArgs(MotionEvent e)
            {
                Event = e;
            }

            public MotionEvent Event { get; }
        }

        public int Id { get; internal set; } = -1;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        internal List<View> Children { get; } = new List<View>();

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id) return this as T;
            return Children.Select(x => x.FindViewById<T>(id)).FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// A finger's tap: down, up, then the click.
        /// </summary>
        internal void Tap()
        {
            Touch?.Invoke(this, new TouchEventArgs(new MotionEvent(MotionEventActions.Down)));
            Touch?.Invoke(this, new TouchEventArgs(new MotionEvent(MotionEventActions.Up)));
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ViewGroup : View
    {
        public int ChildCount => Children.Count;

        /// <summary>
        /// An index out of range throws here, whereas Android's getChildAt returns null.
        /// </summary>
        public View GetChildAt(int index) => Children[index];
    }

    /// <summary>
    /// Builds views from the app's layout files, so an id the layout lacks finds nothing.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        public static LayoutInflater From(Android.Content.Context context) => new LayoutInflater();

        /// <summary>
        /// root is ignored and the new view comes back unattached; Android, given a non-null root,
        /// adds the view to it and returns root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            return Phone.Current.Resources.Inflate(resource);
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public string Text { get; set; } = "";
    }

    public class Button : TextView
    {
    }

    public class ImageView : View
    {
        public int ImageResource { get; internal set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
        }
    }

    public class ImageButton : ImageView
    {
    }

    public class ScrollView : ViewGroup
    {
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Phone.Current.Event("toast", _text);
        }
    }
}
