/*
 * Loads one audit instance and fills this view model's header, resident or employee, and question
 * properties from it. The instance comes from the server when it has a nonzero server id and a
 * network connection is available; otherwise it is read from local storage by Guid.
 * GetInstanceAuditRelatedQuestions is the entry point and chooses one of three layouts: section
 * folders, plain sections, or a flat question list. Sections are built by LoadAllSections or
 * LoadAllAuditSectionsBasedOnFolderId, and each section's completed flag comes from
 * CheckForSectionCompletion reading the local copy. CheckSectionCompletion recomputes one
 * section's flag later. Every method logs and swallows its own exceptions, so callers never see
 * them.
 */
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using SegmentedControl.FormsPlugin.Abstractions;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {

        #region  Methods

        /// <summary>
        /// Method to get instance Question list
        /// </summary>
        public async Task GetInstanceAuditRelatedQuestions()
        {
            try
            {
                LoggingManager.Enter("GetInstanceAuditRelatedQuestions", _currentPage);
                // The action, summary and report panels are hidden before loading and cleared
                // again after the load succeeds.
                ManageActionsVisibility = false;
                AuditSummaryVisibility = false;
                AuditReportVisibility = false;
                IsDiscardEnabled = true;
                
                // If _auditInstance is null, the block below still reads this empty, non-null DTO.
                AuditInstanceDetailsDto instanceDetails = new AuditInstanceDetailsDto();
                
                if (_auditInstance != null)
                {
                    // A new instance whose server id is 0 always takes the local branch by Guid,
                    // even when a network connection is available.
                    if (_auditInstance.AuditInstanceId != 0 && NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        instanceDetails = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, false);
                        if (instanceDetails.SectionFolders != null && instanceDetails.SectionFolders.ToList().Count > 0)
                        {
                            // Copies the section folders returned by the server into local
                            // storage, together with the audit type id.
                            await GenericAuditLocalServices.Instance.LoadAuditSectionFoldersToLocal(instanceDetails.SectionFolders.ToList(), instanceDetails.GenericAuditTypeId);
                        }
                    }
                    else
                    {
                        // If the local store returns null here, the block below is skipped and
                        // only the closing flag resets run.
                        instanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);
                    }
                }
                if (instanceDetails != null)
                {
                    // HideCQCRating is numeric: 0 or 2 shows the rating, and any other value hides
                    // it.
                    AuditRatingVisibility = instanceDetails.HideCQCRating == 0 || instanceDetails.HideCQCRating == 2 ? true : false;
                    RiskRequiredVisibility = instanceDetails.HideRisksOrHazards ? false : true;
                    // Both the raw DTO and the converted model are kept. The folder and completion
                    // methods below read _auditInstanceDetails, not _instanceDetails.
                    _auditInstanceDetails = instanceDetails;
                    _instanceDetails = ConvertAuditInstanceDtoToModel(instanceDetails);
                    HomeName = _instanceDetails.HomeName;
                    CreatorName = _instanceDetails.CreatedBy;
                    CreatedDate = _instanceDetails.CreatedDate.ToString("dd-MM-yyyy");
                    // The submit and finalized stacks are opposites, so exactly one of them is
                    // visible, depending on IsEditable.
                    IsSubmitStackVisble = !_instanceDetails.IsEditable;
                    IsFinalizedStackVisble = _instanceDetails.IsEditable;
                    _auditInstanceId = instanceDetails.Id;
                    IsPickerEnable = _instanceDetails.IsEditable;
                    if (instanceDetails.SubmittedDate.HasValue)
                    {
                        // The submitted date uses slashes, while the created date above uses
                        // dashes.
                        string parsedSubmittedDate = instanceDetails.SubmittedDate.Value.ToString("dd/MM/yyyy");
                        SubmittedDate = "Submitted: " + parsedSubmittedDate;
                    }
                    if (_instanceDetails.AuditedByEmployeeId != null)
                    {
                        // If _employeeList is null or has no match, Auditor keeps whatever value
                        // it had before.
                        var employee = _employeeList?.Where(x => x.Id == _instanceDetails.AuditedByEmployeeId).FirstOrDefault();
                        if (employee != null)
                        {
                            Auditor = employee.FullName;
                        }
                    }
                    if (_instanceDetails.AuditOutcomeStatusId != null)
                    {
                        // The outcome is matched by comparing the option's Description with the
                        // instance's status name, not by id. On a match, the option's Name is
                        // displayed.
                        var outcome = _outcomeListCopy?.FirstOrDefault(x => x.Description == _instanceDetails.AuditOutcomeStatusName);
                        if (outcome != null)
                        {
                            OutcomeSelected = outcome.Name;
                        }
                    }
                    IsEditEnable = _instanceDetails.IsEditable;
                    CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    // The resident and employee blocks run one after the other. If both are
                    // required and both ids are set, the employee block runs last, leaving
                    // employee details shown and resident details hidden.
                    if (_instanceDetails.RequiresResident)
                    {
                        if (_instanceDetails.ResidentId != null)
                        {
                            var r = _residentsListCopy?.FirstOrDefault(x => x.Id == _instanceDetails.ResidentId);
                            if (r != null)
                            {
                                ResidentNameText = r.Name;
                                ResidentTypeText = r.ResidentTypeName;
                                // A missing date of birth gives null text rather than a formatted
                                // date.
                                DateOfBirthText = r.DateOfBirth != null ? r.DateOfBirth.Value.ToString("dd-MM-yyyy") : null;
                            }
                            // The details panel is shown even if the resident was not found in
                            // _residentsListCopy, so the name and type texts may keep earlier
                            // values.
                            IsResidentDetailsVisibility = true;
                            ResidentSelectionVisibility = false;
                            IsEmployeeDetailsVisibility = false;
                            EmployeeSelectionVisibility = false;
                        }
                        else
                        {
                            // ResidentSelectionVisibility is not touched in this case, so it keeps
                            // its previous state.
                            IsResidentDetailsVisibility = false;
                            IsEmployeeDetailsVisibility = false;
                            EmployeeSelectionVisibility = false;
                        }
                    }
                    if (_instanceDetails.RequiresEmployee)
                    {
                        if (_instanceDetails.EmployeeId != null)
                        {
                            var r = _employeeList?.Where(x => x.Id == _instanceDetails.EmployeeId).FirstOrDefault();
                            if (r != null)
                            {
                                EmployeeNameText = r.FullName;
                            }
                            IsEmployeeDetailsVisibility = true;
                            EmployeeSelectionVisibility = false;
                            IsResidentDetailsVisibility = false;
                            ResidentSelectionVisibility = false;
                        }
                        else
                        {
                            // EmployeeSelectionVisibility is not touched in this case, so it keeps
                            // its previous state.
                            IsEmployeeDetailsVisibility = false;
                            IsResidentDetailsVisibility = false;
                            ResidentSelectionVisibility = false;
                        }
                    }
                    // Both collections are reset before the new questions are built, so a reload
                    // does not append to old data.
                    CarePlanAuditQuestions = new List<QuestionModel>();
                    Questions = new System.Collections.ObjectModel.ObservableCollection<QuestionModel>();
                    LoggingManager.Debug("Getting CarePlanAuditQuestions list.");
                    if (instanceDetails.Questions != null)
                    {
                       // This needs Sections to be non-null. If it is null, ToList throws, the
                       // outer catch logs it, and the rest of the setup, including _isFirstTime,
                       // is skipped.
                       await LoadAllSections(instanceDetails.Sections.ToList());
                       // A single question with a SectionId is enough to switch the whole audit to
                       // the sectioned layout.
                       bool shouldShowSections = instanceDetails.Questions.Any(x => x.SectionId != null);
                       if (instanceDetails.Questions != null && instanceDetails.Questions.ToList().Count > 0)
                       {
                           QuestionsList = new List<QuestionModel>();
                             var questions = new List<QuestionModel>();
                             foreach (var item in instanceDetails.Questions)
                             {
                                var m = ConvertQuestionDtoToModel(item);
                                // A question is flagged as having sub-questions only when its
                                // SubQuestions collection is non-null and non-empty.
                                m.AreSubQuestionsAvailable = item.SubQuestions != null ? item.SubQuestions.Count() > 0 : false;
                                questions.Add(m);
                             }
                           // QuestionsList is replaced only when there is at least one question;
                           // it was already reset to an empty list just above.
                           QuestionsList = questions;
                       }
                       
                       
                       if (shouldShowSections)
                       {
                            // With no folders, the first entry of Sections is selected, using
                            // Description when present and Name otherwise, and its questions are
                            // loaded directly.
                            if (instanceDetails.SectionFolders == null || instanceDetails.SectionFolders.ToList().Count == 0)
                            {
                                SelectedSection = instanceDetails.Sections.ToList()[0].Description != null ? instanceDetails.Sections.ToList()[0].Description : instanceDetails.Sections.ToList()[0].Name;
                                await LoadAllSectionQuestions(instanceDetails.Sections.ToList()[0].Id);
                            }
                            else
                            {
                                if ( instanceDetails.SectionFolders.ToList().Any())
                                {
                                    var folders = new List<AuditSectionFolderDto>();
                                    folders = instanceDetails.SectionFolders.ToList();

                                    // Sections that belong to no folder are grouped under a
                                    // synthetic "Other" folder with a null Id, appended last.
                                    // Passing that null Id to LoadAllAuditSectionsBasedOnFolderId
                                    // matches exactly those sections.
                                    if (instanceDetails.Sections.ToList().Any(x => x.FolderId == null))
                                    {
                                        folders.Add(new AuditSectionFolderDto { Description = "Other", GenericAuditTypeId = instanceDetails.GenericAuditTypeId, Id = null, IsActive = true, Name = "Other" });
                                    }
                                    AuditSectionFolders = folders;
                                    // The first folder is selected here, but no questions for it
                                    // are loaded by this method.
                                    SelectedAuditSectionFolder = folders[0];
                                    IsFoldersListVisible = true;
                                }
                                else
                                {
                                    IsFoldersListVisible = false;
                                }
                                
                            }
                       }
                       else
                       {


                            var dt = instanceDetails.Questions?.ToList();

                            // In the flat layout, the raw question DTOs are stored in
                            // _instanceQuestions for LoadAllQuestions to read.
                            _instanceQuestions = dt;
                            IsFoldersListVisible = false;
                            await LoadAllQuestions();
                       }
                       

                        QuestionsVisibility = true;
                       // The completeness check runs on a background thread and is not awaited. It
                       // runs only when online and the instance has a server id, and any exception
                       // it throws is not observed here.
                       Task.Run(() => { if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0) { CheckComplete(); } });

                    }
                }
                ManageActionsVisibility = false;
                AuditSummaryVisibility = false;
                AuditReportVisibility = false;
                // _isFirstTime is cleared only when loading finishes without an exception.
                _isFirstTime = false;
                LoggingManager.Exit("GetInstanceAuditRelatedQuestions", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        


        /// <summary>
        /// Sections is cleared on every call but refilled only when SectionsList is empty. If
        /// SectionsList is already populated, its old entries are kept and Sections stays empty.
        /// </summary>
        public async Task LoadAllSections(List<SectionDto> sections)
        {
            try
            {
                Sections = new List<SectionDto>();
                LoggingManager.Enter("LoadAllSections", _currentPage);
                if (sections != null && sections.ToList().Count > 0)
                {
                    if (SectionsList == null || SectionsList.Count == 0)
                    {
                        SectionsList = new List<GenericAuditSectionModel>();
                        // The models are collected in a local list and assigned once, so
                        // SectionsList goes from empty to complete in a single assignment.
                        var SectionsListInternal = new List<GenericAuditSectionModel>();
                        foreach (var section in sections)
                        {
                            Sections.Add(section);
                            // Name and Description fall back to each other, so a null in either is
                            // filled from the other. A null TabId becomes 0.
                            var secModel = new GenericAuditSectionModel {  Id = section.Id, Name = section.Name != null ? section.Name : section.Description, Description = section.Description != null ? section.Description : section.Name, IsActive = section.IsActive, TabId = section.TabId.GetValueOrDefault(), TabName = section.TabName, Instructions = section.Instructions, IsSectionCompleted = false, FolderId = section.FolderId };
                            // Each section triggers its own sequential local read of the whole
                            // instance, so the cost grows with the number of sections.
                            secModel.IsSectionCompleted = await CheckForSectionCompletion(secModel);
                            SectionsListInternal.Add(secModel);
                        }
                        SectionsList = SectionsListInternal;
                    }

                }
                if (SectionsList != null && SectionsList.Count > 0)
                {
                    // The first section is selected by its display text, but its questions are not
                    // loaded here.
                    SelectedSection = SectionsList[0].Description != null ? SectionsList[0].Description : SectionsList[0].Name;
                    SectionsVisibility = true;
                }
                else
                {
                    SectionsVisibility = false;
                }
                LoggingManager.Exit("LoadAllSections", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }


        /// <summary>
        /// Because this method is async void, callers cannot await it, and failures reach only its
        /// own catch. BusyCounter is reset to 0 on both the success and the error path.
        /// </summary>
        async void LoadSelectedFolderDetailsToUI()
        {
            try
            {
                LoggingManager.Enter("LoadSelectedFolderDetailsToUI", _currentPage);
                BusyCounter = 1;
                await LoadAllAuditSectionsBasedOnFolderId(SelectedAuditSectionFolder.Id);
                // Loads the first section of the selected folder, in
                // _auditInstanceDetails.Sections order. If the folder has no sections, indexing
                // [0] throws and the catch clears the busy state.
                await LoadAllSectionQuestions(_auditInstanceDetails.Sections.ToList().Where(x => x.FolderId == SelectedAuditSectionFolder.Id).ToList()[0].Id);
                BusyCounter = 0;
                LoggingManager.Exit("LoadSelectedFolderDetailsToUI", _currentPage);
            }
            catch (Exception e)
            {
                BusyCounter = 0;
                LoggingManager.Error(e);
            }
        }
        /// <summary>
        /// A null folderId matches sections whose FolderId is null, which is how the synthetic
        /// "Other" folder finds its sections.
        /// </summary>
        async Task LoadAllAuditSectionsBasedOnFolderId(int? folderId)
        {
            try
            {
                LoggingManager.Enter("LoadAllAuditSectionsBasedOnFolderId", _currentPage);

                Sections = new List<SectionDto>();
                // If no section matches the folder, SectionsList is not replaced. The previous
                // folder's sections then stay listed, and the first one is reselected below while
                // Sections is empty.
                if (_auditInstanceDetails.Sections != null && _auditInstanceDetails.Sections.ToList().Where(x => x.FolderId == folderId).ToList().Count > 0)
                {
                        SectionsList = new List<GenericAuditSectionModel>();
                        var SectionsListInternal = new List<GenericAuditSectionModel>();
                        foreach (var section in _auditInstanceDetails.Sections.ToList().Where(x => x.FolderId == folderId).ToList())
                        {
                            Sections.Add(section);
                            var secModel = new GenericAuditSectionModel { Id = section.Id, Name = section.Name != null ? section.Name : section.Description, Description = section.Description != null ? section.Description : section.Name, IsActive = section.IsActive, TabId = section.TabId.GetValueOrDefault(), TabName = section.TabName, Instructions = section.Instructions, IsSectionCompleted = false, FolderId = section.FolderId };
                            secModel.IsSectionCompleted = await CheckForSectionCompletion(secModel);
                            SectionsListInternal.Add(secModel);
                        }


                        SectionsList = SectionsListInternal;
                }
                if (SectionsList != null && SectionsList.Count > 0)
                {
                    SelectedSection = SectionsList[0].Description != null ? SectionsList[0].Description : SectionsList[0].Name;
                    SectionsVisibility = true;
                }
                else
                {
                    SectionsVisibility = false;
                }
                
                LoggingManager.Exit("LoadAllAuditSectionsBasedOnFolderId", _currentPage);
            }
            catch (Exception E)
            {
                LoggingManager.Error(E);
            }
        }
        public async Task CheckSectionCompletion(int sectionId)
        {
            try{
                LoggingManager.Enter("CheckSectionCompletion", _currentPage);

                var instanceDetails = new AuditInstanceDetailsDto();
                if (_auditInstanceDetails.Id != 0)
                {
                    // The local copy is looked up by server id when it is nonzero; otherwise it is
                    // looked up by the stored Guid string.
                    instanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceDetails.Id, Guid.Empty);
                }
                else
                {
                    // A Guid string that cannot be parsed throws here and is logged by the catch,
                    // leaving the section flag unchanged.
                    instanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(null, new Guid(_auditInstanceDetails.AuditInstanceGuid));
                }

                // The first required question without answers, or the first missing sub-question
                // answer, sets the section's flag to false and returns early, skipping the exit
                // log.
                if (instanceDetails.Questions.ToList().Count > 0)
                {
                    foreach (var item in instanceDetails.Questions.ToList().Where(x => x.SectionId == sectionId))
                    {
                        if (item.IsAnswerRequired)
                        {
                            if (item.SelectedAnswers == null || !item.SelectedAnswers.Any())
                            {
                                // If sectionId is not in SectionsList, FirstOrDefault yields null
                                // and the assignment throws; the catch below logs it.
                                SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = false;
                                return;
                            }
                        }
                        var firstAnswer = item.SelectedAnswers?.FirstOrDefault();
                        // Only the first selected answer is examined. Sub-questions are checked
                        // only when that answer does not produce an action and does show
                        // sub-questions.
                        if (firstAnswer != null && firstAnswer.ProduceAction == false)
                        {
                            if (firstAnswer.ShowSubQuestion == true)
                            {
                                // Unlike CheckForSectionCompletion, SubQuestions is not
                                // null-checked here. A null collection throws and is caught,
                                // leaving the flag as it was.
                                foreach (var subQuestion in item.SubQuestions)
                                {
                                    if (subQuestion.SelectedAnswers == null || !subQuestion.SelectedAnswers.Any())
                                    {
                                        SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = false;
                                        return;
                                    }
                                }
                            }
                            
                        }
                        // The flag is set to true after each question that passes. A section with
                        // no matching questions keeps its previous flag.
                        SectionsList.Where(x => x.Id == sectionId).FirstOrDefault().IsSectionCompleted = true;
                    } 
                }
                LoggingManager.Exit("CheckSectionCompletion", _currentPage);

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        /// <summary>
        /// Applies the same rules as CheckSectionCompletion but returns the result instead of
        /// writing it. For example, if a required question's first answer does not produce an
        /// action and shows sub-questions, and one sub-question is unanswered, the method returns
        /// false. It also returns false on any exception.
        /// </summary>
        async Task<bool> CheckForSectionCompletion(GenericAuditSectionModel section)
        {
            try
            {
                LoggingManager.Enter("CheckForSectionCompletion", _currentPage);

                // Always reads by _auditInstance.AuditInstanceGuid, unlike CheckSectionCompletion,
                // which prefers the server id from _auditInstanceDetails.
                var instanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);
                // A section with no questions, or an instance with no questions at all, counts as
                // completed and returns true.
                if (instanceDetails.Questions.ToList().Count > 0)
                {
                        
                    foreach (var item in instanceDetails.Questions.ToList().Where(x => x.SectionId == section.Id))
                    {
                        if (item.IsAnswerRequired)
                        {
                            if (item.SelectedAnswers == null || !item.SelectedAnswers.Any())
                            {
                                return false;
                            }
                             
                        }
                        var firstAnswer = item.SelectedAnswers?.FirstOrDefault();
                        if (firstAnswer != null && firstAnswer.ProduceAction == false)
                        {
                            if (firstAnswer.ShowSubQuestion == true)
                            {
                                // A null or empty SubQuestions collection is skipped, so such a
                                // question passes even when its answer asks to show sub-questions.
                                if (item.SubQuestions != null && item.SubQuestions.ToList().Count > 0)
                                {
                                    foreach (var subQuestion in item.SubQuestions)
                                    {
                                        if (subQuestion.SelectedAnswers == null || !subQuestion.SelectedAnswers.Any())
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            
                        }
                    }


                } 
                LoggingManager.Exit("CheckForSectionCompletion", _currentPage);

                return true;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return false;
            }
        }
        #endregion
    }
}
