// Part of the Android device stand-in: the app's resources as the build output holds them, and
// the platform services Xamarin.Forms asks a platform for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using AView = Android.Views.View;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    /// <summary>
    /// The app's Resources folder and the ids aapt gave it (the app's Resource class).
    /// </summary>
    public sealed class AppResources
    {
        private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        private readonly string _directory;
        private readonly Type _resource;

        public AppResources(Assembly app, string appDirectory)
        {
            _directory = Path.Combine(appDirectory, "Resources");
            _resource = app.GetTypes().First(x => x.Name == "Resource" && x.GetNestedType("Layout") != null);
        }

        private Dictionary<string, int> Ids(string kind) => _resource.GetNestedType(kind)?
            .GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(x => x.Name, x => (int)x.GetValue(null))
            ?? new Dictionary<string, int>();

        public string NameOf(string kind, int id) => Ids(kind).FirstOrDefault(x => x.Value == id).Key;

        public int IdOf(string kind, string name) => Ids(kind).TryGetValue(name, out var id) ? id : 0;

        public string XmlFile(string name) => Path.Combine(_directory, "xml", name + ".xml");

        /// <summary>
        /// Whether the app holds the drawable a Forms image file name refers to.
        /// </summary>
        public bool HasDrawable(string fileName) => IdOf("Drawable", Path.GetFileNameWithoutExtension(fileName).ToLowerInvariant()) != 0;

        public AView Inflate(int layout)
        {
            // An unknown layout id throws ArgumentException with the Android exception name in its
            // message, not Resources.NotFoundException.
            var name = NameOf("Layout", layout) ?? throw new ArgumentException("Resources$NotFoundException: layout " + layout);
            return Build(XDocument.Load(Path.Combine(_directory, "layout", name + ".xml")).Root);
        }

        private AView Build(XElement element)
        {
            AView view = element.Name.LocalName switch
            {
                "Button" => new Android.Widget.Button { Text = (string)element.Attribute(Android + "text") ?? "" },
                "TextView" => new Android.Widget.TextView { Text = (string)element.Attribute(Android + "text") ?? "" },
                "ImageButton" => new Android.Widget.ImageButton(),
                "ImageView" => new Android.Widget.ImageView(),
                _ => element.HasElements ? new Android.Views.ViewGroup() : new AView()
            };
            var id = ((string)element.Attribute(Android + "id"))?.Replace("@+id/", "");
            if (id != null) view.Id = IdOf("Id", id);
            var src = ((string)element.Attribute(Android + "src"))?.Replace("@drawable/", "");
            if (src != null && view is Android.Widget.ImageView image) image.SetImageResource(IdOf("Drawable", src));
            foreach (var child in element.Elements())
                view.Children.Add(Build(child));
            return view;
        }
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly Phone _phone;

        public PlatformServices(Phone phone)
        {
            _phone = phone;
        }

        public bool IsInvokeRequired => !_phone.IsMainThread;
        /// <summary>
        /// Always Light, whereas Forms on Android reads the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _phone.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(_phone);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 22,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws, where Forms on Android returns the app's isolated storage, so any Forms code
        /// that asks for it fails here.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => _phone.Event(uri.Scheme == "mailto" ? "mail" : "browser", uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _phone.Post(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => _phone.Quit();

        /// <summary>
        /// Every element measures 100 by 20, whereas Forms on Android measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    internal sealed class PhoneTicker : Ticker
    {
        private readonly Phone _phone;
        private Timer _timer;

        public PhoneTicker(Phone phone)
        {
            _phone = phone;
        }

        protected override void EnableTimer() => _timer = new Timer(_ => _phone.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes, whereas Forms on Android takes them from the real display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
