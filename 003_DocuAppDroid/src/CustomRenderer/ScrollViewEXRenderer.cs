using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DocuApp.Droid.CustomRenderer;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(Xamarin.Forms.ScrollView), typeof(ScrollViewEXRenderer))]
namespace DocuApp.Droid.CustomRenderer
{
    public class ScrollViewEXRenderer : ScrollViewRenderer
    {
        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {

            base.OnElementChanged(e);


            // Returns when the renderer is reused for another element, so the handler is attached
            // only on the first element assignment.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            e.NewElement.PropertyChanged += OnElementPropetyChanged;
        }
        void OnElementPropetyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every property change, because the content child at index 0 may not exist
            // when the element is first set.
            if (ChildCount > 0)
            {
                GetChildAt(0).HorizontalScrollBarEnabled = false;
            }
        }
    }
}
