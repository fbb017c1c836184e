/*
 * Builds a tabbed action page with three child tabs, bound to the view model held on
 * ApplicationContext, and logs entry and exit around construction.
 */
using Evsavik.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.HomeVisit
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ActionsTabbedView : TabbedPage
    {
        public ActionsTabbedView(Func<Task> refreshLists)
        {
            LoggingManager.Enter(nameof(ActionsTabbedView) + "-Constructor", nameof(ActionsTabbedView));

            InitializeComponent();

            BindingContext = ApplicationContext.ActionTabbedViewModel;
            // Tabs appear in the order they are added: action info first, then related accidents,
            // then the timeline.
            Children.Add(new ActionInfoView());
            Children.Add(new RelatedAccidentsView());
            Children.Add(new ActionTimeLineView());

            LoggingManager.Exit(nameof(ActionsTabbedView) + "-Constructor", nameof(ActionsTabbedView));
        }
    }
}
