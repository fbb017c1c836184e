/*
 * Swaps the toolbar's drawer toggle icon on each layout pass of the MasterDetailPage renderer. It
 * shows a back arrow when the detail navigation stack holds pushed pages and a hamburger icon
 * otherwise. The toolbar is looked up through the current activity.
 */
using AndroidX.AppCompat.Graphics.Drawable;
using AndroidX.AppCompat.Widget;
using Evsavik.Droid;
using Evsavik.Droid.Renderer;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using ImageButton = Android.Widget.ImageButton;

[assembly: ExportRenderer(typeof(MasterDetailPage), typeof(CustomMenuIconRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class CustomMenuIconRenderer : MasterDetailPageRenderer
    {
        /// <summary>
        /// Returns null unless the current activity is MainActivity and has a view with the toolbar
        /// id.
        /// </summary>
        private static Toolbar GetToolbar()
        {
            var act = CrossCurrentActivity.Current.Activity as MainActivity;
            return act?.FindViewById<Toolbar>(Resource.Id.toolbar);
        }

        /// <summary>
        /// Runs on every layout pass, so the icon follows stack changes after the next layout.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            var toolbar = GetToolbar();

            if (toolbar != null)
            {
                // The drawer toggle is the ImageButton child whose drawable is a
                // DrawerArrowDrawable.
                for (var i = 0; i < toolbar.ChildCount; i++)
                {
                    if (toolbar.GetChildAt(i) is ImageButton imageButton)
                    {
                        if (imageButton?.Drawable is DrawerArrowDrawable)
                        {
                            var backButtonEnabled = false;
                            var master = Application.Current.MainPage as Xamarin.Forms.MasterDetailPage;
                            // A count above one means a page was pushed over the root: root plus
                            // one page gives 2, which shows the back arrow.
                            if (master.Detail.Navigation.NavigationStack.Count > 1)
                            {
                                backButtonEnabled = true;
                            }

                            if (backButtonEnabled == false)
                            {
                                ChangeIcon(imageButton, Resource.Drawable.ic_hamburger);
                            }

                            if (backButtonEnabled == true)
                            {
                                ChangeIcon(imageButton, Resource.Drawable.ic_arrow_back_white);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On Lollipop and later, the icon is set through Context.GetDrawable; SetImageResource
        /// then always runs and sets the final image.
        /// </summary>
        private void ChangeIcon(ImageButton imageButton, int id)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                imageButton.SetImageDrawable(Context.GetDrawable(id));
            }

            imageButton.SetImageResource(id);
        }
    }
}
