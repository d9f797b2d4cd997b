/*
 * Code-behind for a ViewCell whose content is defined entirely in its XAML markup.
 */
using Xamarin.Forms;

namespace DocuApp.View
{
	public partial class MainMenueItemViewCell : ViewCell
	{
		public MainMenueItemViewCell ()
		{
			InitializeComponent ();            
        }
    }
}
