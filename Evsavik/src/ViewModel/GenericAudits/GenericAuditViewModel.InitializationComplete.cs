/*
 * Loads the current audit instance's details once page initialization finishes and turns them into
 * view-model state. OnInitializationComplete reads the details from the remote service when the
 * instance has a nonzero id and the network is up, caching any section folders locally, and
 * otherwise reads them from local storage by id and guid. It then sets dates, visibility flags and
 * question lists. Whether any question carries a section id decides between loading sections (with
 * or without folders) and loading a flat question list. Selection state on ApplicationContext is
 * both read and written, so the section or folder shown depends on earlier choices; the two
 * handlers below only log entry and exit.
 */
using System;
using System.Threading.Tasks;
using Evsavik.Services;
using System.Collections.Generic;
using Evsavik.Models;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos;
using Evsavik.Enums;
using Xamarin.Forms;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Essentials;
using SQLite;
using Evsavik.Helpers;
using Xamarin.Forms.DataGrid;
using Evsavik.Services.Local.AuditLocalServices;
using AuditLocalServices = Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Evsavik.Services.GenericAudit;
using Evsavik;
using Evsavik.Controls;
using Evsavik.Services.Local;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns true when loading completes and false when any exception is thrown, after
        /// logging it, so callers can tell failure apart without handling exceptions themselves.
        /// </summary>
        public async Task<bool> OnInitializationComplete()
        {
            try
            {
                // Starts as an empty DTO rather than null, so when _auditInstance is null the
                // block below still runs against default property values.
                AuditInstanceDetailsDto auditInstanceDetails =  new AuditInstanceDetailsDto();
            
                if(_auditInstance != null)
                {
                    // An id of 0 or no network connection sends control to the local branch
                    // instead.
                    if(_auditInstance.AuditInstanceId != 0 && NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                     
                        auditInstanceDetails = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                        //With network
                        if (auditInstanceDetails.SectionFolders !=null && auditInstanceDetails.SectionFolders.ToList().Count > 0)
                        {
                            // Folders are stored locally under the audit type id only when the
                            // server returned at least one.
                            await AuditLocalServices.GenericAuditLocalServices.Instance.LoadAuditSectionFoldersToLocal(auditInstanceDetails.SectionFolders.ToList(),auditInstanceDetails.GenericAuditTypeId);
                        }
                    }
                    else
                    {
                        // A null guid string becomes Guid.Empty before the local lookup; if this
                        // returns null, everything below is skipped and the method still returns
                        // true.
                        auditInstanceDetails =  await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString()));//Without Network
                    }
                }

                if (auditInstanceDetails != null)
                {
                    // Stays null when the audit has no submitted date.
                    AuditSubmittedDate = auditInstanceDetails.SubmittedDate?.ToString();
                    CreatedDate = auditInstanceDetails.CreatedDate.ToString();
                    HomeName = auditInstanceDetails.HomeName;
                    _auditInstanceId = auditInstanceDetails.Id;
                    _instanceDetails = ConvertAuditInstanceDtoToModel(auditInstanceDetails);

                    // The time period can be edited only when both the from and to dates are set;
                    // the popup also gets the home frequency start and due dates, which become
                    // null when the model or its frequency is absent.
                    if (_instanceDetails.AuditFromDate != null && _instanceDetails.AuditToDate != null)
                    {
                        StartPeriod = _instanceDetails.AuditFromDate;
                        EndPeriod = _instanceDetails.AuditToDate;
                        IsTimeEditVisible = true;
                        ApplicationContext.GenericAuditViewModelViewModel.EditTimePeriodPopupControl.SetDatesToTimePeriod(_instanceDetails.AuditFromDate, _instanceDetails.AuditToDate, _genericAuditsModel?.AuditHomeFrequency?.StartDate, _genericAuditsModel?.AuditHomeFrequency?.DueDate);
                    }
                    else
                        IsTimeEditVisible = false;

                    // A submitted audit always hides time editing, overriding the choice made
                    // above.
                    if (_instanceDetails.SubmittedDate != null)
                        IsTimeEditVisible = false;

                    // The rating is shown when it is NotDetermined or 2 and hidden for
                    // HideAuditRating; only NotDetermined also shows the rating question.
                    AuditRatingVisibility = auditInstanceDetails.HideCQCRating == (int)GenericAuditRating.NotDetermined || auditInstanceDetails.HideCQCRating == 2;
                    AuditRatingQuestionVisibility = auditInstanceDetails.HideCQCRating == (int)GenericAuditRating.NotDetermined;

                    ShowKloes = auditInstanceDetails.ShowKloes;

                    RiskRequiredVisibility = !auditInstanceDetails.HideRisksOrHazards;

                    await ReloadAuditInstanceDetails();
                    // A null question list counts as having no sections, which sends control to
                    // the flat-question branch at the end.
                    bool hasQuestionSections = auditInstanceDetails.Questions?.Any(x => x.SectionId != null) ?? false;



                    if (auditInstanceDetails.Questions != null && auditInstanceDetails.Questions.ToList().Count > 0)
                    {
                        List<QuestionModel> questions = new List<QuestionModel>();
                        // QuestionsList is reset to an empty list before questions are rebuilt.
                        QuestionsList = new List<QuestionModel>();
                        foreach (var item in auditInstanceDetails.Questions)
                        {
                            QuestionModel question = ConvertQuestionDtoToModel(item);
                            // Marks a question as having sub-questions when its DTO has at least
                            // one.
                            question.AreSubQuestionsAvailable = item.SubQuestions.Any();
                            questions.Add(question);
                        }
                        // Holds only top-level questions until it is replaced by the combined,
                        // ordered list below.
                        AllQuestionsForthisAudit = questions;

                        List<QuestionModel> networkQuestions = new List<QuestionModel>();

                        // Sub-questions are read from each converted question and converted into
                        // their own models, so they sit in the same flat list as the top-level
                        // questions.
                        foreach (var item in questions)
                        {
                            var subQuestionDTOs = item.SubQuestions;
                            if (subQuestionDTOs.Any())
                            {
                                foreach (var subQuestiondto in subQuestionDTOs.ToList())
                                {
                                    QuestionModel subQuestionModel = ConvertQuestionDtoToSubQuestionModel(subQuestiondto);
                                    networkQuestions.Add(subQuestionModel);
                                }
                            }
                        }

                        foreach (var question in questions)
                        {
                             networkQuestions.Add(question);
                        }
                        
                        // Sorting by QuestionInstanceId interleaves parents and sub-questions
                        // regardless of insertion order: parent 10 with sub-questions 11 and 12,
                        // plus parent 13, comes out as 10, 11, 12, 13.
                        AllQuestionsForthisAudit = networkQuestions.OrderBy(x => x.QuestionInstanceId).ToList();
                    }

                    if (hasQuestionSections)
                    {
                        if (ApplicationContext.SelectedAuditSectionFolder != null && ApplicationContext.selectedSection != null)
                        {
                            // When the remembered section belongs to the remembered folder, only
                            // that section's questions are loaded; otherwise every section is
                            // loaded.
                            if (ApplicationContext.SelectedAuditSectionFolder.Id == ApplicationContext.selectedSection.FolderId)
                            {
                                var sectionDtos = auditInstanceDetails.Sections.Where(x => x.Id == ApplicationContext.selectedSection.Id).ToList();
                                await LoadAllSectionQuestions(ApplicationContext.selectedSection.Id, ApplicationContext.selectedSection);
                            }
                            else
                            {
                                await LoadAllSections(auditInstanceDetails.Sections.ToList());
                            }
                        }
                        else if (ApplicationContext.selectedSection != null)
                        {
                            List<SectionDto> selectedSections = new List<SectionDto>();
                            selectedSections.Add(auditInstanceDetails.Sections.FirstOrDefault(x => x.Id == ApplicationContext.selectedSection.Id));
                            await LoadAllSectionQuestions(ApplicationContext.selectedSection.Id, ApplicationContext.selectedSection);
                        }
                        else
                        {
                            await LoadAllSections(auditInstanceDetails.Sections.ToList());
                        }

                        // Folder UI is built only when the instance has section folders.
                        if (auditInstanceDetails.SectionFolders != null  && auditInstanceDetails.SectionFolders.ToList().Count > 0 )
                        {
                            if (auditInstanceDetails.SectionFolders.ToList().Any())
                            {
                                List<AuditSectionFolderDto> auditSectionFolders = new List<AuditSectionFolderDto>();

                                auditSectionFolders = auditInstanceDetails.SectionFolders.ToList();

                                // Sections with no FolderId are grouped under a synthetic "Other"
                                // folder with a null Id, appended after the real folders.
                                if (auditInstanceDetails.Sections.ToList().Any(x => x.FolderId == null))
                                {
                                    //adding other folder to collection
                                    auditSectionFolders.Add(new AuditSectionFolderDto() { Description = "Other", GenericAuditTypeId = auditInstanceDetails.GenericAuditTypeId, Id = null, IsActive = true, Name = "Other" });
                                }

                                AuditSectionFolders = auditSectionFolders;

                                //setting selected folder                                
                                if (ApplicationContext.SelectedAuditSectionFolder == null)
                                {
                                    // With no earlier selection the first folder is chosen; the
                                    // list has at least one entry here because SectionFolders was
                                    // non-empty.
                                    SelectedAuditSectionFolder = auditSectionFolders[0];
                                }
                                else
                                {
                                    SelectedAuditSectionFolder = ApplicationContext.SelectedAuditSectionFolder;
                                }

                                SelectedFolderName = SelectedAuditSectionFolder.Name;

                                // The folder name is pushed to the questions view before
                                // LoadSelectedFolderDetailsToUI runs.
                                ApplicationContext.AuditQuestionsView.SelectedFolder = SelectedFolderName;
                                 
                                LoadSelectedFolderDetailsToUI();

                                IsFoldersListVisible = true;
                            }
                            else
                            {
                                IsFoldersListVisible = false;
                            }
                        }
                        else
                        {
                            // Without folders, a remembered section is reloaded; otherwise the
                            // first section is used, labelled by its Description or, when that is
                            // null, its Name.
                            if (ApplicationContext.selectedSection != null)
                                await LoadAllSectionQuestions(ApplicationContext.selectedSection.Id, ApplicationContext.selectedSection);
                            else
                            {
                                SelectedSection = auditInstanceDetails.Sections.ToList()[0].Description ?? auditInstanceDetails.Sections.ToList()[0].Name;
                                await LoadAllSectionQuestions(auditInstanceDetails.Sections.ToList()[0].Id);
                            }

                        }

                    }
                    else
                    {
                        // The flat path keeps the raw question DTOs for LoadAllQuestions and hides
                        // the folder list.
                        _instanceQuestions = auditInstanceDetails.Questions?.ToList();

                        IsFoldersListVisible = false;
                        await LoadAllQuestions();
                    }
                
                }

                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// As an async void handler it cannot be awaited by callers; it only records entry and
        /// exit.
        /// </summary>
        private async void SaveTextCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SaveTextCommandHandler", _currentPage);
                LoggingManager.Exit("SaveTextCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
        /// <summary>
        /// Completes without awaiting anything; it only records entry and exit and logs any
        /// exception.
        /// </summary>
        public async Task ShowToaster()
        {
            try
            {
                LoggingManager.Enter("ShowToaster", _currentPage);
                LoggingManager.Exit("ShowToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
    }
}
