/*
 * Navigation page with a fixed hex bar background, black bar text, an empty back-button title, and
 * an icon file taken from the given name.
 */
using Xamarin.Forms;

namespace Evsavik.Models
{
   public class CustomNavigationModel:NavigationPage
    {
        public CustomNavigationModel(Page root,string icon):base(root)
        {
            SetValue(BarBackgroundColorProperty, Color.FromHex("#FFEB3B"));
            SetValue(BarTextColorProperty, Color.Black);
            SetValue(BackButtonTitleProperty, string.Empty);
            Icon = new FileImageSource{File=icon};
        }
    }
}
