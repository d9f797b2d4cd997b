/*
 * Replaces the Android renderer for every Xamarin.Forms ScrollView so that the native child's
 * horizontal scroll bar is turned off. The handler runs whenever any property of the attached
 * element changes, so the bar is only hidden after the first such change and once a native child
 * exists.
 */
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


            // A reused renderer moves the handler from the old element to the new one.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropetyChanged;
            }
            // Element is null when the renderer is being detached, so no handler is attached in
            // that case.
            if (Element == null)
            {
                return;
            }

            e.NewElement.PropertyChanged += OnElementPropetyChanged;
        }
        void OnElementPropetyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ChildCount > 0)
            {
                GetChildAt(0).HorizontalScrollBarEnabled = false;
            }
        }
    }
}
