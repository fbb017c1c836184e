/*
 * Shows a dimmed overlay with a list of employee grades. Each tap on a row flips that grade's
 * selection in the shared add-employee view model. The overlay and grid are sized from the screen
 * dimensions held in ApplicationContext. Errors in setup or toggling are logged, not thrown.
 */
using System;
using System.Linq;
using Evsavik.Helpers;
using Evsavik.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeGradesControl : ContentView
    {
        public EmployeeGradesControl()
        {
            try
            {
                InitializeComponent();
                // Black at alpha 0.4 dims the page behind the overlay without hiding it.
                this.BackgroundColor = new Color(0, 0, 0, 0.4);
                this.HeightRequest = ApplicationContext.ScreenHeight + 10;
                this.WidthRequest = ApplicationContext.ScreenWidth;
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnGradeSelected(object sender, EventArgs e)
        {
            try
            {
                var grade = ((ListView)sender).SelectedItem as EmployeeGradeModel;
                // Clearing SelectedItem at the end raises this handler again with a null item,
                // which this check skips. It also lets the same row be tapped again.
                if (grade != null)
                {
                    if (!grade.IsGradeSelected)
                    {
                        // The flag is flipped on the view model's item with the same Grade value,
                        // not on the tapped object itself.
                        ApplicationContext.AddNewEmployeeViewModel.EmployeeGrades.FirstOrDefault(X => X.Grade == grade.Grade).IsGradeSelected = true;
                    }
                    else
                    {
                        ApplicationContext.AddNewEmployeeViewModel.EmployeeGrades.FirstOrDefault(X => X.Grade == grade.Grade).IsGradeSelected = false;
                    }
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
