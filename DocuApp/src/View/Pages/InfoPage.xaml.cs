/*
 * Button handlers that pass a flag to the bound view model's PDF method: true to download, false
 * to view.
 */
using System;
using DocuApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {
        public InfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the binding context is unset or another type, so both handlers then do
        /// nothing.
        /// </summary>
        public ManualItemViewModel VM => BindingContext as ManualItemViewModel;

        public void DownloadIt(object sender, EventArgs e)
        {
            VM?.DownloadOpenPDF(true);
        }

        public void ViewIt(object sender, EventArgs e)
        {
            VM?.DownloadOpenPDF(false);
        }
    }
}
