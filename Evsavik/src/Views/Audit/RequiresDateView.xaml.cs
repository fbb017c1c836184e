/*
 * Lets the user fix the period an audit covers, either by picking an entry from a list or by
 * choosing start and end dates, then moves to the next audit step and removes itself from the
 * navigation stack. The constructor builds a QuestionDetailWithSectionsViewModel, bounds both date
 * pickers by the audit's frequency dates and binds to the view model. Both selection handlers
 * write into that view model, await SelectDateCommandHandler and then navigate. BusyCounter is set
 * to 1 around that async work and put back to 0 after it and in the catch blocks.
 */
using Evsavik.Controls.DatePickers;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services.GenericAudit;
using Evsavik.ViewModel.Audit;
using Evsavik.Views.GenericAudits;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiresDateView : ContentPage
    {
        QuestionDetailWithSectionsViewModel _questionDetailWithSectionsViewModel;
        string _auditName;
        AuditInstanceModel _auditInstanceModel;
        GenericAuditsModel _genericAuditsModel;
        int _homeId;
        public RequiresDateView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility = false)
        {
            try
            {
                LoggingManager.Enter("RequiresDateView-Constructor");

                InitializeComponent();

                NavigationPage.SetBackButtonTitle(this, "Back");
                _auditName = title;
                _auditInstanceModel = auditInstance;
                _genericAuditsModel = genericAuditsModel;
                // The homeId argument is overwritten by ApplicationContext.CurrentHomeId, so both
                // _homeId and the view model get the current home rather than the caller's value.
                homeId = ApplicationContext.CurrentHomeId;
                _homeId = homeId;
                _questionDetailWithSectionsViewModel = new QuestionDetailWithSectionsViewModel(auditInstance, genericAuditsModel, homeId, residentButtonVisibility, Navigation);
                // Month names held on the view model; OnDateSelected stores the text of the chosen
                // list entry in SelectedMonth.
                _questionDetailWithSectionsViewModel.MonthsList = new List<string>() { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
                // Both period fields start at the frequency's dates, or null when the model or its
                // frequency is missing; OnSelectPeriodClicked treats null as not yet chosen.
                _questionDetailWithSectionsViewModel.StartPeriod = _genericAuditsModel?.AuditHomeFrequency?.StartDate;
                _questionDetailWithSectionsViewModel.EndPeriod = _genericAuditsModel?.AuditHomeFrequency?.DueDate;
                // && binds tighter than ||, so the pickers are disabled when there is no model or
                // when both frequency dates are null; with only one date set they stay enabled.
                if (_genericAuditsModel == null || _genericAuditsModel?.AuditHomeFrequency?.StartDate == null && _genericAuditsModel?.AuditHomeFrequency?.DueDate == null)
                {
                    startPeriodDatePicker.IsEnabled = false;
                    endPeriodDatePicker.IsEnabled = false;
                }
                else
                {
                    // A missing start date becomes DateTime.MinValue and a missing due date
                    // DateTime.MaxValue, so when only one of the two dates is set the other bound
                    // becomes unrestricted.
                    startPeriodDatePicker.MinimumDate = Convert.ToDateTime(_genericAuditsModel?.AuditHomeFrequency?.StartDate);
                    startPeriodDatePicker.MaximumDate = _genericAuditsModel?.AuditHomeFrequency?.DueDate == null ? DateTime.MaxValue : Convert.ToDateTime(_genericAuditsModel?.AuditHomeFrequency?.DueDate);
                    // The end picker gets the same bounds as the start picker, so an end before
                    // the chosen start can be picked; OnSelectPeriodClicked does not proceed in
                    // that case.
                    endPeriodDatePicker.MinimumDate = Convert.ToDateTime(_genericAuditsModel?.AuditHomeFrequency?.StartDate);
                    endPeriodDatePicker.MaximumDate = _genericAuditsModel?.AuditHomeFrequency?.DueDate == null ? DateTime.MaxValue : Convert.ToDateTime(_genericAuditsModel?.AuditHomeFrequency?.DueDate);
                }
                BindingContext = _questionDetailWithSectionsViewModel;

                LoggingManager.Exit("RequiresDateView-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // On a constructor failure the page falls back to the tabbed audit page on the
                // main thread and removes itself, rather than staying on screen half built.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Helper.NavigateToAsync(new CustomTabbedPageView(_genericAuditsModel.AuditName, _auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId, false), Navigation);
                    Navigation.RemovePage(this);
                }); ;

                _questionDetailWithSectionsViewModel.BusyCounter = 0;
            }
        }

        private async void OnDateSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateSelected");
                // Setting SelectedItem to null at the end raises this handler again with no item,
                // and the whitespace check below makes that pass do nothing.
                var selectedItem = ((ListView)sender).SelectedItem?.ToString();
                if (!String.IsNullOrWhiteSpace(selectedItem))
                {
                    _questionDetailWithSectionsViewModel.SelectedMonth = selectedItem;
                    // SelectedMonth is set before SelectDateCommandHandler is awaited, so the
                    // handler runs with the new month already on the view model.
                    _questionDetailWithSectionsViewModel.BusyCounter = 1;
                    await _questionDetailWithSectionsViewModel.SelectDateCommandHandler();
                    await Helper.NavigateToAsync(new CustomTabbedPageView(_auditName, _auditInstanceModel, _genericAuditsModel, _homeId, false), Navigation);
                    // Removing this page after pushing the tabbed page means Back from the tabbed
                    // page skips the date step.
                    Navigation.RemovePage(this);
                    _questionDetailWithSectionsViewModel.BusyCounter = 0;
                }
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("OnDateSelected");
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
        {
            LoggingManager.Enter("MyTasksQuestionsView-OnAppearing");
            base.OnAppearing();
        }

        private async void OnSelectPeriodClicked(object sender, EventArgs e)
        {
            try
            {
                // The null checks come first so the user is told which bound is missing; nothing
                // else runs until both are set.
                if (_questionDetailWithSectionsViewModel.StartPeriod == null)
                {
                    await Helper.InformUser("Please select start period"); 
                    return;
                }
                if (_questionDetailWithSectionsViewModel.EndPeriod == null)
                {
                    await Helper.InformUser("Please select end period"); 
                    return;
                }
                // Only a strictly later end date proceeds: with start and end both on 1 March the
                // handler returns silently, with no message and no navigation.
                if (_questionDetailWithSectionsViewModel.EndPeriod > _questionDetailWithSectionsViewModel.StartPeriod)
                {
                    _questionDetailWithSectionsViewModel.BusyCounter = 1;
                    await _questionDetailWithSectionsViewModel.SelectDateCommandHandler();
                    AuditInstanceDetailsDto auditInstanceDetailsDto = null;
                    // A null or whitespace AuditInstanceGuid cannot be parsed by new Guid, so
                    // Guid.Empty is passed alongside AuditInstanceId instead.
                    if (String.IsNullOrWhiteSpace(_auditInstanceModel.AuditInstanceGuid))
                    {
                        auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceModel.AuditInstanceId, Guid.Empty);
                    }
                    else
                    {
                        // A malformed GUID string throws FormatException here; the catch below
                        // resets BusyCounter and the page stays in place.
                        var guid = new Guid(_auditInstanceModel.AuditInstanceGuid);
                        auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceModel.AuditInstanceId, guid);
                    }
                    // The next step is chosen in order: missing resident, then missing room, then
                    // missing from-date, otherwise the tabbed question page; a null details DTO
                    // falls through to the tabbed page.
                    if (auditInstanceDetailsDto != null && auditInstanceDetailsDto.RequiresResident && (auditInstanceDetailsDto.ServiceUserId == null) && (auditInstanceDetailsDto.ResidentId == null))
                    {
                        await Helper.NavigateToAsync(new AuditResidentsView(_auditInstanceModel, _genericAuditsModel), Navigation);
                    }
                    else if (auditInstanceDetailsDto != null && auditInstanceDetailsDto.RequiresRoom && auditInstanceDetailsDto.RoomId == null)
                    {
                        // NavigateTo is called without await, unlike the other branches, so
                        // RemovePage below runs as soon as the call returns.
                        Helper.NavigateTo(new MattressAuditView(_genericAuditsModel), Navigation);
                    }
                    else if (auditInstanceDetailsDto != null && auditInstanceDetailsDto.RequiresDate && auditInstanceDetailsDto.AuditFromDate == null)
                    {
                        // A fresh RequiresDateView is pushed when the stored details still lack
                        // AuditFromDate, and this instance is then removed.
                        await Helper.NavigateToAsync(new RequiresDateView(_auditInstanceModel.AuditName, _auditInstanceModel, _genericAuditsModel, _auditInstanceModel.HomeId, false), Navigation);
                    }
                    else
                    {
                        await Helper.NavigateToAsync(new CustomTabbedPageView(_genericAuditsModel.AuditName, _auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId, false), Navigation);
                    }
                    // Runs after whichever branch navigated, so this page is replaced by the next
                    // step rather than left beneath it.
                    Navigation.RemovePage(this);
                    _questionDetailWithSectionsViewModel.BusyCounter = 0;
                }
            }
            catch (Exception ex)
            {
                _questionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
    }
}
