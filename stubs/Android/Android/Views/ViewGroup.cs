// Stands in for Android.Views.ViewGroup (Mono.Android): a view holding child views.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public DescendantFocusability DescendantFocusability { get; set; }

        public bool DisallowInterceptTouchEvent { get; private set; }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public void AddView(View child)
        {
            // A child that already has a parent is added again, where Android throws
            // IllegalStateException.
            _children.Add(child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            // Only this group records it; Android also passes the request on to its own parent.
            DisallowInterceptTouchEvent = disallowIntercept;
        }

        public override View FindViewById(int id)
        {
            if (Id == id)
            {
                return this;
            }

            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            /// <summary>
            /// A null source gives wrap-content here, where Android throws.
            /// </summary>
            public MarginLayoutParams(LayoutParams source) : base(source?.Width ?? WrapContent, source?.Height ?? WrapContent)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
