/*
 * Backs the page that lists the people involved in an incident. The constructor builds a
 * PeopleInvolvedViewModel from this page's Navigation and the incident model passed in, and makes
 * it the binding context; its data is then re-initialised every time the page appears. Three
 * section handlers work as an accordion over the instigator, victim and witness sections: each one
 * rotates an arrow element and flips the view model's visibility flags. Five category handlers act
 * only on whichever section is open, clearing selections in all five of that section's people
 * lists before the view model reloads it. A last handler checks the network, then either opens the
 * service-user creation page or shows the in-page popup for other people types.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evsavik.Models.IncidentBoard;
using Evsavik.ViewModel.IncidentBoard;
using Evsavik.Controls;
using Evsavik.Helpers;

namespace Evsavik.Views.IncidentBoard
{
    public partial class PeopleInvolvedView : ContentPage
    {
        #region Fields

        /// <summary>
        /// The single view model behind the page, created in the constructor. Every handler uses it
        /// both as the binding context and as the store of section flags, list flags and people
        /// lists. Because it is readonly it is assigned only in the constructor. It stays null if
        /// the constructor throws before the assignment. OnAppearing tests for that case; the other
        /// handlers read it directly inside their own try blocks.
        /// </summary>
        private readonly PeopleInvolvedViewModel _peopleInvolvedViewModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Passes the incident model, together with this page's Navigation, into the view model so
        /// the view model can both read the incident and push pages. Any exception during setup is
        /// logged and swallowed, so the page object still exists afterwards, possibly without its
        /// XAML content or without a view model.
        /// </summary>
        public PeopleInvolvedView (ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
		{
			try
			{
                // Enter and Exit calls bracket each handler with a method name and the page name.
                // On the failure path only Error is logged, because the Exit line is skipped.
                LoggingManager.Enter("PeopleInvolvedView-Constructor", "PeopleInvolvedView");
                // Sets the text of the back button shown on pages pushed on top of this one, not
                // on this page itself.
                NavigationPage.SetBackButtonTitle(this, "Back");
                // Builds the XAML tree. The named elements the handlers below rotate, such as
                // instigatorImage, victimDetails and witnessDetails, exist only after this call.
                InitializeComponent();
                _peopleInvolvedViewModel = new PeopleInvolvedViewModel(Navigation,valvodexIncidentAccidentModel);
                // From here on, bindings declared in the XAML resolve against this view model
                // instance.
                BindingContext = _peopleInvolvedViewModel;
                LoggingManager.Exit("PeopleInvolvedView-Constructor", "PeopleInvolvedView");
            }
			catch (Exception e)
			{
                // Logs the exception and swallows it, so the page is not torn down when
                // construction fails.
                LoggingManager.Error(e);
            }
		}

        #endregion Constructors

        #region Overrides

        /// <summary>
        /// Runs on every appearance, including when the user comes back from a page pushed by this
        /// one, such as CreateServiceUserView. The view model's data is therefore re-initialised
        /// each time, not only once. Since this is async void, no caller can observe a failure from
        /// InitializeData, so the await sits inside the try block where the exception is caught and
        /// logged.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // The base call comes first so the page's own appearing handling runs before the
                // data load starts.
                base.OnAppearing();
                // Skips the load when the constructor failed before the view model was created.
                if (_peopleInvolvedViewModel != null)
                {                 
                    await _peopleInvolvedViewModel.InitializeData();
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        #endregion Overrides

        #region Methods

        /// <summary>
        /// Expands or collapses the instigator section and closes the other two. Worked example:
        /// with the instigator section closed, the flag reads false, so the arrow turns to 90
        /// degrees over 250 ms and the flag then flips to true. A second tap reads true, turns the
        /// arrow back to 0 and flips the flag to false.
        /// </summary>
        private void OnInstigatorStackClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnInstigatorStackClicked", "PeopleInvolvedView");
                // The target angle comes from the flag before it is flipped further down, so
                // swapping these steps would turn the arrow the wrong way. RotateTo is not
                // awaited: all three animations start together, and the flags change at once
                // without waiting for them.
                instigatorImage.RotateTo(_peopleInvolvedViewModel.InstigatorDetailsVisibility ? 0 : 90, 250);
                // The victim and witness arrows always go back to 0 because their sections are
                // forced closed below.
                victimDetails.RotateTo(0, 250);
                witnessDetails.RotateTo(0, 250);
                _peopleInvolvedViewModel.InstigatorDetailsVisibility = !_peopleInvolvedViewModel.InstigatorDetailsVisibility;
                // After this handler, at most one of the three section flags is true. The category
                // handlers test the flags in instigator, victim, witness order, so only one
                // section is acted on.
                _peopleInvolvedViewModel.VictimDetailsVisibility = false;
                _peopleInvolvedViewModel.WitnessDetailsVisibility = false;
                LoggingManager.Exit("OnInstigatorStackClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same accordion step as the instigator handler, applied to the victim section. The victim
        /// arrow turns to 90 when its section was closed and to 0 when it was open, the other two
        /// arrows return to 0, and only the victim flag can end up true.
        /// </summary>
        private void OnVictimStackClicked(object sender, EventArgs e)
		{
			try
			{
                LoggingManager.Enter("OnVictimStackClicked", "PeopleInvolvedView");
                // Reads the victim flag before it is toggled below, for the same reason as in the
                // instigator handler.
                victimDetails.RotateTo(_peopleInvolvedViewModel.VictimDetailsVisibility ? 0 : 90, 250);
                witnessDetails.RotateTo(0, 250);
                instigatorImage.RotateTo(0, 250);
                // The instigator flag is cleared before the victim flag is toggled. The victim
                // toggle reads only its own flag, so this order does not change the result.
                _peopleInvolvedViewModel.InstigatorDetailsVisibility = false;
                _peopleInvolvedViewModel.VictimDetailsVisibility = !_peopleInvolvedViewModel.VictimDetailsVisibility;
                _peopleInvolvedViewModel.WitnessDetailsVisibility = false;
                LoggingManager.Exit("OnVictimStackClicked", "PeopleInvolvedView");
            }
			catch(Exception ex)
			{
                LoggingManager.Error(ex);
            }
		}

        /// <summary>
        /// Accordion step for the witness section. For example, if the victim section is open and
        /// the witness one closed, the witness arrow turns to 90, the victim and instigator arrows
        /// turn to 0, the victim flag becomes false and the witness flag becomes true.
        /// </summary>
        private void OnWitnessStackClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnWitnessStackClicked", "PeopleInvolvedView");
                // The angle is decided from the witness flag's old value, which is flipped at the
                // end of this handler.
                witnessDetails.RotateTo(_peopleInvolvedViewModel.WitnessDetailsVisibility ? 0 : 90, 250);
                victimDetails.RotateTo(0, 250);
                instigatorImage.RotateTo(0, 250);
                _peopleInvolvedViewModel.InstigatorDetailsVisibility = false;
                _peopleInvolvedViewModel.VictimDetailsVisibility = false;
                // The witness toggle comes last. At that point the other two flags are already
                // false, so at most one section stays open.
                _peopleInvolvedViewModel.WitnessDetailsVisibility = !_peopleInvolvedViewModel.WitnessDetailsVisibility;
                LoggingManager.Exit("OnWitnessStackClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles a tap on an image element. The service-user list flag is set only when the
        /// instigator section is open. LoadInstigatorPeopleDetails still runs in every case,
        /// including when the victim or witness section is open or when no section is open.
        /// </summary>
        private void OnImageTapped(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnImageTapped", "PeopleInvolvedView");
                // Unlike the category handlers, this checks only the instigator section and has no
                // victim or witness branch.
                if (_peopleInvolvedViewModel.InstigatorDetailsVisibility)
                {
                    _peopleInvolvedViewModel.ServiceUsersListVisibility = true;
                }

                _peopleInvolvedViewModel.LoadInstigatorPeopleDetails();
                LoggingManager.Exit("OnImageTapped", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the service-user list of the open section. Sections are tested with else-if in
        /// instigator, victim, witness order, so only the first open one is handled. With no
        /// section open, nothing happens apart from the enter and exit logging. In the chosen
        /// section the handler sets one list-visibility flag, unselects every entry in all five of
        /// that section's people lists (not only the service users), and then reloads that section
        /// through the view model.
        /// </summary>
        private void OnServiceUserClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnServiceUserClicked", "PeopleInvolvedView");
                // Instigator branch, taken whenever the instigator section is open, whatever the
                // state of the other two flags.
                if (_peopleInvolvedViewModel.InstigatorDetailsVisibility)
                {
                    // The instigator branch sets ServiceUsersListVisibility, while the victim and
                    // witness branches use their section-prefixed flags. No other category flag is
                    // reset here; only this one is set to true.
                    _peopleInvolvedViewModel.ServiceUsersListVisibility = true;
                    // A list that is null or empty is skipped. The null check avoids a
                    // NullReferenceException, and the Count check skips a loop that would do
                    // nothing.
                    if (_peopleInvolvedViewModel.InstigatorServiceUsers != null && _peopleInvolvedViewModel.InstigatorServiceUsers.Count > 0)
                    {
                        // Every instigator service user is marked unselected, so any earlier
                        // choice is dropped.
                        _peopleInvolvedViewModel.InstigatorServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Employees are cleared as well, so a selection made while another category
                    // list was shown does not carry over to this one.
                    if (_peopleInvolvedViewModel.InstigatorEmployees != null && _peopleInvolvedViewModel.InstigatorEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The same clearing is applied to the other professionals in the instigator
                    // section.
                    if (_peopleInvolvedViewModel.InstigatorOtherProfessionals != null && _peopleInvolvedViewModel.InstigatorOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Family and friends of the instigator section are cleared in the same way.
                    if (_peopleInvolvedViewModel.InstigatorFamilyfriends != null && _peopleInvolvedViewModel.InstigatorFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Visitors are the fifth and last instigator list to be cleared.
                    if (_peopleInvolvedViewModel.InstigatorVisitors != null && _peopleInvolvedViewModel.InstigatorVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The reload runs last, after all five instigator lists have been unselected,
                    // so it starts with nothing selected in that section.
                    _peopleInvolvedViewModel.LoadInstigatorPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.VictimDetailsVisibility)
                {
                    // Victim branch, reached only when the instigator section is closed.
                    _peopleInvolvedViewModel.VictimServiceUsersListVisibility = true;
                    // Clears the five victim lists in the same order, with the same null and empty
                    // guards, as the instigator branch.
                    if (_peopleInvolvedViewModel.VictimServiceUsers != null && _peopleInvolvedViewModel.VictimServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimEmployees != null && _peopleInvolvedViewModel.VictimEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimOtherProfessionals != null && _peopleInvolvedViewModel.VictimOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimFamilyfriends != null && _peopleInvolvedViewModel.VictimFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimVisitors != null && _peopleInvolvedViewModel.VictimVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Reloads victim details once every victim selection has been cleared.
                    // Instigator and witness lists are left untouched.
                    _peopleInvolvedViewModel.LoadVictimPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.WitnessDetailsVisibility)
                {
                    // Witness branch, reached only when neither the instigator nor the victim
                    // section is open.
                    _peopleInvolvedViewModel.WitnessServiceUsersListVisibiliy = true;
                    // The five witness lists are cleared with the same guards before the witness
                    // reload.
                    if (_peopleInvolvedViewModel.WitnessServiceUsers != null && _peopleInvolvedViewModel.WitnessServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessEmployees != null && _peopleInvolvedViewModel.WitnessEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessOtherProfessionals != null && _peopleInvolvedViewModel.WitnessOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessFamilyfriends != null && _peopleInvolvedViewModel.WitnessFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessVisitors != null && _peopleInvolvedViewModel.WitnessVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The witness reload follows the clearing, as in the other two branches.
                    _peopleInvolvedViewModel.LoadWitnessPeopleDetails();
                }
                // Also reached when no branch ran, so an exit entry is logged even when nothing
                // changed.
                LoggingManager.Exit("OnServiceUserClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same structure as the service-user handler, but the flag set to true is the open
        /// section's employees list. All five lists of that section are still unselected before the
        /// reload. Worked example: with the victim section open, InstigatorDetailsVisibility is
        /// false, so the victim branch sets VictimEmployeesListVisibility, clears all five victim
        /// lists and calls LoadVictimPeopleDetails; the instigator and witness lists stay as they
        /// were.
        /// </summary>
        private void OnEmployeesClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnEmployeesClicked", "PeopleInvolvedView");
                if (_peopleInvolvedViewModel.InstigatorDetailsVisibility)
                {
                    // Only the instigator employees flag is raised. Other instigator category
                    // flags keep whatever value they had.
                    _peopleInvolvedViewModel.InstigatorEmployeesListVisibility = true;
                    // Service users are unselected even though the employees list is the one being
                    // shown, because every category handler clears all five lists of its section.
                    if (_peopleInvolvedViewModel.InstigatorServiceUsers != null && _peopleInvolvedViewModel.InstigatorServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorEmployees != null && _peopleInvolvedViewModel.InstigatorEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorOtherProfessionals != null && _peopleInvolvedViewModel.InstigatorOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorFamilyfriends != null && _peopleInvolvedViewModel.InstigatorFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorVisitors != null && _peopleInvolvedViewModel.InstigatorVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Reload for the instigator section after its selections are cleared.
                    _peopleInvolvedViewModel.LoadInstigatorPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.VictimDetailsVisibility)
                {
                    // Victim employees list flag; reached only with the instigator section closed.
                    _peopleInvolvedViewModel.VictimEmployeesListVisibility = true;
                    if (_peopleInvolvedViewModel.VictimServiceUsers != null && _peopleInvolvedViewModel.VictimServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimEmployees != null && _peopleInvolvedViewModel.VictimEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimOtherProfessionals != null && _peopleInvolvedViewModel.VictimOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimFamilyfriends != null && _peopleInvolvedViewModel.VictimFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimVisitors != null && _peopleInvolvedViewModel.VictimVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Victim reload after all five victim lists are cleared.
                    _peopleInvolvedViewModel.LoadVictimPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.WitnessDetailsVisibility)
                {
                    // Witness employees list flag; reached only when the first two sections are
                    // closed.
                    _peopleInvolvedViewModel.WitnessEmployeesListVisibility = true;
                    if (_peopleInvolvedViewModel.WitnessServiceUsers != null && _peopleInvolvedViewModel.WitnessServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessEmployees != null && _peopleInvolvedViewModel.WitnessEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessOtherProfessionals != null && _peopleInvolvedViewModel.WitnessOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessFamilyfriends != null && _peopleInvolvedViewModel.WitnessFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessVisitors != null && _peopleInvolvedViewModel.WitnessVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Witness reload, after the same five-list clearing.
                    _peopleInvolvedViewModel.LoadWitnessPeopleDetails();
                }
                LoggingManager.Exit("OnEmployeesClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the other-professionals list of the open section, following the same pattern as
        /// the other category handlers. The instigator branch sets
        /// InstiagtorOtherProfessionalsVisibility, the victim branch
        /// VictimOtherProfessionalsListVisibility, and the witness branch
        /// WitnessOtherProfessionalListVisibility. These spellings must match the view model's
        /// property names exactly.
        /// </summary>
        private void OnOtherProfessionalsClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnOtherProfessionalsClicked", "PeopleInvolvedView");
                // Again the instigator section wins if more than one section flag is true.
                if (_peopleInvolvedViewModel.InstigatorDetailsVisibility)
                {
                    _peopleInvolvedViewModel.InstiagtorOtherProfessionalsVisibility = true;
                    if (_peopleInvolvedViewModel.InstigatorServiceUsers != null && _peopleInvolvedViewModel.InstigatorServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorEmployees != null && _peopleInvolvedViewModel.InstigatorEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorOtherProfessionals != null && _peopleInvolvedViewModel.InstigatorOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorFamilyfriends != null && _peopleInvolvedViewModel.InstigatorFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorVisitors != null && _peopleInvolvedViewModel.InstigatorVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The instigator reload runs only after all of its lists are unselected.
                    _peopleInvolvedViewModel.LoadInstigatorPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.VictimDetailsVisibility)
                {
                    // The victim other-professionals flag is raised; the victim lists are then
                    // cleared and reloaded.
                    _peopleInvolvedViewModel.VictimOtherProfessionalsListVisibility = true;
                    if (_peopleInvolvedViewModel.VictimServiceUsers != null && _peopleInvolvedViewModel.VictimServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimEmployees != null && _peopleInvolvedViewModel.VictimEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimOtherProfessionals != null && _peopleInvolvedViewModel.VictimOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimFamilyfriends != null && _peopleInvolvedViewModel.VictimFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimVisitors != null && _peopleInvolvedViewModel.VictimVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    _peopleInvolvedViewModel.LoadVictimPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.WitnessDetailsVisibility)
                {
                    // The witness other-professionals flag is raised, then the five witness lists
                    // are cleared.
                    _peopleInvolvedViewModel.WitnessOtherProfessionalListVisibility = true;
                    if (_peopleInvolvedViewModel.WitnessServiceUsers != null && _peopleInvolvedViewModel.WitnessServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessEmployees != null && _peopleInvolvedViewModel.WitnessEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessOtherProfessionals != null && _peopleInvolvedViewModel.WitnessOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessFamilyfriends != null && _peopleInvolvedViewModel.WitnessFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessVisitors != null && _peopleInvolvedViewModel.WitnessVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The witness reload ends this branch.
                    _peopleInvolvedViewModel.LoadWitnessPeopleDetails();
                }
                LoggingManager.Exit("OnOtherProfessionalsClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the family-and-friends list of the open section. Each branch raises that section's
        /// family-friends flag, unselects every entry in the section's five lists, and reloads the
        /// section. Note that the flags are spelled FamilyFriends while the lists are spelled
        /// Familyfriends.
        /// </summary>
        private void OnFamilyFriendsClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnFamilyFriendsClicked", "PeopleInvolvedView");
                // Only one section branch runs, chosen in instigator, victim, witness order.
                if (_peopleInvolvedViewModel.InstigatorDetailsVisibility)
                {
                    _peopleInvolvedViewModel.InstigatorFamilyFriendsListVisibility = true;
                    if (_peopleInvolvedViewModel.InstigatorServiceUsers != null && _peopleInvolvedViewModel.InstigatorServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorEmployees != null && _peopleInvolvedViewModel.InstigatorEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorOtherProfessionals != null && _peopleInvolvedViewModel.InstigatorOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorFamilyfriends != null && _peopleInvolvedViewModel.InstigatorFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorVisitors != null && _peopleInvolvedViewModel.InstigatorVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The instigator reload comes after the clearing.
                    _peopleInvolvedViewModel.LoadInstigatorPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.VictimDetailsVisibility)
                {
                    // The victim family-friends flag; the victim lists are cleared next.
                    _peopleInvolvedViewModel.VictimFamilyFriendsListVisibility = true;
                    if (_peopleInvolvedViewModel.VictimServiceUsers != null && _peopleInvolvedViewModel.VictimServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimEmployees != null && _peopleInvolvedViewModel.VictimEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimOtherProfessionals != null && _peopleInvolvedViewModel.VictimOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimFamilyfriends != null && _peopleInvolvedViewModel.VictimFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimVisitors != null && _peopleInvolvedViewModel.VictimVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    _peopleInvolvedViewModel.LoadVictimPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.WitnessDetailsVisibility)
                {
                    // The witness family-friends flag; reached only when the instigator and victim
                    // sections are both closed.
                    _peopleInvolvedViewModel.WitnessFamilyFriendsListVisibility = true;
                    if (_peopleInvolvedViewModel.WitnessServiceUsers != null && _peopleInvolvedViewModel.WitnessServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessEmployees != null && _peopleInvolvedViewModel.WitnessEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessOtherProfessionals != null && _peopleInvolvedViewModel.WitnessOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessFamilyfriends != null && _peopleInvolvedViewModel.WitnessFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessVisitors != null && _peopleInvolvedViewModel.WitnessVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // The witness reload comes after the witness lists are cleared.
                    _peopleInvolvedViewModel.LoadWitnessPeopleDetails();
                }
                LoggingManager.Exit("OnFamilyFriendsClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the visitors list of the open section. It raises that section's visitors flag,
        /// clears selections in all five of its lists and reloads it. When no section is open it
        /// only logs.
        /// </summary>
        private void OnVisitorsClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnVisitorsClicked", "PeopleInvolvedView");
                if (_peopleInvolvedViewModel.InstigatorDetailsVisibility)
                {
                    // The instigator visitors flag is set to true; nothing here sets it back to
                    // false.
                    _peopleInvolvedViewModel.InstigatorVisitorsListVisibility = true;
                    if (_peopleInvolvedViewModel.InstigatorServiceUsers != null && _peopleInvolvedViewModel.InstigatorServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorEmployees != null && _peopleInvolvedViewModel.InstigatorEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorOtherProfessionals != null && _peopleInvolvedViewModel.InstigatorOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorFamilyfriends != null && _peopleInvolvedViewModel.InstigatorFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.InstigatorVisitors != null && _peopleInvolvedViewModel.InstigatorVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.InstigatorVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Reloads the instigator section with every entry unselected.
                    _peopleInvolvedViewModel.LoadInstigatorPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.VictimDetailsVisibility)
                {
                    // The victim visitors flag; the victim lists follow.
                    _peopleInvolvedViewModel.VictimVisitorsListVisibility = true;
                    if (_peopleInvolvedViewModel.VictimServiceUsers != null && _peopleInvolvedViewModel.VictimServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimEmployees != null && _peopleInvolvedViewModel.VictimEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimOtherProfessionals != null && _peopleInvolvedViewModel.VictimOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimFamilyfriends != null && _peopleInvolvedViewModel.VictimFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.VictimVisitors != null && _peopleInvolvedViewModel.VictimVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.VictimVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Reloads the victim section after the clearing.
                    _peopleInvolvedViewModel.LoadVictimPeopleDetails();
                }
                else if (_peopleInvolvedViewModel.WitnessDetailsVisibility)
                {
                    // The witness visitors flag; the witness lists follow.
                    _peopleInvolvedViewModel.WitnessVisitorsListVisibility = true;
                    if (_peopleInvolvedViewModel.WitnessServiceUsers != null && _peopleInvolvedViewModel.WitnessServiceUsers.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessServiceUsers.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessEmployees != null && _peopleInvolvedViewModel.WitnessEmployees.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessEmployees.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessOtherProfessionals != null && _peopleInvolvedViewModel.WitnessOtherProfessionals.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessOtherProfessionals.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessFamilyfriends != null && _peopleInvolvedViewModel.WitnessFamilyfriends.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessFamilyfriends.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    if (_peopleInvolvedViewModel.WitnessVisitors != null && _peopleInvolvedViewModel.WitnessVisitors.Count > 0)
                    {
                        _peopleInvolvedViewModel.WitnessVisitors.ForEach((x) =>
                        {
                            x.IsSelected = false;
                        });
                    }

                    // Reloads the witness section after the clearing.
                    _peopleInvolvedViewModel.LoadWitnessPeopleDetails();
                }
                LoggingManager.Exit("OnVisitorsClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Offers two ways to add a person, but only when a network connection is available. The
        /// action sheet returns the text of the tapped button, so the two branches compare against
        /// the same strings that built the buttons. Cancel, or a dismissal that returns null,
        /// matches neither branch and leaves everything unchanged.
        /// </summary>
        private async void OnAddNewPeopleClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("PeopleInvolvedView-OnAddNewPeopleClicked", "PeopleInvolvedView");
                // The network is checked before the sheet is shown, so an offline user sees the
                // message and is never offered a choice.
                bool isOnline = NetworkConnectionIdentifier.NetworkConnectionStatus();
                // This early return also skips the Exit log line at the end of the handler.
                if (!isOnline) { await Helper.InformUser("You cannot add people without internet"); return; }
                // The sheet is shown through Application.Current.MainPage, not through this page.
                // It has the title Select, the cancel text Cancel, and no destructive button. The
                // first button is Add followed by ResidentLabelString, so a label value of
                // Resident would give the button text Add Resident.
                string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Select", "Cancel", null, "Add " + _peopleInvolvedViewModel.ResidentLabelString, "Add Other Professionals, Family/Friends and Visitors");
                // The expected text is rebuilt from ResidentLabelString in the same way as the
                // button text, so the comparison matches exactly what was tapped.
                if (action == "Add " + _peopleInvolvedViewModel.ResidentLabelString)
                {
                    // The popup flag is turned off before navigating, so it is already off when
                    // this page reappears and OnAppearing reloads the data.
                    _peopleInvolvedViewModel.AddOtherProfessionalsPopUpVisibility = false;
                    // The creation page receives the same incident model object that the view
                    // model holds.
                    await Helper.NavigateToAsync(new CreateServiceUserView(_peopleInvolvedViewModel.ValvodexIncidentAccidentModel), Navigation);
                }
                else if (action == "Add Other Professionals, Family/Friends and Visitors")
                {
                    // Shows the in-page popup for the other people types instead of navigating
                    // away.
                    _peopleInvolvedViewModel.AddOtherProfessionalsPopUpVisibility = true;
                    // The selected type is reset to null and the name to an empty string, so the
                    // popup opens blank rather than holding values from its last use.
                    _peopleInvolvedViewModel.SleectedPeopleType = null;
                    _peopleInvolvedViewModel.PeopleName = string.Empty;
                }
                // Logged only on the online path, whichever branch of the sheet was taken.
                LoggingManager.Exit("PeopleInvolvedView-OnAddNewPeopleClicked", "PeopleInvolvedView");
            }
            catch (Exception ex)
            {
                // Failures from the network check, the sheet, or the navigation are logged here,
                // since nothing can observe an exception thrown from an async void handler.
                LoggingManager.Error(ex);
            }
        }

        #endregion Methods
    }
}
