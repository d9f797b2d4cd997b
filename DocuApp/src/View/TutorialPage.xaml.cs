/*
 * Content page built from compiled XAML, with only its title set in code.
 */
using DocuApp.ViewModel;
using ObdaRo.Models.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocuApp.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : ContentPage
    {
        public TutorialPage()
        {
            InitializeComponent();
            // The title goes through Translator rather than being fixed text.
            Title = Translator.Translate("Info");
        }
    }
}
