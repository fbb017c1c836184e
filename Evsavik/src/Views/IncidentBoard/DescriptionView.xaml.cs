/*
 * Code-behind for an incident-description form page. Each question is a pair of Yes/No buttons: a
 * handler recolours the chosen button (Yes gets a red background, No a green one, each with white
 * text, and the other button goes transparent) and sets visibility flags on the view model, which
 * show or hide follow-up sections. The constructor builds the view model from the incident model
 * and gives it and InjuryPicker a reference back to this page, so the handlers without sender
 * arguments can be called from there. Injury and body-map changes are saved to the server when
 * online and the form has a nonzero Id, and otherwise to local storage under the form's guid.
 */
using System;
using System.Collections.Generic;
using Evsavik.Controls;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.IncidentBoard;
using Xamarin.Forms;

namespace Evsavik.Views.IncidentBoard
{
    public partial class DescriptionView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and bound as the BindingContext; every handler reads and
        /// writes form state through it.
        /// </summary>
        readonly DescriptionViewModel _descriptionViewModel;
        /// <summary>
        /// Page name passed with every Enter/Exit log call so entries from this page can be told
        /// apart.
        /// </summary>
        string _currentPage = "DescriptionView";
        public DescriptionView(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            // Order matters: InitializeComponent must run before DefaultTextColors and
            // InjuryPicker are touched, because the named buttons and the picker are only created
            // by it. The view model is bound before the page reference is handed over. Any
            // exception is only logged, so the page is still returned.
            try
            {
                LoggingManager.Enter("DescriptionView", _currentPage);
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                // The page's Navigation is passed in so the view model can push or pop pages
                // itself.
                _descriptionViewModel = new DescriptionViewModel(valvodexIncidentAccidentModel, Navigation);
                BindingContext = _descriptionViewModel;
                // Gives the view model a reference to this page so it can call the public handlers
                // and colour methods below.
                _descriptionViewModel.DescriptionView = this;
                DefaultTextColors();
                // The picker gets the same reference, so it can reach methods such as
                // SelectPeopleForBodyMap.
                InjuryPicker.DescriptionView = this;
                LoggingManager.Exit("DescriptionView", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on the first question and shows the restraint section through
        /// RestriantVisibility.
        /// </summary>
        public void OnRipYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnRipYesClicked", _currentPage);
                // The colour changes and the flag are queued to the UI thread. The Exit log is
                // written before they run, and errors inside the queued block happen outside this
                // try.
                Device.BeginInvokeOnMainThread(() =>
                {
                   
                    this.rpiYesButton.BackgroundColor = Color.Red;
                    this.rpiYesButton.TextColor = Color.White;
                    this.rpiNoButton.BackgroundColor = Color.Transparent;
                    this.rpiNoButton.TextColor = Color.Green;
                    _descriptionViewModel.RestriantVisibility = true;
                });
                LoggingManager.Exit("OnRipYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on the first question, hides the restraint section, then reloads the restraints
        /// through the view model.
        /// </summary>
        public void OnRpiNoClicked()
        {
            try
            {
                LoggingManager.Enter("OnRpiNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // This inner try is what catches errors from the queued block, including
                    // LoadRestraints. The block runs later on the main thread, where the outer try
                    // no longer applies.
                    try
                    {
                        this.rpiYesButton.BackgroundColor = Color.Transparent;
                        this.rpiYesButton.TextColor = Color.Red;
                        this.rpiNoButton.BackgroundColor = Color.Green;
                        this.rpiNoButton.TextColor = Color.White;
                        _descriptionViewModel.RestriantVisibility = false;
                        // Called after the visibility flag is cleared, inside the same UI-thread
                        // block.
                        _descriptionViewModel.LoadRestraints();
                    }
                    catch (Exception exception)
                    {
                        LoggingManager.Error(exception);
                    }
                });
                LoggingManager.Exit("OnRpiNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on the PRN question and shows the PRN details section.
        /// </summary>
        public void OnPrnYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnPrnYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.prnYesButton.BackgroundColor = Color.Red;
                    this.prnYesButton.TextColor = Color.White;
                    this.prnNoButton.TextColor = Color.Green;
                    this.prnNoButton.BackgroundColor = Color.Transparent;
                    _descriptionViewModel.PrnDetailsVisibility = true;
                });
                LoggingManager.Exit("OnPrnYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on the PRN question and hides the PRN details section. No data is cleared here.
        /// </summary>
        public void OnPrnNoClicked()
        {
            try
            {
                LoggingManager.Enter("OnPrnNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.prnYesButton.BackgroundColor = Color.Transparent;
                    this.prnYesButton.TextColor = Color.Red;
                    this.prnNoButton.TextColor = Color.White;
                    this.prnNoButton.BackgroundColor = Color.Green;
                    _descriptionViewModel.PrnDetailsVisibility = false;
                });
                LoggingManager.Exit("OnPrnNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on property damage and shows the damage details section.
        /// </summary>
        public void OnPropertyDamageYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnPropertyDamageYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.propertyDamageYesButton.BackgroundColor = Color.Red;
                    this.propertyDamageYesButton.TextColor = Color.White;
                    this.propertyDamageNoButton.TextColor = Color.Green;
                    this.propertyDamageNoButton.BackgroundColor = Color.Transparent;
                    _descriptionViewModel.DamageDetailsVisibility = true;
                });
                LoggingManager.Exit("OnPropertyDamageYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on property damage and hides the damage details section.
        /// </summary>
        public void OnPropertyDamageNoClicked()
        {
            try
            {
                LoggingManager.Enter("OnPropertyDamageNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.propertyDamageYesButton.BackgroundColor = Color.Transparent;
                    this.propertyDamageNoButton.TextColor = Color.White;
                    this.propertyDamageYesButton.TextColor = Color.Red;
                    this.propertyDamageNoButton.BackgroundColor = Color.Green;
                    _descriptionViewModel.DamageDetailsVisibility = false;
                });
                LoggingManager.Exit("OnPropertyDamageNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on faulty equipment. This only reveals the follow-up "equipment taken"
        /// question; its deeper answers are left as they are.
        /// </summary>
        public void OnFaultyEquipmentYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnFaultyEquipmentYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.faultyEquipmentYesButton.BackgroundColor = Color.Red;
                    this.faultyEquipmentYesButton.TextColor = Color.White;
                    this.faultyEquipmentNoButton.TextColor = Color.Green;
                    this.faultyEquipmentNoButton.BackgroundColor = Color.Transparent;
                    _descriptionViewModel.EquipmentTakenQuestionVisibility = true;
                });
                LoggingManager.Exit("OnFaultyEquipmentYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on faulty equipment and collapses the whole chain that depends on it: the
        /// equipment-taken question, the equipment description, the bed-rails question and the
        /// bed-rail details.
        /// </summary>
        public void OnFaultyEquipmentNoClicked()
        {
            try
            {
                LoggingManager.Enter("OnFaultyEquipmentNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.faultyEquipmentYesButton.BackgroundColor = Color.Transparent;
                    this.faultyEquipmentYesButton.TextColor = Color.Red;
                    this.faultyEquipmentNoButton.TextColor = Color.White;
                    this.faultyEquipmentNoButton.BackgroundColor = Color.Green;
                    _descriptionViewModel.EquipmentTakenQuestionVisibility = false;
                    _descriptionViewModel.EquipemntDescriptionVisibility = false;
                    _descriptionViewModel.BedRailsQuestionVisibility = false;
                    _descriptionViewModel.BedRailDetailsVisibility = false;
                    // Runs inside the queued block after the flags are cleared. It resets the
                    // equipment-taken and bed-rails buttons to their unanswered colours, so a
                    // later Yes starts from a neutral state.
                    SetFaultyequipmentColors(true, false);
                });
                LoggingManager.Exit("OnFaultyEquipmentNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on equipment taken. This shows the bed-rails question and hides the equipment
        /// description, which belongs to the No branch.
        /// </summary>
        public void OnEquipmentTakenYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnEquipmentTakenYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.equipmentTakenYesButton.BackgroundColor = Color.Red;
                    this.equipmentTakenNoButton.BackgroundColor = Color.Transparent;
                    this.equipmentTakenYesButton.TextColor = Color.White;
                    this.equipmentTakenNoButton.TextColor = Color.Green;
                    _descriptionViewModel.BedRailsQuestionVisibility = true;
                    _descriptionViewModel.EquipemntDescriptionVisibility = false;
                });
                LoggingManager.Exit("OnEquipmentTakenYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on equipment taken. This hides the bed-rails question and its details and shows
        /// the equipment description.
        /// </summary>
        public void OnEquipmentTakenNoClicked()
        {
            try
            {
                LoggingManager.Enter("OnEquipmentTakenNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.equipmentTakenYesButton.BackgroundColor = Color.Transparent;
                    this.equipmentTakenNoButton.BackgroundColor = Color.Green;
                    this.equipmentTakenYesButton.TextColor = Color.Red;
                    this.equipmentTakenNoButton.TextColor = Color.White;
                    _descriptionViewModel.BedRailsQuestionVisibility = false;
                    _descriptionViewModel.BedRailDetailsVisibility = false;
                    _descriptionViewModel.EquipemntDescriptionVisibility = true;
                    // With (false, true) the helper sets equipment-taken No to green/white again
                    // and resets both bed-rails buttons to unanswered. This clears any earlier
                    // bed-rails answer visually.
                    SetFaultyequipmentColors(false, true);
                });
                LoggingManager.Exit("OnEquipmentTakenNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Runs each time the page becomes visible, for example after returning from a page that
        /// created an action. It may attach a pending action from ApplicationContext to the
        /// incident and then save the incident.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("MyTasksActionsView-OnAppearing", _currentPage);
                base.OnAppearing();
                // The save branch is taken in two cases. Online: a pending action id is stored and
                // the model has no ActionId yet. Offline: a pending action guid is stored. Once
                // ActionId has a value, the online half fails on later appearances. Offline,
                // IncidentActionGuid is not cleared here, so the condition holds on every
                // appearance while it stays set.
                if ((NetworkConnectionIdentifier.NetworkConnectionStatus() && !string.IsNullOrEmpty(ApplicationContext.ValvodexInsidentActionId) && !_descriptionViewModel.ValvodexIncidentAccidentModel.ActionId.HasValue) || (!NetworkConnectionIdentifier.NetworkConnectionStatus() && !string.IsNullOrWhiteSpace(ApplicationContext.IncidentActionGuid)))
                {
                    // The action is copied into the model only when IsRpiRequired is true. In both
                    // branches the save below runs regardless.
                    if (_descriptionViewModel.IsRpiRequired)
                    {
                        // An empty stored id becomes "0" and then 0. Example: a stored "42" gives
                        // ActionId 42, while offline with no id gives ActionId 0, which still
                        // counts as HasValue. A non-numeric value makes Convert.ToInt32 throw, and
                        // the catch below logs it without saving.
                        _descriptionViewModel.ValvodexIncidentAccidentModel.ActionId = Convert.ToInt32(string.IsNullOrEmpty(ApplicationContext.ValvodexInsidentActionId) ? "0" : ApplicationContext.ValvodexInsidentActionId);
                        _descriptionViewModel.ValvodexIncidentAccidentModel.ActionGuid = ApplicationContext.IncidentActionGuid;
                        _descriptionViewModel.ManageActionText = "Edit action";
                        // Clearing the stored id stops the online condition from matching again on
                        // the next appearance.
                        ApplicationContext.ValvodexInsidentActionId = string.Empty;
                    }
                    // Awaited inside the try, so save errors reach the catch below. The method is
                    // async void, so nothing upstream can observe them.
                    await _descriptionViewModel.SaveValvodexIncidentAccident(false);
                }
                LoggingManager.Exit("MyTasksActionsView-OnAppearing", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on bed rails and shows the bed-rail details section.
        /// </summary>
        public void OnBedRailYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnBedRailYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.bedRailsYesButton.BackgroundColor = Color.Red;
                    this.bedRailsYesButton.TextColor = Color.White;
                    this.bedRailsNoButton.TextColor = Color.Green;
                    this.bedRailsNoButton.BackgroundColor = Color.Transparent;
                    _descriptionViewModel.BedRailDetailsVisibility = true;
                });
                LoggingManager.Exit("OnBedRailYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on bed rails and hides the bed-rail details section.
        /// </summary>
        public void OnBedRailNoClicked()
        {
            try
            {
                LoggingManager.Enter("OnBedRailNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.bedRailsYesButton.BackgroundColor = Color.Transparent;
                    this.bedRailsYesButton.TextColor = Color.Red;
                    this.bedRailsNoButton.TextColor = Color.White;
                    this.bedRailsNoButton.BackgroundColor = Color.Green;
                    _descriptionViewModel.BedRailDetailsVisibility = false;
                });
                LoggingManager.Exit("OnBedRailNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on self protection and shows its details section.
        /// </summary>
        public void SelfProtectionYesClicked()
        {
            try
            {
                LoggingManager.Enter("SelfProtectionYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.selfProtectionYesButton.BackgroundColor = Color.Red;
                    this.selfProtectionYesButton.TextColor = Color.White;
                    this.selfProtectionNoButton.TextColor = Color.Green;
                    this.selfProtectionNoButton.BackgroundColor = Color.Transparent;
                    _descriptionViewModel.SelfProtestionDetailsVisibility = true;
                });
                LoggingManager.Exit("SelfProtectionYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on self protection and hides its details section.
        /// </summary>
        public void SelfProtectionNoClicked()
        {
            try
            {
                LoggingManager.Enter("SelfProtectionNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.selfProtectionYesButton.BackgroundColor = Color.Transparent;
                    this.selfProtectionYesButton.TextColor = Color.Red;
                    this.selfProtectionNoButton.TextColor = Color.White;
                    this.selfProtectionNoButton.BackgroundColor = Color.Green;
                    _descriptionViewModel.SelfProtestionDetailsVisibility = false;
                });
                LoggingManager.Exit("SelfProtectionNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Refreshes the people-involved list before opening the injured-people popup, so the popup
        /// shows the current list rather than a stale one.
        /// </summary>
        void OnSelectInjuredEmployeesTapped(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnSelectInjuredEmployeesTapped", _currentPage);
                _descriptionViewModel.LoadPeopleInvolvedList();
                _descriptionViewModel.InjuredPeoplePopUpVisibility = true;
                LoggingManager.Exit("OnSelectInjuredEmployeesTapped", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks Yes on sustained injury. It shows the injury details section, hides the
        /// select-injured-employee control, and saves the injury answer.
        /// </summary>
        public void OnSustainedInjuryYesClicked()
        {
            try
            {
                LoggingManager.Enter("OnSustainedInjuryYesClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.sustainedInjuryYesButton.BackgroundColor = Color.Red;
                    this.sustainedInjuryNoButton.TextColor = Color.Green;
                    this.sustainedInjuryYesButton.TextColor = Color.White;
                    this.sustainedInjuryNoButton.BackgroundColor = Color.Transparent;
                    _descriptionViewModel.IsInjuryDetailsVisible = true;
                    _descriptionViewModel.SelectInjuredEmployeeVisibility = false;

                });
                // Runs straight away on the calling thread, while the colour and flag changes
                // above are only queued. The save can therefore start before the UI reflects the
                // answer.
                _descriptionViewModel.SaveInjuryDetailsToserver(true);
                LoggingManager.Exit("OnSustainedInjuryYesClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Marks No on sustained injury and hides the injury, body-map and medication sections.
        /// When isFromnoClicked is true, it also clears the people recorded as injured and the
        /// body-map text. Without that flag it only changes the UI and reloads the people list.
        /// </summary>
        public async void OnSustainedInjuryNoClicked(bool isFromnoClicked = false)
        {
            try
            {
                LoggingManager.Enter("OnSustainedInjuryNoClicked", _currentPage);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.sustainedInjuryYesButton.BackgroundColor = Color.Transparent;
                    this.sustainedInjuryNoButton.BackgroundColor = Color.Green;
                    this.sustainedInjuryNoButton.TextColor = Color.White;
                    this.sustainedInjuryYesButton.TextColor = Color.Red;
                    _descriptionViewModel.IsInjuryDetailsVisible = false;
                    _descriptionViewModel.BodyMapPopUpVisibility = false;
                    _descriptionViewModel.MedicationDetailsVisibility = false;

                });
                // This clearing is kept behind a flag so the method can reset the UI without
                // deleting any saved people-involved data.
                if (isFromnoClicked)
                {
                    // A DTO with empty Ids stands for "no injured people" for this form. The form
                    // id falls back to 0 when the model has no Id yet.
                    var valvodexPeopleInvolvedInAccidentDto = new ValvodexPeopleInvolvedInAccidentDto
                    {
                        ValvodexIncidentFormId =
                            _descriptionViewModel.ValvodexIncidentAccidentModel.Id ?? 0,
                        Ids = string.Empty,
                    };
                    // The server path is used only when online and the form already has a nonzero
                    // server Id. Otherwise the local records are removed, keyed by the form's
                    // guid. The same rule decides server or local in the body-map save below.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _descriptionViewModel.ValvodexIncidentAccidentModel.Id != null &&
                        _descriptionViewModel.ValvodexIncidentAccidentModel.Id != 0)
                    {
                        await IncidentBoardService.Instance.SaveValvodexPeopleInvolvedInServer(
                            valvodexPeopleInvolvedInAccidentDto);

                    }
                    else
                    {
                        await IncidentManagementLocalService.Instance
                            .DeleteAllPeopleInvolvedInAccidentFormInLocal(
                                _descriptionViewModel.ValvodexIncidentAccidentModel
                                    .ValvodexIncidentAccidentGuid);
                    }
                    // After the stored data is cleared, the in-memory selections are reset too:
                    // the body-map text, the popup, the injury answer (saved as false), the
                    // selected list and the selected employee. This keeps the UI from showing
                    // people who no longer exist in storage.
                    _descriptionViewModel.BodyMapDetailsDescription = string.Empty;
                    _descriptionViewModel.BodyMapPopUpVisibility = false;
                    // Not awaited here, unlike the two storage calls above.
                    _descriptionViewModel.SaveInjuryDetailsToserver(false);
                    _descriptionViewModel.SelectedInjuredEmployeesList = new List<PeopleInvolvedInModel>();
                    _descriptionViewModel.SelectedEmployee = new PeopleInvolvedInModel();
                }
                // Runs on both paths, so the people list reflects any deletion made above.
                _descriptionViewModel.LoadPeopleInvolvedList();
                LoggingManager.Exit("OnSustainedInjuryNoClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Opens the medication popup with the level reset to "Select" and a freshly loaded list.
        /// BusyCounter is raised for the duration of the load.
        /// </summary>
        void OnMedicationDetailsClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnMedicationDetailsClicked", _currentPage);
                // Set to 1 while loading and back to 0 afterwards. The catch also sets it to 0, so
                // an error does not leave the busy state stuck on.
                _descriptionViewModel.BusyCounter = 1;
                _descriptionViewModel.SelectedMedicationLevelString = "Select";
                _descriptionViewModel.LoadMedicationList();
                _descriptionViewModel.MedicationVisibility = true;
                _descriptionViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnMedicationDetailsClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                _descriptionViewModel.BusyCounter = 0;
            }
        }
        /// <summary>
        /// Puts every Yes/No pair in its unanswered look: Yes text red, No text green, white
        /// backgrounds. The constructor calls it after InitializeComponent, when the buttons exist.
        /// Answer handlers later use Transparent rather than White for the unselected button.
        /// </summary>
        public void DefaultTextColors()
        {
            LoggingManager.Enter("DefaultTextColors", _currentPage);
            this.rpiYesButton.TextColor = Color.Red;
            this.rpiNoButton.TextColor = Color.Green;
            this.rpiNoButton.BackgroundColor = Color.White;
            this.rpiYesButton.BackgroundColor = Color.White;
            this.prnYesButton.TextColor = Color.Red;
            this.prnNoButton.TextColor = Color.Green;
            this.prnYesButton.BackgroundColor = Color.White;
            this.rpiNoButton.BackgroundColor = Color.White;
            this.sustainedInjuryYesButton.TextColor = Color.Red;
            this.sustainedInjuryNoButton.TextColor = Color.Green;
            this.sustainedInjuryYesButton.BackgroundColor = Color.White;
            this.sustainedInjuryNoButton.BackgroundColor = Color.White;
            this.propertyDamageYesButton.TextColor = Color.Red;
            this.propertyDamageNoButton.TextColor = Color.Green;
            this.propertyDamageYesButton.BackgroundColor = Color.White;
            this.propertyDamageNoButton.BackgroundColor = Color.White;
            this.equipmentTakenYesButton.TextColor = Color.Red;
            this.equipmentTakenNoButton.TextColor = Color.Green;
            this.equipmentTakenYesButton.BackgroundColor = Color.White;
            this.equipmentTakenNoButton.BackgroundColor = Color.White;
            this.bedRailsNoButton.TextColor = Color.Green;
            this.bedRailsYesButton.TextColor = Color.Red;
            this.bedRailsNoButton.BackgroundColor = Color.White;
            this.bedRailsYesButton.BackgroundColor = Color.White;
            this.selfProtectionYesButton.TextColor = Color.Red;
            this.selfProtectionNoButton.TextColor = Color.Green;
            this.selfProtectionYesButton.BackgroundColor = Color.White;
            this.selfProtectionNoButton.BackgroundColor = Color.White;
            this.faultyEquipmentNoButton.TextColor = Color.Green;
            this.faultyEquipmentYesButton.TextColor = Color.Red;
            this.faultyEquipmentNoButton.BackgroundColor = Color.White;
            this.faultyEquipmentYesButton.BackgroundColor = Color.White;
            LoggingManager.Exit("DefaultTextColors", _currentPage);
        }
        /// <summary>
        /// Loads body-map and medication data for the person chosen in InjuryPicker and opens the
        /// body-map popup. The picker, which holds a reference to this page, can call it.
        /// </summary>
        public async void SelectPeopleForBodyMap()
        {
            try
            {
                LoggingManager.Enter("Selectedpeople_Unfocused", _currentPage);
                // Nothing is loaded unless the picker has a real selection. An index of -1 or a
                // null item skips straight to clearing BusyCounter.
                if (InjuryPicker.SelectedIndex >= 0 && InjuryPicker.SelectedItem != null)
                {
                    // If the selected item is not a PeopleInvolvedInModel, the cast yields null.
                    // BusyCounter is then raised and cleared again with nothing loaded.
                    var employee = InjuryPicker.SelectedItem as PeopleInvolvedInModel;
                    _descriptionViewModel.BusyCounter = 1;
                    if (employee != null)
                    {
                        // Only the first name is stored as the selected body-map employee.
                        _descriptionViewModel.SelectedBodyMapEmployee = employee.FirstName;
                        _descriptionViewModel.BodyMapPopUpVisibility = true;
                        _descriptionViewModel.MedicationDetailsVisibility = true;
                        _descriptionViewModel.LoadMedicationList();
                        // Awaited so that BusyCounter stays at 1 until the body-map details have
                        // loaded.
                        await _descriptionViewModel.LoadBodyMapDetails();
                    }
                }
                _descriptionViewModel.BusyCounter = 0;
                LoggingManager.Exit("Selectedpeople_Unfocused", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Unfocus handler for the injured-person picker. It repeats the SelectPeopleForBodyMap
        /// steps on iOS only; on other platforms it only logs.
        /// </summary>
        public async void Selectedpeople_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("Selectedpeople_Unfocused", _currentPage);
                // Compared against the platform name string that Xamarin.Forms reports for iOS.
                if (Device.RuntimePlatform == "iOS")
                {
                    if (InjuryPicker.SelectedIndex >= 0 && InjuryPicker.SelectedItem != null)
                    {
                        var employee = InjuryPicker.SelectedItem as PeopleInvolvedInModel;
                        _descriptionViewModel.BusyCounter = 1;
                        if (employee != null)
                        {
                            _descriptionViewModel.SelectedBodyMapEmployee = employee.FirstName;
                            _descriptionViewModel.BodyMapPopUpVisibility = true;
                            _descriptionViewModel.MedicationDetailsVisibility = true;
                            _descriptionViewModel.LoadMedicationList();
                            await _descriptionViewModel.LoadBodyMapDetails();
                        }
                    }
                    _descriptionViewModel.BusyCounter = 0;

                }
                LoggingManager.Exit("Selectedpeople_Unfocused", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// When the body-map description field loses focus, saves its text for the currently
        /// selected employee. Blank or whitespace-only text is not saved.
        /// </summary>
        async void OnBodyMapDescriptionUnfocussedClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnBodyMapDescriptionUnfocussedClicked", _currentPage);
                if (!string.IsNullOrWhiteSpace(_descriptionViewModel.BodyMapDetailsDescription))
                {
                    // The DTO is filled from SelectedEmployee, so the save applies to whoever is
                    // selected at the moment focus is lost. The form id falls back to 0 when the
                    // model has no Id.
                    var valvodexPeopleInvolvedInAccidentDto = new ValvodexPeopleInvolvedInAccidentDto
                    {
                        BodyMapDescription = _descriptionViewModel.BodyMapDetailsDescription,
                        ValvodexIncidentFormId =
                            _descriptionViewModel.ValvodexIncidentAccidentModel.Id ?? 0,
                        Id = _descriptionViewModel.SelectedEmployee.Id,
                        TypeOfPeople = _descriptionViewModel.SelectedEmployee.TypeOfPeople,
                        PeopleInvolvedType = _descriptionViewModel.SelectedEmployee.PeopleInvolvedType
                    };
                    // Save errors are logged here, so a failed server or local write does not stop
                    // the Exit log from being written.
                    try
                    {
                        // Online with a nonzero form Id, the description goes to the server.
                        // Otherwise it is stored locally against the form's guid, for example
                        // while offline or before the form has a server Id.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _descriptionViewModel.ValvodexIncidentAccidentModel.Id != null &&
                            _descriptionViewModel.ValvodexIncidentAccidentModel.Id != 0)
                            await IncidentBoardService.Instance.SaveBodyMapDescriptionToServer(valvodexPeopleInvolvedInAccidentDto);
                        else
                            await IncidentManagementLocalService.Instance.SaveBodyMapDescriptionDetailsToLocal(valvodexPeopleInvolvedInAccidentDto,
                                _descriptionViewModel.ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid);

                    }
                    catch (Exception exception)
                    {
                        LoggingManager.Error(exception);
                    }
                }

                LoggingManager.Exit("OnBodyMapDescriptionUnfocussedClicked", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Resets the buttons that depend on the equipment questions. isFromFaulyEquipment resets
        /// both the equipment-taken and bed-rails pairs to unanswered. isFromEquipment marks
        /// equipment-taken No as chosen and resets the bed-rails pair. With both false, only
        /// logging happens.
        /// </summary>
        void SetFaultyequipmentColors(bool isFromFaulyEquipment = false, bool isFromEquipment = false)
        {
            try
            {
                LoggingManager.Enter("SetFaultyequipmentColors", _currentPage);
                // Used after faulty equipment is set to No, when every dependent answer is hidden
                // and must look unanswered.
                if (isFromFaulyEquipment)
                {
                    this.equipmentTakenNoButton.BackgroundColor = Color.Transparent;
                    this.equipmentTakenYesButton.BackgroundColor = Color.Transparent;
                    this.bedRailsYesButton.BackgroundColor = Color.Transparent;
                    this.bedRailsNoButton.BackgroundColor = Color.Transparent;
                    this.equipmentTakenYesButton.TextColor = Color.Red;
                    this.equipmentTakenNoButton.TextColor = Color.Green;
                    this.bedRailsNoButton.TextColor = Color.Green;
                    this.bedRailsYesButton.TextColor = Color.Red;
                }
                // Used after equipment taken is set to No. The No button is recoloured here as
                // well, and the bed-rails answer is cleared because that question is now hidden.
                if (isFromEquipment)
                {
                    this.equipmentTakenNoButton.BackgroundColor = Color.Green;
                    this.equipmentTakenNoButton.TextColor = Color.White;
                    this.bedRailsYesButton.BackgroundColor = Color.Transparent;
                    this.bedRailsNoButton.BackgroundColor = Color.Transparent;
                    this.bedRailsYesButton.TextColor = Color.Red;
                    this.bedRailsNoButton.TextColor = Color.Green;

                }
                LoggingManager.Exit("SetFaultyequipmentColors", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Shows AlertLabel when the chosen restraint type has Id 6 and hides it for any other
        /// type.
        /// </summary>
        void Restraints_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                RestraintTypeDto getRestraintType = RestraintsPicker.SelectedItem as RestraintTypeDto;
                // With no selection, or an item that is not a RestraintTypeDto, the label keeps
                // whatever visibility it had.
                if (getRestraintType != null)
                {
                    if (getRestraintType.Id == 6)
                    {
                        this.AlertLabel.IsVisible = true;
                    }
                    else
                    {
                        this.AlertLabel.IsVisible = false;
                    }
                }

            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
