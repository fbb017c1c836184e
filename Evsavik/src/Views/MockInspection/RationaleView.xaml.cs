/*
 * Content page whose constructor only loads its XAML-defined layout through InitializeComponent.
 */
using Evsavik.Dtos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RationaleView : ContentPage
    {
        public RationaleView(AuditV2 auditV2)
        {
            InitializeComponent();
        }
    }
}
