/*
 * Builds the display state for an audit question's sub-questions and for the sections of the
 * selected audit folder. LoadSubQuestions maps each sub-question DTO through
 * ConvertQuestionDtoToSubQuestionModel. It then sets one visibility flag per answer-type group and
 * colours the answer slots from the first selected answer. Finally it publishes the list to
 * SubQuestions and SubQuestionsForThisAudit and appends it to AllQuestionsForthisAudit.
 * LoadSelectedFolderDetailsToUI resolves the folder from ApplicationContext and awaits
 * LoadAllAuditSectionsBasedOnFolderId, which builds Sections and SectionsList with completion
 * flags and picks SelectedSection. It then chooses a section and awaits LoadAllSectionQuestions.
 * Both public methods set BusyCounter to 1 on entry and back to 0 on both the success and the
 * exception path, and read shared state from ApplicationContext, _auditInstanceDetails and
 * _instanceDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services.GenericAudit;
using Evsavik.ViewModel.Base;
using Evsavik.Views.GenericAudits;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

using Microsoft.AppCenter.Crashes;


namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        /// <summary>
        /// A null or empty argument still resets SubQuestions to an empty list, but leaves
        /// SubQuestionsForThisAudit and AllQuestionsForthisAudit as they were. All answer-type
        /// checks below lowercase both sides, so "yesno" and "YesNo" match alike; a null AnswerType
        /// throws on ToLower and ends the whole load in the catch.
        /// </summary>
        public void LoadSubQuestions(List<QuestionInstanceDetailsDto> subquestions)
        {
            try
            {
                // Exit is logged only on the success path; on an exception the catch logs the
                // error instead, so an Enter without a matching Exit marks a failed load.
                LoggingManager.Enter(nameof(LoadSubQuestions), _currentPage);

                // Every path out of the method, including the catch, sets BusyCounter back to 0,
                // so an exception cannot leave the view stuck as busy.
                BusyCounter = 1;
                // If CurrentGenericAuditsModel is null this throws before SubQuestions is reset,
                // and the catch leaves the previous sub-question list in place.
                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                // Cleared before the loop, so an empty input or an exception inside the loop
                // leaves an empty list rather than the sub-questions of a previous question.
                SubQuestions = new List<QuestionModel>();
                // Models are collected here and written to SubQuestions in one assignment after
                // the loop, so SubQuestions never holds a partly built list.
                List<QuestionModel> subQuestionsInternal = new List<QuestionModel>();

                LoggingManager.Debug($"Getting subquestions list.");

                if (subquestions != null && subquestions.Count > 0)
                {
                    foreach (QuestionInstanceDetailsDto item in subquestions)
                    {
                        // The converted model carries the DTO's AnswerType and Answers, which the
                        // checks below read; colours and visibility are not set by the conversion.
                        QuestionModel subquestion = ConvertQuestionDtoToSubQuestionModel(item);
                        // These four types are shown as a list of text choices, so they need
                        // AbuseList filled from their answers; other types skip this block.
                        if (subquestion.AnswerType.ToLower() == "AbuseSuspects".ToLower() || subquestion.AnswerType.ToLower() == "AbuseCategory".ToLower() || subquestion.AnswerType.ToLower() == "LocalAuthority".ToLower() || subquestion.AnswerType.ToLower() == "Dropdown".ToLower())
                        {
                            List<AnswerListDto> datatobind = new List<AnswerListDto>();
                            foreach (AnswerListDto answer in subquestion.Answers)
                            {
                                // Each answer is rebuilt field by field into a new AnswerListDto
                                // before the list is filtered with Distinct.
                                AnswerListDto obj = new AnswerListDto
                                {
                                    TextValue = answer.TextValue,
                                    AnswerDescription = answer.AnswerDescription,
                                    Action = answer.Action,
                                    ActionCreated = answer.ActionCreated,
                                    ActionId = answer.ActionId,
                                    AnswerId = answer.AnswerId,
                                    AnswerSetId = answer.AnswerSetId,
                                    Comment = answer.Comment,
                                    HexColor = answer.HexColor,
                                    IncorporateIntoHomeActionPlan = answer.IncorporateIntoHomeActionPlan,
                                    PredefineActionCreation = answer.PredefineActionCreation,
                                    ProduceAction = answer.ProduceAction,
                                    QuestionInstanceId = answer.QuestionInstanceId,
                                    QuestionScoreId = answer.QuestionScoreId,
                                    QuestionTypeId = answer.QuestionTypeId,
                                    ShowIncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                                    ShowScore = answer.ShowScore,
                                    ShowSubQuestion = answer.ShowSubQuestion,
                                    Value = answer.Value,

                                };
                                datatobind.Add(obj);
                            }

                            // Distinct compares with AnswerListDto's own equality; the order of
                            // the first occurrences is kept.
                            datatobind = datatobind.Distinct().ToList();
                            // AbuseList holds only the descriptions, in answer order; for example,
                            // answers "Physical" and "Neglect" give ["Physical", "Neglect"].
                            subquestion.AbuseList = datatobind.Select(x => x.AnswerDescription).ToList();
                        }

                        // All four answer slots start grey; at most one of them is recoloured
                        // below, when a selected answer matches a known description.
                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                        // Editability follows the audit instance as a whole, not the individual
                        // sub-question.
                        subquestion.IsEditEnable = _instanceDetails.IsEditable;
                        subquestion.QuestionComment = item.QuestionComment;
                        // Each flag below is true for its own group of answer types, and an
                        // unknown type leaves all of them false. ActionlessYesNo sets two flags:
                        // this one and ActionLessYesNoStackVisibility.
                        subquestion.IsYesNoSubStackVisibility = item.AnswerType.ToLower().Equals("YesNo".ToLower()) || item.AnswerType.ToLower().Equals("ActionlessYesNo".ToLower()) || item.AnswerType.ToLower().Equals("YesNoInverse".ToLower());
                        subquestion.IsYesNoNaSubStackvisibility = item.AnswerType.ToLower().Equals("YesNoNA".ToLower()) || item.AnswerType.ToLower().Equals("YesNoNaInverse".ToLower());
                        subquestion.IsTextSubStackVisbility = item.AnswerType.ToLower().Equals("Text".ToLower()) || item.AnswerType.ToLower().Equals("TextEditor".ToLower());
                        subquestion.IsAmberSubStackVisibility = item.AnswerType.ToLower().Equals("RadioRAG".ToLower());
                        subquestion.IsMetSubStackVisibility = item.AnswerType.ToLower().Equals("pcCompliance".ToLower());
                        subquestion.IsDatePickerSubStackVisibility = item.AnswerType.ToLower().Equals("DateTime".ToLower()) || item.AnswerType.ToLower().Equals("Date".ToLower());
                        subquestion.IsNumbericSubStackVisibility = item.AnswerType.ToLower().Equals("numericInput".ToLower());
                        subquestion.IsComplaintQuestionSubStackVisibility = item.AnswerType.ToLower().Equals("Compliant".ToLower());
                        // The same four types that fill AbuseList above, so this stack always has
                        // a filled AbuseList to bind to.
                        subquestion.IsAbuseTimeSubStackVisibility = item.AnswerType.ToLower().Equals("AbuseSuspects".ToLower()) || item.AnswerType.ToLower().Equals("AbuseCategory".ToLower()) || item.AnswerType.ToLower().Equals("LocalAuthority".ToLower()) || item.AnswerType.ToLower().Equals("Dropdown".ToLower());
                        subquestion.IsTimeQuestionSubStackVisibility = item.AnswerType.ToLower().Equals("timePicker".ToLower());
                        subquestion.ActionLessYesNoStackVisibility = item.AnswerType.ToLower().Equals("ActionlessYesNo".ToLower());
                        subquestion.MultiAnswerTypeSubQuestionVisibility = item.AnswerType.ToLower().Equals("MultiAnswer".ToLower());

                        // This only ever sets SectionsVisibility to true; it never sets it to
                        // false, and it is repeated for every sub-question with the same result.
                        if (_genericAuditsModel?.RelatedToSections != null)
                        {
                            if (_genericAuditsModel?.RelatedToSections.Any() ?? false)
                            {
                                SectionsVisibility = true;
                            }
                        }

                        // Making visibility for N/A answer depending upon number of options.
                        if (subquestion.Answers.Count() > 2)
                        {
                            // For example, Yes/No/N/A (three answers) shows the N/A option, while
                            // Yes/No (two) leaves IsNAAnswerVisible at the model's default.
                            subquestion.IsNAAnswerVisible = true;
                        }

                        // Only the first selected answer drives the colours and values below; any
                        // further selections are ignored for display.
                        if (subquestion.SelectedAnswers != null && subquestion.SelectedAnswers.Any())
                        {
                            AnswerListDto selecetdAnswer = subquestion.SelectedAnswers.FirstOrDefault();
                            if (selecetdAnswer != null)
                            {
                                // The description is looked up in the full answer list by
                                // AnswerId. If no answer matches, filteredAnswer is null, no
                                // colour branch fires and the slots stay grey.
                                AnswerListDto filteredAnswer = subquestion.Answers.FirstOrDefault(x => x.AnswerId == selecetdAnswer.AnswerId);
                                // Slot mapping for these types: slot one is Yes or Compliant
                                // (green), slot two is No or Not Compliant (red), and slot three
                                // is N/A (green).
                                if (item.AnswerType.ToLower() == "YesNo".ToLower() ||
                                    item.AnswerType.ToLower() == "YesNoNA".ToLower() ||
                                    item.AnswerType.ToLower() == "ActionlessYesNo".ToLower() ||
                                    item.AnswerType.ToLower() == "Compliant".ToLower())
                                {
                                    // Descriptions are compared exactly and case-sensitively,
                                    // unlike AnswerType, so a description of "yes" matches none of
                                    // the branches.
                                    if ((filteredAnswer != null && filteredAnswer.AnswerDescription == "Yes") ||
                                        (filteredAnswer != null && filteredAnswer.AnswerDescription == "Compliant"))
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#05c07c");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        // BackgroundFrameColor is cleared only when a recognised
                                        // description is found; otherwise it keeps the model's
                                        // default.
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if ((filteredAnswer != null && filteredAnswer.AnswerDescription == "No") ||
                                             (filteredAnswer != null && filteredAnswer.AnswerDescription == "Not Compliant"))
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#d61317");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "N/A")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#05c07c");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "RadioRAG".ToLower())
                                {
                                    // RadioRAG uses all four slots: Green in slot one, Amber in
                                    // slot two, Red in slot three and N/A in slot four.
                                    if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Green")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#008000");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Amber")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#ffbf00");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Red")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#d61317");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "N/A")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        // N/A is shown in slot four in a light blue here, whereas
                                        // the Yes/No types above colour slot three green for N/A.
                                        subquestion.AnswerFourColor = Color.FromHex("#add8e6");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "pcCompliance".ToLower())
                                {
                                    // pcCompliance has only three outcomes and no N/A branch, so
                                    // any other description leaves every slot grey and the frame
                                    // unchanged.
                                    if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Fully met")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#008000");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Partially met")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#ffbf00");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Not met")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#d61317");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "YesNoInverse".ToLower() ||
                                         item.AnswerType.ToLower() == "YesNoNaInverse".ToLower())
                                {
                                    // The inverse types swap the meaning of the colours: Yes turns
                                    // slot one red and No turns slot two green, the reverse of
                                    // YesNo.
                                    if (filteredAnswer != null && filteredAnswer.AnswerDescription == "Yes")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#d61317");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "No")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#05c07c");
                                        subquestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                    else if (filteredAnswer != null && filteredAnswer.AnswerDescription == "N/A")
                                    {
                                        subquestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subquestion.AnswerThreeColor = Color.FromHex("#05c07c");
                                        subquestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "Text".ToLower() || item.AnswerType.ToLower() == "TextEditor".ToLower())
                                {
                                    // Text answers take their value from the selected answer
                                    // itself rather than from the Answers lookup, so a missing
                                    // AnswerId match still shows the text.
                                    subquestion.TextValue = selecetdAnswer.TextValue;
                                    subquestion.BackgroundFrameColor = Color.Transparent;
                                }
                                else if (item.AnswerType.ToLower() == "numericInput".ToLower())
                                {
                                    // The numeric answer is kept as the raw string in
                                    // NumberSelcted and is not parsed here.
                                    subquestion.NumberSelcted = selecetdAnswer.TextValue;
                                    subquestion.BackgroundFrameColor = Color.Transparent;
                                }
                                else if (item.AnswerType.ToLower() == "DateTime".ToLower() || item.AnswerType.ToLower().Equals("Date".ToLower()))
                                {
                                    // The local try means a bad date string skips only this
                                    // sub-question, and the loop goes on to the next one.
                                    try
                                    {
                                        // An empty or null string leaves SelectedDate and the
                                        // frame colour at their defaults.
                                        if (!string.IsNullOrEmpty(selecetdAnswer.TextValue))
                                        {
                                            // A whitespace-only string such as "  " passes the
                                            // outer check but falls to DateTime.Now here.
                                            // Convert.ToDateTime parses with the current culture,
                                            // so an unparsable string throws and is caught below.
                                            subquestion.SelectedDate = !string.IsNullOrWhiteSpace(selecetdAnswer.TextValue) ? Convert.ToDateTime(selecetdAnswer.TextValue) : DateTime.Now;
                                            subquestion.BackgroundFrameColor = Color.Transparent;
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // The error is only logged; SelectedDate and
                                        // BackgroundFrameColor keep whatever they held.
                                        LoggingManager.Error(exc);
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "timePicker".ToLower())
                                {
                                    // Like the date branch, a null or malformed time string is
                                    // skipped for this sub-question only, and the loop goes on.
                                    if (TimeSpan.TryParse(selecetdAnswer.TextValue, out TimeSpan selectedTime))
                                    {
                                        // For example, "14:30" parses to 14 hours 30 minutes.
                                        subquestion.TimeSelected = selectedTime;
                                        subquestion.BackgroundFrameColor = Color.Transparent;
                                    }
                                }
                                else if (item.AnswerType.ToLower().Equals("AbuseSuspects".ToLower()) || item.AnswerType.ToLower().Equals("AbuseCategory".ToLower()) || item.AnswerType.ToLower().Equals("LocalAuthority".ToLower()) || item.AnswerType.ToLower().Equals("Dropdown".ToLower()))
                                {
                                    // This shows the matched answer's description; it is null when
                                    // the selected AnswerId is not in Answers.
                                    subquestion.TextValue = filteredAnswer?.AnswerDescription;
                                    subquestion.BackgroundFrameColor = Color.Transparent;
                                }
                            }
                        }
                        else
                        {
                            // With no selected answer, the date defaults to now, the number is
                            // cleared and the frame turns red.
                            subquestion.SelectedDate = DateTime.Now;
                            subquestion.BackgroundFrameColor = Color.FromHex("#d61317");
                            subquestion.NumberSelcted = string.Empty;
                        }

                        if (item.IsAnswerRequired)
                        {
                            // The required check reads the DTO's SelectedAnswers, not the model's,
                            // and sets a second frame colour separate from BackgroundFrameColor:
                            // red for a required sub-question with no answer, transparent
                            // otherwise.
                            subquestion.SubQuestionBackgroundFrameColor = item.SelectedAnswers != null && item.SelectedAnswers.Count() > 0 ? Color.Transparent : Color.Red;
                        }
                        else
                        {
                            // Optional sub-questions are never highlighted, answered or not.
                            subquestion.SubQuestionBackgroundFrameColor = Color.Transparent;
                        }

                        subQuestionsInternal.Add(subquestion);
                    }

                    // SubQuestions is written only when the input had items; the empty-input case
                    // keeps the empty list set at the start.
                    SubQuestions = subQuestionsInternal;
                    SubQuestionsForThisAudit = SubQuestions;
                    // Each sub-question is appended after whatever AllQuestionsForthisAudit
                    // already holds, so that list gathers questions from every load.
                    foreach (QuestionModel subquestion in SubQuestionsForThisAudit)
                    {
                        AllQuestionsForthisAudit.FirstOrDefault(x => x.QuestionInstanceId == subquestion.QuestionInstanceId);
                        AllQuestionsForthisAudit.Add(subquestion);
                    }
                }

                // The busy state is reset only after all three lists have been updated.
                BusyCounter = 0;
                LoggingManager.Exit(nameof(LoadSubQuestions), _currentPage);
            }
            catch (Exception e)
            {
                // Any exception not handled inside the loop ends the whole load, and none of the
                // sub-questions built so far are published.
                LoggingManager.Error(e);
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see its exceptions; every failure is
        /// logged in the catch. isFromFolderChange true skips restoring the remembered
        /// ApplicationContext.selectedSection and opens the folder's first section instead.
        /// </summary>
        public async void LoadSelectedFolderDetailsToUI(bool isFromFolderChange = false)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadSelectedFolderDetailsToUI), _currentPage);

                BusyCounter = 1;
                // A folder held in ApplicationContext replaces the view model's own choice; when
                // the context holds none, the current SelectedAuditSectionFolder is kept.
                if (ApplicationContext.SelectedAuditSectionFolder != null)
                {
                    SelectedAuditSectionFolder = ApplicationContext.SelectedAuditSectionFolder;
                }

                if (SelectedAuditSectionFolder != null)
                {
                    // The folder is captured before the await and written back after it, so
                    // SelectedAuditSectionFolder ends on the folder whose sections were just
                    // loaded.
                    var selectedAuditFolder = SelectedAuditSectionFolder;
                    // This awaited call builds Sections and SectionsList and sets SelectedSection;
                    // the questions themselves are loaded further down.
                    await LoadAllAuditSectionsBasedOnFolderId(SelectedAuditSectionFolder.Id, isFromFolderChange);
                    SelectedAuditSectionFolder = selectedAuditFolder;
                    SelectedFolderName = SelectedAuditSectionFolder.Name;
                    // The shared AuditQuestionsView is told the folder name as well, so both views
                    // show the same folder.
                    ApplicationContext.AuditQuestionsView.SelectedFolder = SelectedFolderName;
                }

                // The remembered section is used only when this call is not the result of a folder
                // change.
                if (ApplicationContext.selectedSection != null && !isFromFolderChange)
                {
                    // When the remembered section belongs to the current folder, its Name, falling
                    // back to Description, becomes the selection, and the section object is passed
                    // on to the question load.
                    if (ApplicationContext.selectedSection.FolderId == SelectedAuditSectionFolder.Id)
                    {
                        SelectedSection = ApplicationContext.selectedSection.Name ?? ApplicationContext.selectedSection.Description;
                        ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;
                        await LoadAllSectionQuestions(ApplicationContext.selectedSection.Id, ApplicationContext.selectedSection);
                    }
                    else
                    {
                        // Otherwise the first section of the folder is taken, in the order of
                        // _auditInstanceDetails.Sections, with its Description as the label. A
                        // folder with no sections makes index 0 throw, and the catch ends the
                        // load.
                        SelectedSection = _auditInstanceDetails.Sections.Where(x => x.FolderId == SelectedAuditSectionFolder.Id).ToList()[0].Description;

                        ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;

                        // This is the same first section as above; its id is passed without a
                        // section object.
                        await LoadAllSectionQuestions(_auditInstanceDetails.Sections.Where(x => x.FolderId == SelectedAuditSectionFolder.Id).ToList()[0].Id, null);
                    }
                }
                else
                {
                    // The null-conditional means a null folder does not throw here, unlike in the
                    // branch above.
                    List<SectionDto> sections = _auditInstanceDetails.Sections.Where(x => x.FolderId == SelectedAuditSectionFolder?.Id).ToList();

                    if (sections.Count > 0)
                    {
                        SectionsVisibility = true;
                        // This branch prefers Description and falls back to Name, the reverse of
                        // the remembered-section branch.
                        SelectedSection = sections[0].Description ?? sections[0].Name;

                        // Here the questions are loaded before AuditQuestionsView receives the
                        // section name, so that view updates only after the load finishes.
                        await LoadAllSectionQuestions(sections[0].Id, null);
                        ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;
                    }
                    else
                    {
                        SectionsVisibility = false;
                        // A folder with no sections hides the section picker and still asks for
                        // questions, using section id 0.
                        await LoadAllSectionQuestions(0, null);
                    }
                }
                BusyCounter = 0;
                LoggingManager.Exit(nameof(LoadSelectedFolderDetailsToUI), _currentPage);
            }
            catch (Exception ex)
            {
                // The busy state is reset even when the load fails partway, so the view is not
                // left busy.
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the folder's Sections and SectionsList, marks each section complete or not, and
        /// picks SelectedSection. It does not load questions. Exceptions are logged and swallowed,
        /// so the awaiting caller goes on to load questions regardless.
        /// </summary>
        private async Task LoadAllAuditSectionsBasedOnFolderId(int? folderId, bool isFromFolderChange = false)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadAllAuditSectionsBasedOnFolderId), _currentPage);

                // Sections is reset on every call. SectionsList is replaced only when the folder
                // has sections; otherwise it keeps its earlier contents, which the check below
                // then reads.
                Sections = new List<SectionDto>();
                if (_auditInstanceDetails.Sections != null && _auditInstanceDetails.Sections.ToList().Where(x => x.FolderId == folderId).ToList().Count > 0)
                {
                    SectionsList = new List<GenericAuditSectionModel>();
                    List<GenericAuditSectionModel> sectionsListInternal = new List<GenericAuditSectionModel>();
                    // A null GUID string becomes Guid.Empty, while a malformed string throws
                    // FormatException, which the catch logs.
                    Guid auditInstanceGuid = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                    // The locally stored instance details are read once per call and shared by
                    // every section's completion check.
                    AuditInstanceDetailsDto auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, auditInstanceGuid);
                    foreach (SectionDto section in _auditInstanceDetails.Sections.ToList().Where(x => x.FolderId == folderId).ToList())
                    {
                        Sections.Add(section);
                        // Name and Description fall back to each other, so both are set when
                        // either one is. A missing TabId becomes 0.
                        GenericAuditSectionModel newElem = new GenericAuditSectionModel
                        {
                            Id = section.Id,
                            Name = section.Name ?? section.Description,
                            Description = section.Description ?? section.Name,
                            IsActive = section.IsActive,
                            TabId = section.TabId ?? 0,
                            TabName = section.TabName,
                            Instructions = section.Instructions,
                            IsSectionCompleted = false,
                            FolderId = section.FolderId,
                            ActionId = section.ActionId,
                            ActionGuid = section.ActionGuid,
                            Comment = section.Comment,
                            ActionRules = section.ActionRules
                        };
                        // Completion is worked out against the freshly read local details rather
                        // than _auditInstanceDetails, replacing the false set in the initializer.
                        newElem.IsSectionCompleted = CheckForSectionCompletion(newElem, auditInstanceDetails);
                        sectionsListInternal.Add(newElem);
                    }

                    // SectionsList is assigned once, after every section in the folder has been
                    // built.
                    SectionsList = sectionsListInternal;
                }

                if (SectionsList != null && SectionsList.Count > 0)
                {
                    // This compares the context's folder, not the folderId argument, with the
                    // remembered section's folder.
                    if (ApplicationContext.SelectedAuditSectionFolder != null && ApplicationContext.selectedSection != null)
                    {
                        if (ApplicationContext.SelectedAuditSectionFolder.Id == ApplicationContext.selectedSection.FolderId)
                        {
                            // The remembered section's Name is used here without the Description
                            // fallback used in the other branches.
                            SelectedSection = ApplicationContext.selectedSection.Name;
                            ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;
                        }
                        else
                        {
                            // When the remembered section is in another folder, the first section
                            // of this folder is chosen instead.
                            SelectedSection = SectionsList[0].Description ?? SectionsList[0].Name;

                            ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;
                        }
                    }
                    else if (ApplicationContext.selectedSection != null)
                    {
                        // With only a section remembered, its Name is used without checking which
                        // folder it belongs to.
                        SelectedSection = ApplicationContext.selectedSection.Name;

                    }
                    else
                    {
                        // With nothing remembered, the first section is chosen, using Description
                        // and falling back to Name.
                        SelectedSection = SectionsList[0].Description ?? SectionsList[0].Name;

                    }
                    // Every branch ends by pushing the chosen name to the shared
                    // AuditQuestionsView.
                    ApplicationContext.AuditQuestionsView.SelectedSectionName = SelectedSection;
                    SectionsVisibility = true;
                }
                else
                {
                    // The section picker is hidden when the folder yields no sections.
                    SectionsVisibility = false;
                }

                LoggingManager.Exit(nameof(LoadAllAuditSectionsBasedOnFolderId), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the DTO field by field into a QuestionModel. Id gets an "ID: " prefix, so custom
        /// id 12 becomes "ID: 12". A null Files collection gives FilesCount 0. Colours, visibility
        /// flags and AbuseList are left for LoadSubQuestions to set.
        /// </summary>
        private QuestionModel ConvertQuestionDtoToSubQuestionModel(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            QuestionModel questionModel = new QuestionModel
            {
                Id = "ID: " + questionInstanceDetailsDto.QuestionInstanceCustomId,
                QuestionInstanceId = questionInstanceDetailsDto.Id,
                AnswerTypeDescription = questionInstanceDetailsDto.AnswerTypeDescription,
                QuestionInstanceCustomId = questionInstanceDetailsDto.QuestionInstanceCustomId,
                AuditInstanceId = questionInstanceDetailsDto.AuditInstanceId,
                QuestionTypeId = questionInstanceDetailsDto.QuestionTypeId,
                AnswerType = questionInstanceDetailsDto.AnswerType,
                QuestionHeading = questionInstanceDetailsDto.QuestionHeading,
                DefinitionOrTerms = questionInstanceDetailsDto.DefinitionOrTerms,
                Answers = questionInstanceDetailsDto.Answers,
                Question = questionInstanceDetailsDto.Question,
                IsAnswerRequired = questionInstanceDetailsDto.IsAnswerRequired,
                QuestionInstanceStatusId = questionInstanceDetailsDto.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = questionInstanceDetailsDto.QuestionInstanceStatusDescription,
                ParentId = questionInstanceDetailsDto.ParentId,
                HasComment = questionInstanceDetailsDto.HasComment,
                QuestionComment = questionInstanceDetailsDto.QuestionComment,
                SubQuestions = questionInstanceDetailsDto.SubQuestions,
                SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers,
                AuditInstanceGuid = questionInstanceDetailsDto.AuditInstanceGuid,
                QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                ParentQuestionInstanceGuid = questionInstanceDetailsDto.ParentQuestionInstanceGuid,
                AnswerScores = questionInstanceDetailsDto.AnswerScores,
                IsAccessible = questionInstanceDetailsDto.IsAccessible,
                FilesCount = questionInstanceDetailsDto.Files?.Count() ?? 0

            };

            // The returned model has no display state yet; LoadSubQuestions fills it in for each
            // sub-question.
            return questionModel;
        }
    }
}
