/*
 * Shows a dimmed overlay of timeline filters in which tapping an item toggles its IsSelected flag
 * and adds or removes its Name in the shared SelectedTimeLineFilterList on ApplicationContext's
 * question view model.
 */
using Evsavik.Models.Audit;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Helpers;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomTimeLineFilterControl : ContentView
    {
        public CustomTimeLineFilterControl()
        {
            InitializeComponent();
            // Black at 0.4 alpha lets the page behind show through, dimmed.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            // Requests a height just over the screen height.
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        void ToolbarItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
        }

        void OnKloeSelected(object sender, EventArgs e)
        {
            // The sender must be a StackLayout bound to a TimeLineFilterModel, or p is null.
            var p = ((Xamarin.Forms.StackLayout)sender).BindingContext as TimeLineFilterModel;

            // The list entry follows the flag, so a selected item is removed and an unselected one
            // added.
            if (p.IsSelected)
            {
                p.IsSelected = false;
                ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Remove(p.Name);
            }
            else
            {
                p.IsSelected = true;
                ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Add(p.Name);
            }
            ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Distinct();
        }
    }
}
