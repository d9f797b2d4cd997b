using ObdaRo.Models.Lang;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View.InformationView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Copyright : ContentPage
    {
        /// <summary>
        /// The translated string holds literal backslash-n pairs, which become real line breaks
        /// here.
        /// </summary>
        public string Text { get { return Translator.Translate("CopyrightText").Replace("\\n", "\n"); } }
        public string HeaderCopyright { get { return Translator.Translate("Copyright"); } }

        public Copyright()
        {
            EventTrackerHelper.TrackOpenPageEvent("Copyright");

            InitializeComponent();
            // XAML bindings read Text and HeaderCopyright from this page itself.
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Takes the place of the hidden bar's back button.
            Navigation.PopAsync();
        }
    }
}
