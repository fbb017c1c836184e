// Stands in for Android.Views.View (Mono.Android): the members the head's renderers use.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        IOnTouchListener _touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public event EventHandler Click;

        public Context Context { get; }

        /// <summary>
        /// Defaults to 0 here, where Android's default is -1 (no id), so FindViewById(0) matches
        /// views never given an id.
        /// </summary>
        public int Id { get; set; }

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public int BackgroundResource { get; private set; }

        public OverScrollMode OverScrollMode { get; set; }

        public ScrollbarStyles ScrollBarStyle { get; set; }

        public bool VerticalScrollBarEnabled { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundResource(int resid)
        {
            // Only records the id; Android also loads that drawable as the background.
            BackgroundResource = resid;
        }

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            _touchListener = listener;
        }

        /// <summary>
        /// A touch reaches the touch listener first, as on Android.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            // With no listener, or one returning false, the touch is dropped here; Android then
            // calls OnTouchEvent.
            return _touchListener?.OnTouch(this, e) == true;
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public void Layout(int l, int t, int r, int b)
        {
            OnLayout(true, l, t, r, b);
        }

        protected void InitializeScrollbars(TypedArray a)
        {
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }
}
