/*
 * Builds the sub-question models that the question detail view binds to, from sub-question DTOs.
 * LoadSubQuestions converts each DTO, uses its answer type to pick which input stack is shown,
 * fills the dropdown option list, and then either colours the answer slots or restores the stored
 * value from the first selected answer. It reads shared view-model state (_instanceDetails,
 * _genericAuditsModel, _currentPage and ApplicationContext) and writes SubQuestions,
 * SectionsVisibility and CanConductAudit, so _instanceDetails must already be loaded when it runs.
 * ConvertAuditInstanceDtoToModel is a separate field-for-field copy from an audit instance DTO
 * into its model.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Any exception inside this method is caught and logged, and it is not rethrown. A null
        /// AnswerType, a null _instanceDetails or an unparsable DateTime text is therefore enough
        /// to stop the load. SubQuestions is assigned only after the loop, so on failure it keeps
        /// its previous value and no partial list is published.
        /// </summary>
        public void LoadSubQuestions(List<QuestionInstanceDetailsDto> subquestions)
        {
            try
            {
                // Enter and Exit are paired around the happy path only. If an exception occurs,
                // Exit is skipped and only Error is logged.
                LoggingManager.Enter(nameof(LoadSubQuestions), _currentPage);
                // Models are gathered in a local list and assigned to SubQuestions once, after all
                // items are built.
                List<QuestionModel> subQuestionDtos = new List<QuestionModel>();
                LoggingManager.Debug("Getting subquestions list.");
                // With a null or empty input, SubQuestions is left as it was rather than cleared.
                // CanConductAudit is still refreshed below.
                if (subquestions != null && subquestions.Count > 0)
                {
                    foreach (var item in subquestions)
                    {
                        var subQuestion = ConvertQuestionDtoToSubQuestionModel(item);

                        // Answer types are matched case-insensitively by lowering both sides, so
                        // "dropdown" and "DropDown" match alike. This check reads AnswerType from
                        // the converted model, while the later checks read it from the DTO item.
                        // The four types here are the same set that enables the abuse/dropdown
                        // stack further down.
                        if (subQuestion.AnswerType.ToLower() == "AbuseSuspects".ToLower() || subQuestion.AnswerType.ToLower() == "AbuseCategory".ToLower() || subQuestion.AnswerType.ToLower() == "LocalAuthority".ToLower() || subQuestion.AnswerType.ToLower() == "Dropdown".ToLower())
                        {
                            // Each answer is copied into a new AnswerListDto. The list of option
                            // texts is then built from these copies, not from the model's own
                            // answers.
                            List<AnswerListDto> distinctAnswers = new List<AnswerListDto>();

                            foreach (var x in subQuestion.Answers)
                            {
                                var answer = new AnswerListDto
                                {
                                    TextValue = x.TextValue,
                                    AnswerDescription = x.AnswerDescription,
                                    Action = x.Action,
                                    ActionCreated = x.ActionCreated,
                                    ActionId = x.ActionId,
                                    AnswerId = x.AnswerId,
                                    AnswerSetId = x.AnswerSetId,
                                    Comment = x.Comment,
                                    HexColor = x.HexColor,
                                    IncorporateIntoHomeActionPlan = x.IncorporateIntoHomeActionPlan,
                                    PredefineActionCreation = x.PredefineActionCreation,
                                    ProduceAction = x.ProduceAction,
                                    QuestionInstanceId = x.QuestionInstanceId,
                                    QuestionScoreId = x.QuestionScoreId,
                                    QuestionTypeId = x.QuestionTypeId,
                                    ShowIncorporateIntoHomeActionPlan = x.ShowIncorporateIntoHomeActionPlan,
                                    ShowScore = x.ShowScore,
                                    ShowSubQuestion = x.ShowSubQuestion,
                                    Value = x.Value
                                };

                                distinctAnswers.Add(answer);
                            }

                            // Distinct relies on AnswerListDto's Equals and GetHashCode. Because
                            // every entry is a newly created object, which entries count as
                            // duplicates depends on how that type defines equality.
                            distinctAnswers = distinctAnswers.Distinct().ToList();

                            // Only the descriptions become the dropdown options, in the original
                            // answer order. For example, answers "Physical", "Verbal" give the
                            // AbuseList ["Physical", "Verbal"].
                            subQuestion.AbuseList = distinctAnswers.Select(x => x.AnswerDescription).ToList();
                        }

                        // All four answer slots start grey (#D3D3D3). The selected-answer branches
                        // below repaint at most one slot, so unselected slots and unmatched
                        // descriptions stay grey.
                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                        // Editability comes from the loaded audit instance and is applied to every
                        // sub-question alike.
                        subQuestion.IsEditEnable = _instanceDetails.IsEditable;
                        subQuestion.QuestionComment = item.QuestionComment;
                        // Each visibility flag is an independent case-insensitive test on the
                        // DTO's answer type. A known type turns on exactly one input stack, and an
                        // unknown type turns on none. ActionlessYesNo is the exception: it sets
                        // both the YesNo stack and the ActionLessYesNo stack.
                        subQuestion.IsYesNoSubStackVisibility = item.AnswerType.ToLower().Equals("YesNo".ToLower()) || item.AnswerType.ToLower().Equals("ActionlessYesNo".ToLower()) || item.AnswerType.ToLower().Equals("YesNoInverse".ToLower());
                        subQuestion.IsYesNoNaSubStackvisibility = item.AnswerType.ToLower().Equals("YesNoNA".ToLower()) || item.AnswerType.ToLower().Equals("YesNoNaInverse".ToLower());
                        subQuestion.IsTextSubStackVisbility = item.AnswerType.ToLower().Equals("Text".ToLower()) || item.AnswerType.ToLower().Equals("TextEditor".ToLower());
                        subQuestion.IsAmberSubStackVisibility = item.AnswerType.ToLower().Equals("RadioRAG".ToLower());
                        subQuestion.IsMetSubStackVisibility = item.AnswerType.ToLower().Equals("pcCompliance".ToLower());
                        // Both "DateTime" and "Date" show the date picker, but only "DateTime"
                        // restores a stored value further down.
                        subQuestion.IsDatePickerSubStackVisibility = item.AnswerType.ToLower().Equals("DateTime".ToLower()) || item.AnswerType.ToLower().Equals("Date".ToLower());
                        subQuestion.IsNumbericSubStackVisibility = item.AnswerType.ToLower().Equals("numericInput".ToLower());
                        subQuestion.IsComplaintQuestionSubStackVisibility = item.AnswerType.ToLower().Equals("Compliant".ToLower());
                        subQuestion.IsAbuseTimeSubStackVisibility = item.AnswerType.ToLower().Equals("AbuseSuspects".ToLower()) || item.AnswerType.ToLower().Equals("AbuseCategory".ToLower()) || item.AnswerType.ToLower().Equals("LocalAuthority".ToLower()) || item.AnswerType.ToLower().Equals("Dropdown".ToLower());
                        subQuestion.IsTimeQuestionSubStackVisibility = item.AnswerType.ToLower().Equals("timePicker".ToLower());
                        subQuestion.ActionLessYesNoStackVisibility = item.AnswerType.ToLower().Equals("ActionlessYesNo".ToLower());

                        // This writes to a property of the whole view model, not to the
                        // sub-question. It is re-evaluated for every item but can only ever set
                        // the value to true, never reset it to false.
                        if (_genericAuditsModel?.RelatedToSections != null)
                        {
                            if (_genericAuditsModel?.RelatedToSections?.Any() == true)
                            {
                                SectionsVisibility = true;
                            }
                        }

                        // More than two answers means a third choice exists. For example,
                        // Yes/No/N/A has 3 answers, so the N/A option is shown; plain Yes/No has
                        // 2, so it is not.
                        if (subQuestion.Answers.Count() > 2)
                        {
                            subQuestion.IsNAAnswerVisible = true;
                        }
                        // Only the first selected answer is used to restore state, even when
                        // several are present.
                        if (subQuestion.SelectedAnswers != null && subQuestion.SelectedAnswers.Any())
                        {
                            var selecetdAnswer = subQuestion.SelectedAnswers.FirstOrDefault();

                            if (selecetdAnswer != null)
                            {
                                // The stored selection is matched back to the question's own
                                // answers by AnswerId. If no answer shares that id, SelectedAnswer
                                // is null, and the colour branches and the dropdown text fall
                                // through without change.
                                var SelectedAnswer = subQuestion.Answers.FirstOrDefault(x => x.AnswerId == selecetdAnswer.AnswerId);
                                // The colour branches compare AnswerDescription exactly and
                                // case-sensitively. A description such as "yes" matches nothing
                                // and leaves every slot grey.
                                if (item.AnswerType.ToLower() == "YesNo".ToLower() || item.AnswerType.ToLower() == "YesNoNA".ToLower() || item.AnswerType.ToLower() == "ActionlessYesNo".ToLower() || item.AnswerType.ToLower() == "Compliant".ToLower())
                                {
                                    // For YesNo, YesNoNA, ActionlessYesNo and Compliant, the slots
                                    // map positionally: slot one is Yes/Compliant, slot two is
                                    // No/Not Compliant, slot three is N/A.
                                    if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Yes" || SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Compliant")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#05c07c");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "No" || SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Not Compliant")
                                    {
                                        // A negative answer colours slot two red and also turns
                                        // the whole question frame red. No other branch of this
                                        // group changes the frame.
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#ff0000");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                        subQuestion.BackgroundFrameColor = Color.Red;
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "N/A")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        // N/A uses the same green as a positive answer, just in
                                        // the third slot.
                                        subQuestion.AnswerThreeColor = Color.FromHex("#05c07c");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "RadioRAG".ToLower())
                                {
                                    // RadioRAG uses all four slots: Green in slot one (#008000),
                                    // Amber in slot two (#ffbf00), Red in slot three and N/A in
                                    // slot four (light blue #add8e6). Unlike the YesNo negative
                                    // answer, Red here does not change BackgroundFrameColor.
                                    if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Green")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#008000");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Amber")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#ffbf00");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Red")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#ff0000");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "N/A")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#add8e6");
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "pcCompliance".ToLower())
                                {
                                    // pcCompliance maps Fully met, Partially met and Not met to
                                    // slots one to three with green, amber and red. It has no N/A
                                    // case, so slot four always stays grey.
                                    if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Fully met")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#008000");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Partially met")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#ffbf00");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Not met")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#ff0000");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "YesNoInverse".ToLower() || item.AnswerType.ToLower() == "YesNoNaInverse".ToLower())
                                {
                                    // The inverse types keep the same slot positions as YesNo (Yes
                                    // in one, No in two, N/A in three), but the colours of the
                                    // first two are swapped.
                                    if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "Yes")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#ff0000");
                                        // For the inverse types, Yes is the bad answer, so it
                                        // turns the question frame red.
                                        subQuestion.BackgroundFrameColor = Color.Red;
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "No")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#05c07c");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                    else if (SelectedAnswer != null && SelectedAnswer.AnswerDescription == "N/A")
                                    {
                                        subQuestion.AnswerOneColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerTwoColor = Color.FromHex("#D3D3D3");
                                        subQuestion.AnswerThreeColor = Color.FromHex("#05c07c");
                                        subQuestion.AnswerFourColor = Color.FromHex("#D3D3D3");
                                    }
                                }
                                else if (item.AnswerType.ToLower() == "Text".ToLower() || item.AnswerType.ToLower() == "TextEditor".ToLower())
                                {
                                    // Free-text answers restore from the stored selection's own
                                    // TextValue, not from the matched answer, so they work even
                                    // when no AnswerId matches.
                                    subQuestion.TextValue = selecetdAnswer.TextValue;
                                }
                                else if (item.AnswerType.ToLower() == "numericInput".ToLower())
                                {
                                    // The numeric value is kept as the raw stored text; it is not
                                    // parsed here.
                                    subQuestion.NumberSelcted = selecetdAnswer.TextValue;
                                }
                                else if (item.AnswerType.ToLower() == "DateTime".ToLower())
                                {
                                    // Blank or whitespace text falls back to the current time.
                                    // Non-blank text that Convert.ToDateTime cannot parse throws,
                                    // and the whole load ends in the catch block.
                                    subQuestion.SelectedDate = !string.IsNullOrWhiteSpace(selecetdAnswer.TextValue) ? Convert.ToDateTime(selecetdAnswer.TextValue) : DateTime.Now;
                                }
                                else if (item.AnswerType.ToLower() == "timePicker".ToLower())
                                {
                                    // Null or unparsable text leaves TimeSelected unset.
                                    if (TimeSpan.TryParse(selecetdAnswer.TextValue, out TimeSpan parsedTime))
                                    {
                                        // TimeSpan.TryParse accepts forms such as "14:30" (14
                                        // hours 30 minutes) or "1.02:00:00" (1 day 2 hours).
                                        subQuestion.TimeSelected = parsedTime;
                                    }
                                }
                                else if (item.AnswerType.ToLower().Equals("AbuseSuspects".ToLower()) || item.AnswerType.ToLower().Equals("AbuseCategory".ToLower()) || item.AnswerType.ToLower().Equals("LocalAuthority".ToLower()) || item.AnswerType.ToLower().Equals("Dropdown".ToLower()))
                                {
                                    // The dropdown shows the matched answer's description. If no
                                    // answer matches the stored id, the value is null.
                                    subQuestion.TextValue = SelectedAnswer?.AnswerDescription;
                                }
                            }
                        }
                        else
                        {
                            // With no stored selection, every question type gets today's date as
                            // its picker default. A question that does have a selection but is not
                            // of type DateTime keeps whatever SelectedDate the conversion
                            // produced.
                            subQuestion.SelectedDate = DateTime.Now;
                        }
                        subQuestionDtos.Add(subQuestion);
                    }
                    SubQuestions = subQuestionDtos;
                }
                // This is read from the application-wide current audits model, not from
                // _genericAuditsModel. It runs even when the input list was empty, but is skipped
                // if an earlier step threw.
                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                LoggingManager.Exit(nameof(LoadSubQuestions), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Copies every listed property one-to-one with no conversion or defaulting. A null DTO
        /// throws on the first property access. Any new property added to both types must also be
        /// added here, or it will be silently dropped.
        /// </summary>
        private AuditInstanceDetailsModel ConvertAuditInstanceDtoToModel(AuditInstanceDetailsDto auditInstanceDetailsDto)
        {
            return new AuditInstanceDetailsModel
            {
                Id = auditInstanceDetailsDto.Id,
                AuditDate = auditInstanceDetailsDto.AuditDate,
                AuditedByEmployeeId = auditInstanceDetailsDto.AuditedByEmployeeId,
                AuditFunctionalityTypeDescription = auditInstanceDetailsDto.AuditFunctionalityTypeDescription,
                AuditInstanceRatingComment = auditInstanceDetailsDto.AuditInstanceRatingComment,
                AuditInstanceStatusId = auditInstanceDetailsDto.AuditInstanceStatusId,
                AuditInstanceStatusName = auditInstanceDetailsDto.AuditInstanceStatusName,
                AuditOutcomeStatusId = auditInstanceDetailsDto.AuditOutcomeStatusId,
                AuditOutcomeStatusName = auditInstanceDetailsDto.AuditOutcomeStatusName,
                CreatedDate = auditInstanceDetailsDto.CreatedDate,
                CreatedBy = auditInstanceDetailsDto.CreatedBy,
                SubmittedDate = auditInstanceDetailsDto.SubmittedDate,
                CreatedByEmployeeId = auditInstanceDetailsDto.CreatedByEmployeeId,
                EmployeeFullName = auditInstanceDetailsDto.EmployeeFullName,
                EmployeeId = auditInstanceDetailsDto.EmployeeId,
                Frequency = auditInstanceDetailsDto.Frequency,
                GenericAuditTypeId = auditInstanceDetailsDto.GenericAuditTypeId,
                GenericAuditTypeName = auditInstanceDetailsDto.GenericAuditTypeName,
                HomeId = auditInstanceDetailsDto.HomeId,
                HomeName = auditInstanceDetailsDto.HomeName,
                IsActive = auditInstanceDetailsDto.IsActive,
                IsEditable = auditInstanceDetailsDto.IsEditable,
                PdfType = auditInstanceDetailsDto.PdfType,
                RequiresResident = auditInstanceDetailsDto.RequiresResident,
                RequiresEmployee = auditInstanceDetailsDto.RequiresEmployee,
                ResidentId = auditInstanceDetailsDto.ResidentId,
                StateId = auditInstanceDetailsDto.StateId,
                StateKey = auditInstanceDetailsDto.StateKey,
                StateName = auditInstanceDetailsDto.StateName,
                AuditInstanceGuid = auditInstanceDetailsDto.AuditInstanceGuid,
                IsNewEmployee = auditInstanceDetailsDto.IsNewEmployee,
                AuditMonth = auditInstanceDetailsDto.AuditMonth,
                RequiresDate = auditInstanceDetailsDto.RequiresDate,
                IsAccessible = auditInstanceDetailsDto.IsAccessible
            };
        }
    }
}
