/*
 * Runs the severity-level page. The constructor builds a LevelViewModel from the incident model
 * and Navigation, binds it, and gives it a reference to this page through levelView.
 * OnHighClicked, OnMediumLevelClicked and OnLowLevelClicked each fill one of three buttons with
 * its colour and reset the other two. When saveToServer is true, they also ask the view model to
 * save the matching SeverityLevels value; when it is false, they only repaint. Button styling is
 * posted with Device.BeginInvokeOnMainThread, so the visual change happens on the UI thread. The
 * grouped list clears its selection right after each tap.
 */
using System;
using Evsavik.Helpers.Enums;
using Evsavik.Models.IncidentBoard;
using Evsavik.ViewModel.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.IncidentBoard
{
    public partial class LevelView : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and used by every handler below.
        /// </summary>
        private readonly LevelViewModel _levelViewModel;
        /// <summary>
        /// Passed as the second argument to each LoggingManager Enter/Exit call on this page.
        /// </summary>
        private string _currentPage = "LevelView";

        public LevelView(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(LevelView), _currentPage);

                // Must run before GroupedView and the three level buttons are used, because it
                // creates them.
                InitializeComponent();
                _levelViewModel = new LevelViewModel(valvodexIncidentAccidentModel, Navigation);


                NavigationPage.SetBackButtonTitle(this, "Back");
                BindingContext = _levelViewModel;
                // Assigned after BindingContext is set, so the view model can call the On…Clicked
                // methods on this page.
                _levelViewModel.levelView = this;
                Helpers.LoggingManager.Exit(nameof(LevelView), _currentPage);

                // A tapped row has its selection cleared at once, so no highlight stays and the
                // same row can be tapped again. A null item returns early.
                GroupedView.ItemTapped += (sender, e) =>
                {
                    if (e.Item == null) return;

                    if (sender is ListView lst)
                        lst.SelectedItem = null;
                };

            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void ViewInstructionsClicked(object sender, EventArgs e)
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(ViewInstructionsClicked), _currentPage);
                // Each tap flips the flag, so two taps return the instructions to their starting
                // visibility.
                _levelViewModel.InstructionsVisibility = !_levelViewModel.InstructionsVisibility;
                Helpers.LoggingManager.Exit(nameof(ViewInstructionsClicked), _currentPage);

            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        // High Level section
        public void OnHighClicked(bool saveToServer)
        {
            try
            {
                Helpers.LoggingManager.Enter("OnHighClicked",
                    _currentPage);
                // The repaint runs later on the UI thread. The Exit log can therefore be written
                // before the colours change, and an exception inside the lambda falls outside this
                // try block.
                Device.BeginInvokeOnMainThread(()=> 
                {
                    highLevelButton.BackgroundColor = Color.Red;
                    MediumLevelButton.BackgroundColor = Color.Transparent;
                    lowLevelButton.BackgroundColor = Color.Transparent;

                    highLevelButton.TextColor = Color.White;
                    // Resting look: an unselected button has a transparent background and text in
                    // its own level colour (red, #FFA500 orange, green). The selected button is
                    // filled with that colour and gets white text.
                    MediumLevelButton.TextColor = Color.FromHex("#FFA500");
                    lowLevelButton.TextColor = Color.Green;
                    if (saveToServer)
                    {
                        // The save runs inside the same UI-thread callback, right after the
                        // repaint, and sends the enum value cast to int.
                        _levelViewModel.SaveLevelSeverityToServer((int)Enumerators.SeverityLevels.HighSeverity);
                    }
                });
                

                Helpers.LoggingManager.Exit("OnHighClicked",
                    _currentPage);
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        // Medium Level Section
        public void OnMediumLevelClicked(bool saveToServer)
        {
            try
            {
                Helpers.LoggingManager.Enter("OnMediumLevelClicked",
                   _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    highLevelButton.BackgroundColor = Color.Transparent;
                    // Medium is filled with the same #FFA500 used for its text when unselected.
                    MediumLevelButton.BackgroundColor = Color.FromHex("#FFA500");
                    lowLevelButton.BackgroundColor = Color.Transparent;

                    highLevelButton.TextColor = Color.Red;
                    MediumLevelButton.TextColor = Color.White;
                    lowLevelButton.TextColor = Color.Green;
                    if (saveToServer)
                    {
                        _levelViewModel.SaveLevelSeverityToServer((int)Enumerators.SeverityLevels.MediumSeverity);
                    }
                });
                
                Helpers.LoggingManager.Exit("OnMediumLevelClicked",
                    _currentPage);
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        // Low Level Section
        public void OnLowLevelClicked(bool saveToServer)
        {

            try
            {
                Helpers.LoggingManager.Enter("OnLowLevelClicked",
                    _currentPage);

                Device.BeginInvokeOnMainThread(() =>
                {
                    highLevelButton.BackgroundColor = Color.Transparent;
                    MediumLevelButton.BackgroundColor = Color.Transparent;
                    // Low is filled green with white text; high and medium go back to their
                    // resting text colours.
                    lowLevelButton.BackgroundColor = Color.Green;

                    highLevelButton.TextColor = Color.Red;
                    MediumLevelButton.TextColor = Color.FromHex("#FFA500");
                    lowLevelButton.TextColor = Color.White;
                    if (saveToServer)
                    {
                        _levelViewModel.SaveLevelSeverityToServer((int)Enumerators.SeverityLevels.LowSeverity);
                    }
                });
                

                Helpers.LoggingManager.Exit("OnLowLevelClicked",
                    _currentPage);
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Setting SelectedItem to null raises ItemSelected again with a null item; that call just
        /// sets null again. If the sender is not a ListView, the cast throws and the exception is
        /// logged.
        /// </summary>
        void GroupedView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }            
        }
    }
}
