/*
 * Content page whose whole content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            // Builds the XAML-declared elements, so they exist only after this call.
            InitializeComponent();
        }
    }
}
