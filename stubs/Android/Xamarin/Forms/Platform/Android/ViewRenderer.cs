// Stands in for Xamarin.Forms.Platform.Android.ViewRenderer<TView, TNativeView>: a renderer around one
// native control (Control), made by CreateNativeControl when the first element is set.
using Android.Content;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        protected ViewRenderer()
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl()
        {
            return null;
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // Here the base class creates and sets Control itself; in Xamarin.Forms, ViewRenderer
            // does not, and each renderer creates and sets its own control.
            if (Control == null && e.NewElement != null)
            {
                var control = CreateNativeControl();
                if (control != null)
                {
                    SetNativeControl(control);
                }
            }

            base.OnElementChanged(e);
        }
    }
}
