/*
 * A contact page that logs its opening, binds its XAML to itself for a translated header and hides
 * the navigation bar. Two labels become tappable: one opens its own text as a web address, the
 * other opens a fixed mail address.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http;

using ObdaRo.Models.Lang;

using Microsoft.AppCenter.Analytics;
using ObdaRo.Models;

namespace DocuApp.View.InformationView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManufacturerContact : ContentPage
    {
        #region Public Members

        public string HeaderContact
        {
            // Translated on each read, so the header reflects the current language whenever the
            // binding reads it.
            get => Translator.Translate("Contact");
        }
        #endregion

        #region Constructor
        public ManufacturerContact()
        {
            EventTrackerHelper.TrackOpenPageEvent("ManufacturerContact", null);
            InitializeComponent();
            // XAML bindings resolve against this page, which is how HeaderContact reaches the
            // view.
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer tapGestureEcoWeb = new TapGestureRecognizer();
            tapGestureEcoWeb.Tapped += (s, e) =>
            {
                // The label text must be an absolute URI, or the Uri constructor throws inside the
                // tap handler.
                Device.OpenUri(new Uri(lblEcoWeb.Text));
            };
            lblEcoWeb.GestureRecognizers.Add(tapGestureEcoWeb);

            TapGestureRecognizer tapGestureMail = new TapGestureRecognizer();
            tapGestureMail.Tapped += (s, e) =>
            {
                Device.OpenUri(new Uri("mailto:engineering@manufacturer.example"));
            };
            lblEcoMail.GestureRecognizers.Add(tapGestureMail);
        }
        #endregion

        #region EventHandler
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // With the navigation bar hidden, this handler returns to the previous page.
            Navigation.PopAsync();
        }
        #endregion

    }
}
