/*
 * Saves a picker's newly selected text as the answer to the current question, on a background
 * task, logging any error.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;





namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditQuestionsControlView : ContentView
    {
        async private void AnswerChanged(object s, EventArgs e)
        {
            try
{
                // With no question set, the change is ignored.
                if (questionModel != null)
                {
                    // The task is not awaited, so save errors reach only the inner catch, not the
                    // outer one.
                    Task.Run(() =>
                    {
                        try
{
                            // Save Data
                            this.rootPage.rootPage.SaveAnswerForQuestion((s as Picker).SelectedItem as string, questionModel);
                        }
catch (Exception ex) { LoggingManager.Error(ex); }
                    });
                }
            }
catch (Exception ex) { LoggingManager.Error(ex); }
        }

        
    }
}
