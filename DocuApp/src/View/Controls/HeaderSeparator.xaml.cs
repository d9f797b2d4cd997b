/*
 * Code-behind for a BoxView whose look is set in compiled XAML; it adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace DocuApp.View.Controls
{
	[SuppressMessage("ReSharper", "BuiltInTypeReferenceStyle", Justification = "Xamarin")]
	[SuppressMessage("ReSharper", "RedundantNameQualifier", Justification = "Xamarin")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HeaderSeparator : BoxView
	{
		public HeaderSeparator()
		{
			// Applies the properties declared in the XAML.
			InitializeComponent();
		}
	}
}
