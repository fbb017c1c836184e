/*
 * Dims the screen with a full-size overlay holding a list of involved people, and each tap flips
 * that person's IsSelected flag. Both methods log exceptions instead of throwing them.
 */
using Evsavik.Models.IncidentBoard;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Victim
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class VictimServiceUserViewControl : ContentView
  {
    public VictimServiceUserViewControl()
    {
      try
      {
        InitializeComponent();

        // Black at 40% alpha, so content behind the overlay stays faintly visible.
        BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);

        HeightRequest = Helpers.ApplicationContext.ScreenHeight;
        WidthRequest = Helpers.ApplicationContext.ScreenWidth;

        gradesGrid.HeightRequest = Helpers.ApplicationContext.ScreenHeight - 100;
      }
      catch (Exception ex)
      {
        Helpers.LoggingManager.Error(ex);
      }
    }

    private void OnVictimServieUserClicked(object sender, SelectedItemChangedEventArgs e)
    {
      try
      {
        if (e.SelectedItem is PeopleInvolvedInModel item)
        {
          // Selection lives on the model, and the list's own selection is then cleared so tapping
          // the same row again fires the event and flips it back.
          item.IsSelected = !item.IsSelected;
        }

        ((ListView)sender).SelectedItem = null;
      }
      catch (Exception ex)
      {
        Helpers.LoggingManager.Error(ex);
      }
    }
  }
}
