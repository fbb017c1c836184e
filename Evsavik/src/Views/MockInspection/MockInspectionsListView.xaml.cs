/*
 * Shows the mock inspections of one home and lets the user open, sort or create them. The
 * constructor builds a view model for the home id and makes it the binding context, and each
 * appearance reloads it. Opening a row passes permission, scoring type, status and
 * offline-availability checks before the KLOE wizard page is pushed. Creating one needs permission
 * and a connection, offers two types and only builds the first, then reloads the list to find the
 * new item. The open and create handlers set the view model's BusyCounter to 1 and back to 0 in
 * finally, and every handler logs and swallows exceptions.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Services;
using Evsavik.Services.Local.KloeWizard;
using Evsavik.ViewModel.MockInspection;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MockInspectionsListView : ContentPage
    {
        /// <summary>
        /// Stays null if the constructor throws before the view model is assigned; OnAppearing
        /// checks for that case.
        /// </summary>
        MockInspectionsListViewModel _mockInspectionsListViewModel;
        /// <summary>
        /// Kept so that creating a new mock inspection, on the server or locally, is tied to the
        /// same home as the listed ones.
        /// </summary>
        private readonly int _homeId;
        public MockInspectionsListView(int homeId)
        {
            // Any failure during setup is only logged, so the page is still constructed, possibly
            // without a binding context.
            try
            {
                _homeId = homeId;
                InitializeComponent();
                // Sets the back-button text shown on pages pushed from this one, such as the KLOE
                // wizard.
                NavigationPage.SetBackButtonTitle(this, "Back");
                _mockInspectionsListViewModel = new MockInspectionsListViewModel(homeId);
                BindingContext = _mockInspectionsListViewModel;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Runs on every appearance, including the return from the wizard, so the list reflects
        /// edits made there.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_mockInspectionsListViewModel != null)
            {
                // Not awaited, so OnAppearing returns before the load finishes.
                _mockInspectionsListViewModel.InitializeData();
            }
        }

        /// <summary>
        /// Every exit clears the ListView selection so the same row can be tapped again. Clearing
        /// it raises this event again with a null item, which fails the type test, so that second
        /// pass only clears and resets the busy counter.
        /// </summary>
        private async void MockInspection_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Set before any awaited call; the finally block resets it, so early returns also
                // end the busy state.
                _mockInspectionsListViewModel.BusyCounter = 1;
                if (((ListView)sender).SelectedItem is AuditV2 selectedMockInspection)
                {
                    // The same feature key gates creation in CreateNewMockInspection, so opening
                    // and creating share one permission.
                    if (await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductorEditMockInspection"))
                    {
                        // Only scoring type 1 can be opened here; any other value is refused
                        // because the wizard cannot update it.
                        if (selectedMockInspection.AuditScoringType != 1)
                        {
                            await Helper.InformUser("You cannot open the mock inspection of advanced type because it will not have KLOE wizard to update");
                            ((ListView)sender).SelectedItem = null;
                            return;
                        }
                        else if (selectedMockInspection.IsActive == false)
                        {
                            await Helper.InformUser("You cannot open the mock inspection in closed status");
                            ((ListView)sender).SelectedItem = null;
                            return;
                        }
                        else if (NetworkConnectionIdentifier.NetworkConnectionStatus() == false || selectedMockInspection.Id == 0)
                        {
                            // Tags are matched by the inspection's local identifier rather than
                            // its server Id, which lets items with Id 0 be found.
                            List<MockInspectionAuditTagsEntity> auditTags = await LocalDatabaseService.Instance.MockInspectionAuditTagsTable.Where(x => x.AuditGuild == selectedMockInspection.MockInnpectionLocalId).ToListAsync();
                            if (auditTags == null || auditTags.Count == 0)
                            {
                                await Helper.InformUser("The selected mock inspection is not available in your mobile. You need to open this mock inspection atleast once in online to continue using this mock inspection in offline ");
                                ((ListView)sender).SelectedItem = null;
                                return;
                            }
                        }
                        // Reached online with a nonzero Id, or when local tags exist for the item.
                        await Helper.NavigateToAsync(new KLOEWizardView(selectedMockInspection), Navigation);
                    }
                    else
                    {
                        // Falls through to the selection reset below, unlike the early returns
                        // above.
                        await Helper.InformUser("You don't have permissions to edit the mock inspection");
                    }
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                _mockInspectionsListViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Offers five keys through an action sheet. Cancel or dismissing the sheet returns a value
        /// matching none of them, leaving the list untouched.
        /// </summary>
        private async void SortTheInpections_Clicked(object sender, EventArgs e)
        {
            try
            {
                var sortBy = await DisplayActionSheet("Sort By", "Cancel", null, new string[] { "Home Name", "Publication Date", "Overall Rating", "Status", "Date Created" });
                if (sortBy == "Home Name")
                {
                    // Each sort option toggles direction. If the list is already in ascending
                    // order by this key, it becomes descending; otherwise it becomes ascending.
                    // For example, A,B,C becomes C,B,A, and tapping again gives A,B,C. Text keys
                    // are ordered character by character; the two dates by their date values.
                    var sortInAscendingOrDescending = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.HomeName).ToList();
                    // Items are the same objects in both lists, so this compares their order.
                    // OrderBy is stable: if every key is equal, the list already counts as
                    // ascending and the descending sort keeps the same order, so tapping changes
                    // nothing.
                    if (_mockInspectionsListViewModel.MockInspectionsList.SequenceEqual(sortInAscendingOrDescending))
                    {
                        // The sorted result is assigned as a new list to the view model property
                        // rather than reordering the existing one.
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderByDescending(x => x.HomeName).ToList();
                    }
                    else
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.HomeName).ToList();
                    }
                }
                else if (sortBy == "Publication Date")
                {
                    var sortInAscendingOrDescending = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.PublicationDate).ToList();
                    if (_mockInspectionsListViewModel.MockInspectionsList.SequenceEqual(sortInAscendingOrDescending))
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderByDescending(x => x.PublicationDate).ToList();
                    }
                    else
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.PublicationDate).ToList();
                    }
                }
                else if (sortBy == "Overall Rating")
                {
                    // Ordered by the rating's string form, so ordering follows the text, not any
                    // numeric value behind it.
                    var sortInAscendingOrDescending = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.OverallRatingString).ToList();
                    if (_mockInspectionsListViewModel.MockInspectionsList.SequenceEqual(sortInAscendingOrDescending))
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderByDescending(x => x.OverallRatingString).ToList();
                    }
                    else
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.OverallRatingString).ToList();
                    }
                }
                else if (sortBy == "Status")
                {
                    // Status is likewise ordered by its display text.
                    var sortInAscendingOrDescending = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.StatusString).ToList();
                    if (_mockInspectionsListViewModel.MockInspectionsList.SequenceEqual(sortInAscendingOrDescending))
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderByDescending(x => x.StatusString).ToList();
                    }
                    else
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.StatusString).ToList();
                    }
                }
                else if (sortBy == "Date Created")
                {
                    var sortInAscendingOrDescending = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.CreatedDateTime).ToList();
                    if (_mockInspectionsListViewModel.MockInspectionsList.SequenceEqual(sortInAscendingOrDescending))
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderByDescending(x => x.CreatedDateTime).ToList();
                    }
                    else
                    {
                        _mockInspectionsListViewModel.MockInspectionsList = _mockInspectionsListViewModel.MockInspectionsList.OrderBy(x => x.CreatedDateTime).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Only the first audit type can be created from the mobile app; the second is refused with
        /// a message.
        /// </summary>
        private async void CreateNewMockInspection(object sender, EventArgs e)
        {
            try
            {
                _mockInspectionsListViewModel.BusyCounter = 1;
                if (await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductorEditMockInspection"))
                {
                    // Checked once before the type prompt, so an offline user is stopped without
                    // seeing it.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() == false)
                    {
                        await Helper.InformUser("Mock Inspections can't be created in Offline mode. Please switch to Online mode or use the web application to create a new Mock Inspection.");
                        return;
                    }
                    _mockInspectionsListViewModel.BusyCounter = 1;
                    // Choosing cancel or dismissing returns a value equal to neither type name, so
                    // nothing further happens.
                    string mockInspectionType = await Application.Current.MainPage.DisplayActionSheet("Select mock inspection type", "cancel", null, AppConstants.MockInspectionAuditTypes[0].AuditTypeName, AppConstants.MockInspectionAuditTypes[1].AuditTypeName);
                    // Checked again because the connection can drop while the action sheet is
                    // open.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() == false)
                    {
                        await Helper.InformUser("Mock Inspections can't be created in Offline mode. Please switch to Online mode or use the web application to create a new Mock Inspection.");
                        return;
                    }
                    if (mockInspectionType == AppConstants.MockInspectionAuditTypes[0].AuditTypeName)
                    {
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            // Created with scoring type 1, matching the only type the selection
                            // handler opens. The result is the new item's Id, with -1 signalling
                            // failure.
                            int createdMockInspection = await GenericAuditService.Instance.CreateNewMockInspectionInServer(1, AppConstants.MockInspectionAuditTypes[0].Id, _homeId);
                            if (createdMockInspection != -1)
                            {
                                // Awaited, unlike in OnAppearing, because the new item must be in
                                // the reloaded list before it can be looked up by Id.
                                await _mockInspectionsListViewModel.InitializeData();
                                await Helper.NavigateToAsync(new KLOEWizardView(_mockInspectionsListViewModel.MockInspectionsList.FirstOrDefault(x => x.Id == createdMockInspection)), Navigation);
                            }
                            else
                            {
                                await Helper.InformUser("Oops! Something went wrong. Please try again later");
                            }
                        }
                        else
                        {
                            // Local creation path; a null result leads to the message that an
                            // online mock inspection is needed first.
                            AuditV2 auditFound = await KloeWizardLocalService.Instance.CreateNewMockInspectionInLocalAndGetAuditTags(_homeId);
                            if (auditFound != null)
                            {
                                await Helper.NavigateToAsync(new KLOEWizardView(auditFound), Navigation);
                            }
                            else
                            {
                                await Helper.InformUser("You need to conduct at least one mock inspection in online to create a new mock inspection without internet");
                            }
                        }
                    }
                    else if (mockInspectionType == AppConstants.MockInspectionAuditTypes[1].AuditTypeName)
                    {
                        await Helper.InformUser("Mobile app does not support to create advanced mock inspection");
                    }
                }
                else
                {
                    await Helper.InformUser("You don't have permission to create a new mock inspection");
                }

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                // Also runs after the early offline returns above, so the busy state never stays
                // on.
                _mockInspectionsListViewModel.BusyCounter = 0;
            }
        }
    }
}
