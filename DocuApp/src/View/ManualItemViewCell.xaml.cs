/*
 * Cell code-behind whose two handlers pass a tap to the bound item's DownloadOpenPDF, with true
 * from DownloadIt and false from ViewIt.
 */
using DocuApp.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainManualItemViewCell : ViewCell
    {
        public MainManualItemViewCell()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Null when the binding context is missing or of another type, so the handlers then do
        /// nothing.
        /// </summary>
        public ManualItemViewModel VM => BindingContext as ManualItemViewModel;
        
        public void DownloadIt(object sender, System.EventArgs e)
        {
            VM?.DownloadOpenPDF(true);
        }
        public void ViewIt(object sender, System.EventArgs e)
        {
            VM?.DownloadOpenPDF(false);
        }
    }
}
