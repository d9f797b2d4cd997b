/*
 * Starts the Forms app: after loading the XAML it gives the settings service a database store,
 * shows a splash page and starts the manual download without awaiting it. The download callback is
 * moved to the main thread, where ShowManual parses the manual into EmlStaticValues, initialises
 * the main model and replaces the splash with a navigation page on the top menu.
 */
using DocuApp.Basic;
using DocuApp.Data.DB;
using DocuApp.Interfaces;
using DocuApp.Model;
using DocuApp.View.Pages;
using ObdaRo;
using ObdaRo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The maker's manual; a failed download falls back to the copy downloaded before, else
        /// to the bundled one.
        /// </summary>
        public const string ManualUri = "https://www.manufacturer.example/docuapp/Manual.xml";

        public App()
        {
            InitializeComponent();
            SettingsService.Instance.Storage = new DbSettingsStorage();
            MainPage = new SplashPage();
            // The task is discarded, so the constructor returns at once and the splash stays until
            // the callback runs.
            _ = new CheckManualXml(ManualUri).DownloadXml(path => Device.BeginInvokeOnMainThread(() => ShowManual(path)));
        }

        private void ShowManual(string path)
        {
            // The bundled asset is used only when ReadAllText returns null; an exception from it
            // is not caught here.
            var xml = DependencyService.Get<IFileHelper>().ReadAllText(path)
                ?? DependencyService.Get<IAssets>().GetAsset("Content/Manual.xml");
            EmlStaticValues.LoadManual(xml);
            MainModel.Instance.Init();

            var page = new MenuPage();
            page.BindingContext = new MenuPageVm(page, EmlStaticValues.BRATEROManual.Menus, "Main");
            MainPage = new NavigationPage(page);
        }
    }
}
