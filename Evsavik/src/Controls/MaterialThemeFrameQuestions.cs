/*
 * A Frame subclass with no added behaviour; its constructor only calls the base constructor.
 */
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class MaterialThemeFrameQuestions : Frame
    {
        public MaterialThemeFrameQuestions() : base()
        {
        }
    }
}
