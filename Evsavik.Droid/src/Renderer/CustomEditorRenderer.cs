/*
 * Renders every Xamarin.Forms Editor with an inset vertical scrollbar and scrolling movement, so
 * long text can scroll inside the field.
 */
using Evsavik.Droid;
using Evsavik.Droid.Renderer;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(CustomEditorRenderer))]
namespace Evsavik.Droid.Renderer
{

    /// <summary>
    /// CustomEditor Renderer is used to resolve the Scrollbar 
    /// issue in the Editor UI.
    /// </summary>
    class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer() : base()
        {

        }

        /// <summary>
        /// This is to resolve the Scrollbar issue
        /// </summary>
        /// <param name="e"></param>
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Set up only on first attach.
            if (e.OldElement == null)
            {
                var editor = Control;
                editor.OverScrollMode = Android.Views.OverScrollMode.Always;
                editor.ScrollBarStyle = Android.Views.ScrollbarStyles.InsideInset;
                // DroidTouchListener handles touches on the native editor.
                editor.SetOnTouchListener(new DroidTouchListener());
                Control.VerticalScrollBarEnabled = true;
                // ScrollingMovementMethod lets the text content scroll within the view's bounds.
                Control.MovementMethod = Android.Text.Method.ScrollingMovementMethod.Instance;


                Control.ScrollBarStyle = Android.Views.ScrollbarStyles.InsideInset;
                // An empty styled-attribute array gives InitializeScrollbars a TypedArray to set
                // up scrollbars with theme defaults. Recycle must follow, because the array
                // belongs to a shared pool.
                var attrs = Control.Context.Theme.ObtainStyledAttributes(new int[] { });
                InitializeScrollbars(attrs);
                attrs.Recycle();
            }
        }
    }
}
