/*
 * Code-behind for a Grid whose content is defined in compiled XAML; constructing it only loads
 * that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace DocuApp.View.Controls
{
	[SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle", Justification = "Xamarin")]
	[SuppressMessage("ReSharper", "RedundantNameQualifier", Justification = "Xamarin")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HeaderMenuItem : Grid
	{
		public HeaderMenuItem()
		{
			// Builds the child views declared in the XAML.
			InitializeComponent();
		}
	}
}
