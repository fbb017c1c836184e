/*
 * Content page whose layout comes from its XAML, compiled ahead of time and loaded by
 * InitializeComponent.
 */
using Evsavik.Dtos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionsView : ContentPage
    {
        public ActionsView(AuditV2 auditV2)
        {
            InitializeComponent();
        }
    }
}
