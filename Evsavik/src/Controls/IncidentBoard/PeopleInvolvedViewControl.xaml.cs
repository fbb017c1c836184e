/*
 * A full-screen, dimmed overlay whose list flips a person's IsSelected flag on each tap, then
 * clears the list's selection.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PeopleInvolvedViewControl : ContentView
	{
		public PeopleInvolvedViewControl ()
		{
			try
			{
				InitializeComponent ();
				// Black at 0.4 alpha lets the content behind show through, dimmed.
				this.BackgroundColor = new Color(0, 0, 0, 0.4);
				this.HeightRequest = ApplicationContext.ScreenHeight;
				this.WidthRequest = ApplicationContext.ScreenWidth;
				gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}

		void OnPeopleInvolvedClicked(object sender, SelectedItemChangedEventArgs e)
		{
			try
			{
				// Clearing the selection below raises this handler again with a null item, which
				// the null check skips; clearing also lets a repeat tap on the same row toggle it
				// back.
				var obj = e.SelectedItem as PeopleInvolvedInModel;
				if (obj != null) { obj.IsSelected = !obj.IsSelected; }
				((ListView)sender).SelectedItem = null; //de-select
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}
	}
}
