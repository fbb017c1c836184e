/*
 * Pop-over content view holding a filter list, whose selection clears at once; option taps read
 * the tapped layout's grouping view model and log any exception.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Evsavik.Views.Audit;
using Xamarin.Forms;

namespace Evsavik.Controls {
    public partial class QuestionDetailsPopOverControl : ContentView {
        public QuestionDetailsPopOverControl () {
            InitializeComponent ();

            this.HeightRequest = ApplicationContext.ScreenHeight+10;

            // Resetting SelectedItem to null after each pick leaves no row highlighted and lets
            // the same row fire ItemSelected again.
            FilterListView.ItemSelected += (_, __) => FilterListView.SelectedItem = null;
        }

        public QuestionDetailWithSectionsViewModel QuestionDetailWithSectionsViewModel {
            get;
            set;
        }

        async void OptionSelected (object sender, EventArgs e) {
            try {                
                // A sender that is not a StackLayout throws InvalidCastException, which the catch
                // below logs.
                var viewModel = ((StackLayout)sender).BindingContext as OgsGroupingViewModel;
            } catch (Exception ex) {
                LoggingManager.Error (ex);
            }
        }
    }
}
