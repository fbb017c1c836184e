/*
 * Builds the question list for a generic audit screen from audit-instance details read through the
 * local lookup, flattening each question and its direct sub-questions into QuestionModel objects
 * that carry input-visibility flags, answer-slot colours and the stored answer. LoadAllQuestions
 * fetches the details, passes every question and sub-question through ConvertQuestionDtoToModel,
 * marks items without a ParentId as main questions and then replaces QuestionsList.
 * ConvertQuestionDtoToModel reads _instanceDetails.IsEditable, so that field must be set before a
 * load. The file also maps an audit-instance DTO to its model, shows an empty-value warning toast,
 * and sets the reopen-audit visibility from a submitted date and a permission check.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.ViewModel.Base;
using Plugin.Toasts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {

        /// <summary>
        /// Sets BusyCounter to 1 for the whole load and back to 0 on both the normal and the
        /// failing path. Exceptions are logged and swallowed, so an awaiting caller sees no error
        /// and QuestionsList keeps whatever it held before.
        /// </summary>
        public async System.Threading.Tasks.Task LoadAllQuestions()
        {
            try
            {
                LoggingManager.Enter("LoadAllQuestions", null);
                BusyCounter = 1;
                var auditInstanceDetailsDto = new AuditInstanceDetailsDto();
                // A null AuditInstanceGuid is replaced by the empty-GUID string so the Guid
                // constructor gets a parseable value; a non-null string that is not in GUID format
                // throws FormatException, which the catch below logs.
                var auditInsttaceidInput = _auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString();
                var auditInstanceGUID = new Guid(auditInsttaceidInput);
                // The lookup receives both the integer instance id and the GUID. The empty DTO
                // created just above is discarded and replaced by the returned one.
                auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceId, auditInstanceGUID);

                // Distinct relies on the equality defined by the question DTO type, so which
                // entries count as duplicates depends on that type. A null Questions collection
                // makes Distinct throw ArgumentNullException, which ends the load in the catch.
                var questionInstanceDetailsDtoList = auditInstanceDetailsDto.Questions.Distinct().ToList().ToList();

                // With no questions, QuestionsList is left as it was rather than cleared.
                if (questionInstanceDetailsDtoList.Count > 0)
                {
                    List<QuestionModel> Items = new List<QuestionModel>();
                    // Each converted question is added before its sub-questions, so the flat list
                    // keeps parent-then-children order, for example Q1, Q1a, Q1b, Q2.
                    foreach (var item in questionInstanceDetailsDtoList.Select(ConvertQuestionDtoToModel).ToList())
                    {
                        Items.Add(item);
                        if (item.SubQuestions != null)
                        {
                            // This false is overwritten below for any item whose ParentId has no
                            // value, so for top-level questions the final flag depends only on
                            // ParentId.
                            item.IsMainQuestionquestion = false;
                            // Sub-questions go through the same converter, but their own
                            // SubQuestions are not expanded, so only one level of nesting ends up
                            // in the flat list.
                            var subQuestionModels = item.SubQuestions.Select(ConvertQuestionDtoToModel).ToList();
                            Items.AddRange(subQuestionModels);
                        }
                    }

                    // Items without a ParentId are main questions; sub-question items with a
                    // ParentId keep whatever flag value they already carry.
                    var mainQuestions = Items.Where(x => !x.ParentId.HasValue);
                    mainQuestions?.ToList().ForEach(x => x.IsMainQuestionquestion = true);
                    // Distinct here uses QuestionModel equality. The whole list is assigned at
                    // once, after all items are built.
                    QuestionsList = Items.Distinct().ToList();
                }
                BusyCounter = 0;
                LoggingManager.Exit("LoadAllQuestions", null);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the DTO fields into a QuestionModel, then derives display flags from AnswerType
        /// and, when an answer is stored, colours the four answer slots and decides whether
        /// sub-questions show. AnswerType and Answers must be non-null, since ToLower and Count are
        /// called on them unconditionally. Unanswered questions get a red frame, the current date
        /// and empty text and number values.
        /// </summary>
        private QuestionModel ConvertQuestionDtoToModel(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            // Id is display text, for example custom id 12 gives "ID: 12". IsClearCommentBtnEnable
            // is true only when the comment is null or whitespace. Convert.ToInt32 maps a null
            // SectionId to 0. Every answer slot starts in the grey #D3D3D3, which the branches
            // below keep for unselected slots.
            var model = new QuestionModel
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
                IsClearCommentBtnEnable = string.IsNullOrWhiteSpace(questionInstanceDetailsDto.QuestionComment),
                SubQuestions = questionInstanceDetailsDto.SubQuestions,
                SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers,
                IsAccessible = questionInstanceDetailsDto.IsAccessible,
                AuditInstanceGuid = questionInstanceDetailsDto.AuditInstanceGuid,
                QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                ParentQuestionInstanceGuid = questionInstanceDetailsDto.ParentQuestionInstanceGuid,
                SectionId = Convert.ToInt32(questionInstanceDetailsDto.SectionId),
                DueDaysColor = "#d50000",
                AnswerOneColor = Color.FromHex("#D3D3D3"),
                AnswerTwoColor = Color.FromHex("#D3D3D3"),
                AnswerThreeColor = Color.FromHex("#D3D3D3"),
                AnswerFourColor = Color.FromHex("#D3D3D3"),
                IsEditEnable = _instanceDetails.IsEditable,
                FilesCount = questionInstanceDetailsDto.FilesCount
            };

            model.QuestionComment = questionInstanceDetailsDto.QuestionComment;
            // AnswerScores is copied only here, outside the initializer.
            model.AnswerScores = questionInstanceDetailsDto.AnswerScores;
            // Both sides are lowercased, so the type match is case-insensitive, for example
            // "dropdown" matches "Dropdown". These four list-style types feed a picker from
            // AbuseList.
            if (model.AnswerType.ToLower() == "AbuseSuspects".ToLower()
                 || model.AnswerType.ToLower() == "AbuseCategory".ToLower()
                 || model.AnswerType.ToLower() == "LocalAuthority".ToLower()
                 || model.AnswerType.ToLower() == "Dropdown".ToLower())
            {
                var answerList = new List<AnswerListDto>();
                foreach (var answer in model.Answers)
                {
                    var ans = new AnswerListDto()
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
                        ActionRecommended = answer.ActionRecommended,
                        SuggestedActionTitle = answer.SuggestedActionTitle,
                        SuggestedActionDescription = answer.SuggestedActionDescription,
                    };
                    answerList.Add(ans);
                }
                // Which copies Distinct removes depends on AnswerListDto equality; the remaining
                // entries keep the order of Answers.
                answerList = answerList.Distinct().ToList();
                // AbuseList holds only the descriptions, in the same order as the copied answers.
                model.AbuseList = answerList.Select(x => x.AnswerDescription).ToList();
            }

            // Each flag selects one input layout in the view. ActionlessYesNo turns on both this
            // flag and ActionLessYesNoStackVisibility, and the inverse variant shares the yes/no
            // layout. An AnswerType matching none of these names leaves every flag false.
            model.IsYesNoStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("YesNo".ToLower()) ||
                                              questionInstanceDetailsDto.AnswerType.ToLower().Equals("ActionlessYesNo".ToLower()) ||
                                              questionInstanceDetailsDto.AnswerType.ToLower().Equals("YesNoInverse".ToLower());
            model.IsYesNoNAStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("YesNoNA".ToLower())
                                             || questionInstanceDetailsDto.AnswerType.ToLower().Equals("YesNoNaInverse".ToLower());
            model.IsTextStackVisbility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("Text".ToLower())
                                         || questionInstanceDetailsDto.AnswerType.ToLower().Equals("TextEditor".ToLower());
            model.IsAmberStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("RadioRAG".ToLower());
            model.IsMetStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("pcCompliance".ToLower());
            model.DateTimeQuestionVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("DateTime".ToLower()) ||
                                               questionInstanceDetailsDto.AnswerType.ToLower().Equals("Date".ToLower());
            model.NumericQuestionStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("numericInput".ToLower());
            model.CompliantQuestionVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("Compliant".ToLower());
            model.AbuseTypeQuestionVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("AbuseSuspects".ToLower())
                                                || questionInstanceDetailsDto.AnswerType.ToLower().Equals("AbuseCategory".ToLower())
                                                || questionInstanceDetailsDto.AnswerType.ToLower().Equals("LocalAuthority".ToLower())
                                                || questionInstanceDetailsDto.AnswerType.ToLower().Equals("Dropdown".ToLower());
            model.TimeQuestionVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("timePicker".ToLower());
            model.ActionLessYesNoStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("ActionlessYesNo".ToLower());
            model.MultiAnswerTypeQuestionVisibility = questionInstanceDetailsDto.AnswerType.ToLower().Equals("MultiAnswer".ToLower());
            // A third answer means an N/A option exists: Yes, No, N/A gives 3 and sets the flag,
            // while plain Yes and No leave it at its default.
            if (model.Answers.Count() > 2)
            {
                model.IsNAAnswerVisible = true;
            }
            // Only the first stored selection is used. It is matched against Answers by AnswerId
            // to get its description; when no answer has that id, selectedAnswer is null and the
            // colour branches below change nothing, leaving all slots grey and the frame colour
            // unset.
            if (model.SelectedAnswers != null && model.SelectedAnswers.Any())
            {
                var selecetdAnswer = model.SelectedAnswers.FirstOrDefault();
                if (selecetdAnswer != null)
                {
                    var selectedAnswer = model.Answers.FirstOrDefault(x => x.AnswerId == selecetdAnswer.AnswerId);
                    // Descriptions are compared with exact case. Yes or Compliant lights slot one
                    // green and is the only choice here that shows sub-questions; No or Not
                    // Compliant lights slot two red; N/A lights slot three.
                    if (questionInstanceDetailsDto.AnswerType.ToLower() == "YesNo".ToLower()
                        || questionInstanceDetailsDto.AnswerType.ToLower() == "YesNoNA".ToLower()
                        || questionInstanceDetailsDto.AnswerType.ToLower() == "ActionlessYesNo".ToLower()
                        || questionInstanceDetailsDto.AnswerType.ToLower() == "Compliant".ToLower())
                    {
                        if ((selectedAnswer != null && selectedAnswer.AnswerDescription == "Yes") || (selectedAnswer != null && selectedAnswer.AnswerDescription == "Compliant"))
                        {
                            model.ShouldSubQuestionShow = true;
                            model.AnswerOneColor = Color.FromHex("#05c07c");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "No" || (selectedAnswer != null && selectedAnswer.AnswerDescription == "Not Compliant"))
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#d61317");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "N/A")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#f6f6f6");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "RadioRAG".ToLower())
                    {
                        // RadioRAG uses all four slots in order: Green, Amber, Red, then N/A in
                        // slot four. None of these choices sets ShouldSubQuestionShow.
                        if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Green")
                        {
                            model.AnswerOneColor = Color.FromHex("#05c07c");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Amber")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#ffbf00");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Red")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#d61317");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "N/A")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#add8e6");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "pcCompliance".ToLower())
                    {
                        // pcCompliance uses three slots: Fully met, Partially met, Not met. Any
                        // other description, N/A included, leaves all slots grey and the frame
                        // colour unset.
                        if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Fully met")
                        {
                            model.AnswerOneColor = Color.FromHex("#008000");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Partially met")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#ffbf00");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Not met")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#d61317");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "YesNoInverse".ToLower()
                             || questionInstanceDetailsDto.AnswerType.ToLower() == "YesNoNaInverse".ToLower())
                    {
                        // For inverse types the favourable answer is No: Yes lights slot one red,
                        // while No lights slot two green and is the only choice here that shows
                        // sub-questions.
                        if (selectedAnswer != null && selectedAnswer.AnswerDescription == "Yes")
                        {
                            model.AnswerOneColor = Color.FromHex("#d61317");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "No")
                        {
                            model.ShouldSubQuestionShow = true;
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#05c07c");
                            model.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (selectedAnswer != null && selectedAnswer.AnswerDescription == "N/A")
                        {
                            model.AnswerOneColor = Color.FromHex("#D3D3D3");
                            model.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            model.AnswerThreeColor = Color.FromHex("#05c07c");
                            model.AnswerFourColor = Color.FromHex("#D3D3D3");
                            model.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "Text".ToLower() || questionInstanceDetailsDto.AnswerType.ToLower() == "TextEditor".ToLower())
                    {
                        // Free-value types read TextValue from the stored selection itself, not
                        // from the matched entry in Answers, so they work even when no Answers
                        // entry has that id. Any stored value shows sub-questions.
                        model.ShouldSubQuestionShow = true;
                        model.TextValue = selecetdAnswer.TextValue;
                        model.BackgroundFrameColor = Color.Transparent;
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "numericInput".ToLower())
                    {
                        model.ShouldSubQuestionShow = true;
                        // The numeric answer stays a string; no parsing happens here.
                        model.NumberSelcted = selecetdAnswer.TextValue;
                        model.BackgroundFrameColor = Color.Transparent;
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "DateTime".ToLower() ||
                             questionInstanceDetailsDto.AnswerType.ToLower().Equals("Date".ToLower()))
                    {
                        // Dashes become slashes so both dd-MM-yyyy and dd/MM/yyyy parse against
                        // the fixed day-month-year pattern under the invariant culture. Any other
                        // layout throws; the catch then sets the current date and logs, so one bad
                        // value does not stop the load. A whitespace-only value leaves
                        // SelectedDate unset.
                        try
                        {
                            model.BackgroundFrameColor = Color.Transparent;
                            model.ShouldSubQuestionShow = true;
                            if (!string.IsNullOrWhiteSpace(selecetdAnswer.TextValue))
                            {
                                var dateValue = string.IsNullOrEmpty(selecetdAnswer.TextValue)
                                                ? selecetdAnswer.TextValue : selecetdAnswer.TextValue.Replace("-", "/");
                                model.SelectedDate = DateTime.ParseExact(dateValue, "dd/MM/yyyy",
                                                     System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception ex)
                        {
                            model.SelectedDate = DateTime.Now;
                            LoggingManager.Error(ex);
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "timePicker".ToLower())
                    {
                        // As with the other free-value types, any stored selection shows
                        // sub-questions, whether or not its time parses.
                        model.ShouldSubQuestionShow = true;
                        // A null or malformed time leaves TimeSelected unset, as for sub-questions,
                        // so one bad value does not abort the whole load.
                        if (TimeSpan.TryParse(selecetdAnswer.TextValue, out TimeSpan selectedTime))
                        {
                            model.TimeSelected = selectedTime;
                        }
                        model.BackgroundFrameColor = Color.Transparent;
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower().Equals("AbuseSuspects".ToLower())
                             || questionInstanceDetailsDto.AnswerType.ToLower().Equals("AbuseCategory".ToLower())
                             || questionInstanceDetailsDto.AnswerType.ToLower().Equals("LocalAuthority".ToLower())
                             || questionInstanceDetailsDto.AnswerType.ToLower().Equals("Dropdown".ToLower()))
                    {
                        // The null-conditional gives a null TextValue when no entry in Answers has
                        // the selected AnswerId.
                        model.ShouldSubQuestionShow = true;
                        model.TextValue = selectedAnswer?.AnswerDescription;
                        model.BackgroundFrameColor = Color.Transparent;
                    }
                }
            }
            else
            {
                // Runs when no selection is stored. The red frame marks the question as still
                // needing an answer, and the date, text and number get starting values for their
                // inputs.
                model.SelectedDate = DateTime.Now;
                model.TextValue = string.Empty;
                model.BackgroundFrameColor = Color.FromHex("#d61317");
                model.NumberSelcted = string.Empty;
            }
            // Runs after both branches, so MultiAnswer questions never keep the red unanswered
            // frame.
            if (model.MultiAnswerTypeQuestionVisibility)
            {
                model.BackgroundFrameColor = Color.Transparent;
            }
            return model;
        }

        /// <summary>
        /// Plain field-for-field copy with no conversion or defaults; a field added to the DTO
        /// stays unset on the model until it is added here. A null argument throws
        /// NullReferenceException.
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
                IsAccessible = auditInstanceDetailsDto.IsAccessible,
                AuditFromDate = auditInstanceDetailsDto.AuditFromDate,
                AuditToDate = auditInstanceDetailsDto.AuditToDate
            };
        }

        /// <summary>
        /// Resolves the toast service through DependencyService and shows a fixed warning about
        /// saving an empty value. The Notify result is awaited but not used, and any failure is
        /// logged rather than rethrown. Enter and Exit are logged under the name "ShowToaster".
        /// </summary>
        public async System.Threading.Tasks.Task ShowWarningToaster()
        {
            try
            {
                LoggingManager.Enter("ShowToaster", _currentPage);

                var notificator = DependencyService.Get<IToastNotificator>();
                var options = new NotificationOptions()
                {
                    Title = "Warning",
                    Description = "Empty value can not be saved !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                };
                var result = await notificator.Notify(options);

                LoggingManager.Exit("ShowToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and the visibility may change after they
        /// move on; the catch keeps exceptions from escaping. When AuditSubmittedDate is empty or
        /// whitespace, neither visibility flag is touched.
        /// </summary>
        private async void CheckForAuditreopenVisibiity()
        {
            try
            {
                LoggingManager.Enter("CheckForAuditreopenVisibiity", _currentPage);
                if (!string.IsNullOrWhiteSpace(AuditSubmittedDate))
                {
                    // Looks up the "ReOpenAudit" feature for the current user; only a submitted
                    // audit reaches this check.
                    var result = await PermissionsService.Instance.IsUserAccessableToTheFeature("ReOpenAudit");
                    if (result)
                    {
                        ReopenAuditVisibility = true;
                        // The shared view model on ApplicationContext gets the same value so views
                        // bound to either instance agree; if that reference is null, the exception
                        // comes after the local flag is set and is logged below.
                        ApplicationContext.GenericAuditViewModelViewModel.ReopenAuditVisibility = true;
                    }
                    else
                    {
                        ReopenAuditVisibility = false;
                        ApplicationContext.GenericAuditViewModelViewModel.ReopenAuditVisibility = false;
                    }
                }

                LoggingManager.Exit("CheckForAuditreopenVisibiity", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
