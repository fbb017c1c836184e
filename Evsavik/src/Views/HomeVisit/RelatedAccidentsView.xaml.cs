using Evsavik.Helpers;
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.DataGrid;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.HomeVisit
{
    /// <summary>
    /// Manager Action Archive View : Related accident XAML.CS
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelatedAccidentsView : ContentPage
    {
        public RelatedAccidentsView()
        {
            try
            {
                LoggingManager.Enter("RelatedAccidentsView-Constructor", "RelatedAccidentsView");

                InitializeComponent();

                CommentPopup.ActionTabbedViewModel =
                    Evsavik.Helpers.ApplicationContext.ActionTabbedViewModel;

                CommentPopup.BindingContext =
                   Evsavik.Helpers.ApplicationContext.ActionTabbedViewModel;

                LoggingManager.Exit("RelatedAccidentsView-Constructor", "RelatedAccidentsView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

    }
}
