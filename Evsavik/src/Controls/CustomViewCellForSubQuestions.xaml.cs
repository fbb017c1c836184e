/*
 * Provides a list cell whose layout is built from compiled XAML on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomViewCellForSubQuestions : ViewCell
    {
        public CustomViewCellForSubQuestions()
        {
            InitializeComponent();
        }
    }
}
