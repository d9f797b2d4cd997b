/*
 * Shows the app's version, read from a platform service, under a translated header, and a tap
 * handler pops the page off the navigation stack.
 */
using DocuApp.Interfaces;
using ObdaRo.Models.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View.InformationView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppVersion : ContentPage
    {
        public AppVersion()
        {
            EventTrackerHelper.TrackOpenPageEvent("AppVersion");
            InitializeComponent();

            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
            // This must follow InitializeComponent, which creates VersionDisplay from the markup.
            VersionDisplay.Text = DependencyService.Get<IAppVersion>().GetVersion();
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }

        public string HeaderAppVersion => Translator.Translate("AppVersion");
    }
}
