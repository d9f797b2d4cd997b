// The Android device stand-in: it plays the phone that DocuApp.Droid runs on. It starts the
// MainLauncher activity, runs the activity lifecycle and StartActivity, answers permission
// requests (granted, remembered), gives the app its own storage folder, reads the app's assets,
// manifest, layouts and drawables from the build output, runs Xamarin.Forms on a main-thread queue,
// shows the current page as text and takes typed commands from standard input (see Screen.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms;
using ZXing.Mobile;

namespace DeviceStandIn
{
    public sealed partial class Phone
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _mainThread = Thread.CurrentThread;
        private readonly string _grantedFile;
        private readonly HashSet<string> _granted;
        private readonly Dictionary<Type, Type> _renderers = new Dictionary<Type, Type>();
        private int _running;

        public static Phone Current { get; private set; }

        public Assembly App { get; }
        public string AppDirectory { get; } = AppContext.BaseDirectory;
        public string ExternalStorage { get; }
        public ManifestInfo Manifest { get; }
        public AppResources Resources { get; }
        public Xamarin.Forms.Application FormsApplication { get; private set; }
        public MobileBarcodeScanner Scanner { get; private set; }

        private Phone(Assembly app, string storage)
        {
            App = app;
            Manifest = new ManifestInfo(Path.Combine(AppDirectory, "AndroidManifest.xml"));
            Resources = new AppResources(app, AppDirectory);

            // The app's own folders: home with its documents and app data, and the public storage.
            var home = Path.Combine(storage, "home");
            ExternalStorage = Path.Combine(storage, "sdcard");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Directory.CreateDirectory(Path.Combine(home, ".config"));
            Directory.CreateDirectory(Path.Combine(ExternalStorage, "Download"));
            // The phone trusts the certificates this machine's user trusts.
            var userHome = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var trust = Path.Combine(home, ".dotnet");
            if (Directory.Exists(Path.Combine(userHome, ".dotnet")) && !Directory.Exists(trust))
                Directory.CreateSymbolicLink(trust, Path.Combine(userHome, ".dotnet"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);

            _grantedFile = Path.Combine(storage, "granted-permissions");
            _granted = new HashSet<string>(File.Exists(_grantedFile) ? File.ReadAllLines(_grantedFile) : new string[0]);
        }

        /// <summary>
        /// Starts the app's MainLauncher activity and plays the phone until `quit` or the end of
        /// the input. Options: --storage DIR (default ~/.docuapp-device).
        /// </summary>
        public static void Run(Assembly app, string[] args)
        {
            var index = Array.IndexOf(args, "--storage");
            var storage = index >= 0 ? args[index + 1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".docuapp-device");
            Current = new Phone(app, Path.GetFullPath(storage));
            Android.App.Application.Context = new Android.App.Application();
            Console.WriteLine("[device] storage " + Path.GetFullPath(storage));

            var launcher = app.GetTypes().First(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Current.StartActivity(launcher);
            new Thread(() => Current.Drive(Console.In)) { IsBackground = true }.Start();
            Current.Loop();
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _running);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception the app leaves unhandled on the main thread ends it.
                    Event("crash", e.ToString());
                    Environment.Exit(1);
                }
                finally
                {
                    Interlocked.Decrement(ref _running);
                }
            }
        }

        public bool IsMainThread => Thread.CurrentThread == _mainThread;

        public void Post(Action action) => _queue.Add(action);

        /// <summary>
        /// Runs the function on the main thread and waits for it.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsMainThread) return function();
            var done = new ManualResetEventSlim();
            T result = default;
            Post(() =>
            {
                try { result = function(); }
                finally { done.Set(); }
            });
            done.Wait();
            return result;
        }

        /// <summary>
        /// Waits until the main thread has had nothing to do for a moment.
        /// </summary>
        private void WaitIdle()
        {
            var quiet = 0;
            while (quiet < 3)
            {
                Thread.Sleep(50);
                quiet = _queue.Count == 0 && _running == 0 ? quiet + 1 : 0;
            }
        }

        public void Event(string kind, string text)
        {
            lock (_queue)
                Console.WriteLine("[" + kind + "] " + text);
        }

        public void StartActivity(Type type)
        {
            // The activity is created and its Create is run on the main thread directly, unlike
            // Android, which keeps no intent, extras or back stack here.
            Post(() => ((Activity)Activator.CreateInstance(type)).Create());
        }

        public void StartActivity(Intent intent)
        {
            var data = intent.Data?.ToString() ?? "";
            if (intent.Action == Intent.ActionView && intent.Type == "application/pdf" && data.StartsWith("content://"))
            {
                // The viewer counts the file as readable only when the intent carries
                // GrantReadUriPermission and the content URI maps to an existing file under
                // ExternalStorage. Unlike Android, no viewer app opens; only an event line is
                // printed.
                var readable = intent.Flags.HasFlag(ActivityFlags.GrantReadUriPermission) && File.Exists(ContentPath(data));
                Event("pdf viewer", (readable ? "opens " : "cannot read ") + data);
                return;
            }
            throw new InvalidOperationException("ActivityNotFoundException: no activity for " + intent.Action + " " + data);
        }

        /// <summary>
        /// The file a content URI of the app's provider names.
        /// </summary>
        private string ContentPath(string uri)
        {
            var parts = uri.Substring("content://".Length).Split('/', 3);
            var path = ProviderPaths(parts[0])?.FirstOrDefault(x => (string)x.Attribute("name") == parts[1]);
            return path == null || parts.Length < 3 ? "" : Path.Combine(ExternalStorage, (string)path.Attribute("path") ?? ".", parts[2]);
        }

        /// <summary>
        /// The paths the manifest's provider for this authority exposes; null without one.
        /// </summary>
        public IEnumerable<XElement> ProviderPaths(string authority)
        {
            var provider = Manifest.Providers.FirstOrDefault(x => x.Authority == authority);
            return provider == null ? null : XDocument.Load(Resources.XmlFile(provider.PathsResource)).Root.Elements();
        }

        public bool IsGranted(string permission) => _granted.Contains(permission);

        /// <summary>
        /// The user grants every permission asked for; the phone remembers it.
        /// </summary>
        public void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Unlike Android, no dialog is shown and nothing can be denied. Every requested
            // permission is granted and saved to the granted-permissions file under the storage
            // folder, so it is still granted on the next run.
            Event("permission", "granted " + string.Join(", ", permissions.Select(x => x.Split('.').Last())));
            _granted.UnionWith(permissions);
            File.WriteAllLines(_grantedFile, _granted);
            // As on Android, the result arrives later on the main thread rather than inside this
            // call, and every entry of the results array is Permission.Granted.
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(x => Permission.Granted).ToArray()));
        }

        public void InitForms()
        {
            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<Xamarin.Forms.Internals.ISystemResourcesProvider, SystemResources>();
            foreach (var export in App.GetCustomAttributes<ExportRendererAttribute>())
                _renderers[export.Target] = export.Handler;
        }

        public void LoadApplication(Xamarin.Forms.Application application)
        {
            FormsApplication = application;
            application.SendStart();
            Show();
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(application.MainPage)) Show();
            };
        }

        public void OpenScanner(MobileBarcodeScanner scanner)
        {
            Scanner = scanner;
            if (_nextScan != null)
            {
                var text = _nextScan;
                _nextScan = null;
                Post(() => scanner.Read(text, ZXing.BarcodeFormat.QR_CODE));
            }
        }

        public void CloseScanner(MobileBarcodeScanner scanner)
        {
            if (Scanner == scanner) Scanner = null;
        }

        public void Quit()
        {
            Console.Out.Flush();
            Environment.Exit(0);
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public MainThreadContext(Phone phone)
            {
                _phone = phone;
            }

            public override void Post(SendOrPostCallback d, object state) => _phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _phone.Invoke(() => { d(state); return 0; });
        }
    }

    /// <summary>
    /// What the device reads from the app's AndroidManifest.xml.
    /// </summary>
    public sealed class ManifestInfo
    {
        public sealed class Provider
        {
            public string Authority { get; set; }
            public string PathsResource { get; set; }
        }

        public ManifestInfo(string path)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = XDocument.Load(path).Root;
            Package = (string)root.Attribute("package");
            VersionName = (string)root.Attribute(android + "versionName");
            // A manifest without android:versionCode gives 0 here.
            VersionCode = (int?)root.Attribute(android + "versionCode") ?? 0;
            Providers = root.Descendants("provider").Select(x => new Provider
            {
                Authority = (string)x.Attribute(android + "authorities"),
                PathsResource = ((string)x.Element("meta-data")?.Attribute(android + "resource"))?.Replace("@xml/", "")
            }).ToList();
        }

        public string Package { get; }
        public string VersionName { get; }
        public int VersionCode { get; }
        public List<Provider> Providers { get; }
    }
}
