/*
 * Converts question DTOs from the audit service into the QuestionModel and GenericQuestionModel
 * objects the question screen binds to. From the DTO's AnswerType string it decides which answer
 * control is shown. From the first selected answer it decides which answer slot is colored or
 * which stored value is shown. It also shows short toast notifications and applies a resident
 * chosen from a picker. For the resident, the chosen name is looked up in the cached resident
 * list, the screen switches from selection to detail view, and the link is written to the local
 * audit rows and, when online, to the server. It reads view-model state such as _instanceDetails,
 * _auditInstance and _genericAuditsModel, and sets SectionsVisibility, QuestionsVisibility and the
 * resident display properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.Base;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Plugin.Toasts;
using static Xamarin.Essentials.Permissions;
using Evsavik.Services;
using Evsavik.Views.Base;
using IdentityModel.OidcClient;
using TEditor;
using ViewCell = Xamarin.Forms.ViewCell;

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Builds the model for a main question: copies the DTO fields, derives visibility flags
        /// from AnswerType, then uses the first selected answer to set slot colors or the stored
        /// value. AnswerType and Answers are used without null checks, so ToLower or Count throws
        /// on null. Only date parsing is caught here; any other exception leaves the method.
        /// </summary>
        private QuestionModel ConvertQuestionDtoToModel(
            QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            // Every question starts with the same due-date text and colors, the guidance and tip
            // flags on, and all four answer slots grey (#D3D3D3); the selected-answer branches
            // below recolor one slot. IsEditEnable copies the audit-level IsEditable, so all
            // questions of one audit share it. SectionId goes through Convert.ToInt32, so a null
            // section id becomes 0.
            var questionModel = new QuestionModel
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
                QuestionInstanceStatusDescription =
                    questionInstanceDetailsDto.QuestionInstanceStatusDescription,
                ParentId = questionInstanceDetailsDto.ParentId,
                HasComment = questionInstanceDetailsDto.HasComment,
                QuestionComment = questionInstanceDetailsDto.QuestionComment,
                IsClearCommentBtnEnable =
                    string.IsNullOrWhiteSpace(questionInstanceDetailsDto.QuestionComment),
                SubQuestions = questionInstanceDetailsDto.SubQuestions,
                SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers,
                IsAccessible = questionInstanceDetailsDto.IsAccessible,
                AuditInstanceGuid = questionInstanceDetailsDto.AuditInstanceGuid,
                QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                ParentQuestionInstanceGuid = questionInstanceDetailsDto.ParentQuestionInstanceGuid,
                SectionId = Convert.ToInt32(questionInstanceDetailsDto.SectionId),
                DueDays = "due today",
                DueDaysColor = "#d50000",
                PriorityLabelColor = "#eb8931",
                IsGuidanceAdded = true,
                IsReferedToQuestion = true,
                IsLeaveTip = true,
                AnswerOneColor = Color.FromHex("#D3D3D3"),
                AnswerTwoColor = Color.FromHex("#D3D3D3"),
                AnswerThreeColor = Color.FromHex("#D3D3D3"),
                AnswerFourColor = Color.FromHex("#D3D3D3"),
                IsEditEnable = _instanceDetails.IsEditable
            };
            questionModel.QuestionComment = questionInstanceDetailsDto.QuestionComment;
            questionModel.AnswerScores = questionInstanceDetailsDto.AnswerScores;
            // Dropdown-style types (AbuseSuspects, AbuseCategory, LocalAuthority, Dropdown) are
            // matched case-insensitively by lowercasing both sides, so "dropdown" or "DROPDOWN"
            // from the server also match. For these types the picker needs a plain list of
            // strings, which is built into AbuseList.
            if (questionModel.AnswerType.ToLower() == "AbuseSuspects".ToLower() ||
                questionModel.AnswerType.ToLower() == "AbuseCategory".ToLower() ||
                questionModel.AnswerType.ToLower() == "LocalAuthority".ToLower() ||
                questionModel.AnswerType.ToLower() == "Dropdown".ToLower())
            {
                // Each answer is copied field by field into a new AnswerListDto, and it is these
                // copies that go through Distinct.
                var newAnswersList = new List<AnswerListDto>();
                foreach (var answers in questionModel.Answers)
                {
                    var answersList = new AnswerListDto
                    {
                        TextValue = answers.TextValue,
                        AnswerDescription = answers.AnswerDescription,
                        Action = answers.Action,
                        ActionCreated = answers.ActionCreated,
                        ActionId = answers.ActionId,
                        AnswerId = answers.AnswerId,
                        AnswerSetId = answers.AnswerSetId,
                        Comment = answers.Comment,
                        HexColor = answers.HexColor,
                        IncorporateIntoHomeActionPlan = answers.IncorporateIntoHomeActionPlan,
                        PredefineActionCreation = answers.PredefineActionCreation,
                        ProduceAction = answers.ProduceAction,
                        QuestionInstanceId = answers.QuestionInstanceId,
                        QuestionScoreId = answers.QuestionScoreId,
                        QuestionTypeId = answers.QuestionTypeId,
                        ShowIncorporateIntoHomeActionPlan = answers.ShowIncorporateIntoHomeActionPlan,
                        ShowScore = answers.ShowScore,
                        ShowSubQuestion = answers.ShowSubQuestion,
                        Value = answers.Value,
                        ActionRecommended = answers.ActionRecommended,
                        SuggestedActionTitle = answers.SuggestedActionTitle,
                        SuggestedActionDescription = answers.SuggestedActionDescription
                    };
                    newAnswersList.Add(answersList);
                }
                // Distinct relies on AnswerListDto's own equality, so whether identical answers
                // collapse depends on how that type compares instances. AbuseList keeps the
                // descriptions in answer order; for example, answers Neglect then Physical give
                // ["Neglect", "Physical"].
                newAnswersList = newAnswersList.Distinct().ToList();
                questionModel.AbuseList = newAnswersList.Select(x => x.AnswerDescription)
                    .ToList();
            }

            // Each flag below turns on one answer control, and all comparisons ignore case. A type
            // can turn on more than one control: ActionlessYesNo matches here and again for
            // ActionLessYesNoStackVisibility. An AnswerType that matches none of the names leaves
            // every flag false and shows no answer control.
            questionModel.IsYesNoStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower()
                                                       .Equals("YesNo".ToLower()) ||
                                                   questionInstanceDetailsDto.AnswerType.ToLower()
                                                       .Equals("ActionlessYesNo".ToLower()) ||
                                                   questionInstanceDetailsDto.AnswerType.ToLower()
                                                       .Equals("YesNoInverse".ToLower());
            // YesNoNA and YesNoNaInverse use the three-button stack rather than the two-button
            // one.
            questionModel.IsYesNoNAStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower()
                                                         .Equals("YesNoNA".ToLower()) ||
                                                     questionInstanceDetailsDto.AnswerType
                                                         .ToLower()
                                                         .Equals("YesNoNaInverse".ToLower());
            // Text and TextEditor share one text stack; their value comes from the selected
            // answer's TextValue further down.
            questionModel.IsTextStackVisbility = questionInstanceDetailsDto.AnswerType.ToLower()
                                                     .Equals("Text".ToLower()) ||
                                                 questionInstanceDetailsDto.AnswerType.ToLower()
                                                     .Equals("TextEditor".ToLower());
            questionModel.IsAmberStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower()
                                                       .Equals("RadioRAG".ToLower());
            questionModel.IsMetStackVisibility = questionInstanceDetailsDto.AnswerType.ToLower()
                                                     .Equals("pcCompliance".ToLower());
            // Date and DateTime share one picker stack; its SelectedDate is set from the stored
            // text or defaulted to now below.
            questionModel.DateTimeQuestionVisibility = questionInstanceDetailsDto.AnswerType
                                                           .ToLower()
                                                           .Equals("DateTime".ToLower()) ||
                                                       questionInstanceDetailsDto.AnswerType
                                                           .ToLower()
                                                           .Equals("Date".ToLower());
            // numericInput gets its own stack; the stored number is placed in NumberSelcted below.
            questionModel.NumericQuestionStackVisibility = questionInstanceDetailsDto.AnswerType
                                                              .ToLower()
                                                              .Equals("numericInput".ToLower());
            questionModel.CompliantQuestionVisibility = questionInstanceDetailsDto.AnswerType
                                                            .ToLower()
                                                            .Equals("Compliant".ToLower());
            // These are the same four types that build AbuseList above. Keep both lists in step
            // when adding a type, or the picker would show without its AbuseList being built.
            questionModel.AbuseTypeQuestionVisibility = questionInstanceDetailsDto.AnswerType
                                                            .ToLower()
                                                            .Equals("AbuseSuspects".ToLower()) ||
                                                        questionInstanceDetailsDto.AnswerType
                                                            .ToLower()
                                                            .Equals("AbuseCategory".ToLower()) ||
                                                        questionInstanceDetailsDto.AnswerType
                                                            .ToLower()
                                                            .Equals("LocalAuthority".ToLower()) ||
                                                        questionInstanceDetailsDto.AnswerType
                                                            .ToLower()
                                                            .Equals("Dropdown".ToLower());
            questionModel.TimeQuestionVisibility = questionInstanceDetailsDto.AnswerType.ToLower()
                                                       .Equals("timePicker".ToLower());
            // Because ActionlessYesNo is also in the YesNo check above, both flags end up true for
            // it.
            questionModel.ActionLessYesNoStackVisibility = questionInstanceDetailsDto.AnswerType
                                                               .ToLower()
                                                               .Equals("ActionlessYesNo".ToLower());
            // MultiAnswer only gets its visibility flag here; no selected-answer branch below
            // handles it, so its slots stay grey.
            questionModel.MultiAnswerTypeQuestionVisibility =
                questionInstanceDetailsDto.AnswerType.ToLower()
                    .Equals("MultiAnswer".ToLower());

            // This sets the view-model-wide SectionsVisibility, not a per-question flag. This
            // method only ever turns it on, never off. Converting any question while the audit has
            // related sections keeps the section UI visible.
            if (_genericAuditsModel?.RelatedToSections != null)
            {
                if (_genericAuditsModel?.RelatedToSections?.Any() == true)
                {
                    SectionsVisibility = true;
                }
            }


            // Answers must be non-null here. For example, three answers such as Yes, No and N/A
            // turn on IsNAAnswerVisible, while two answers leave it at the model's default.
            if (questionModel.Answers.Count() > 2)
            {
                questionModel.IsNAAnswerVisible = true;
            }

            // Only the first selected answer is used, and any further selections are ignored. Its
            // AnswerId is matched against Answers to find the description that picks the color.
            // For text, number, date and time types, the selected answer's own TextValue is used
            // instead.
            if (questionModel.SelectedAnswers != null && questionModel.SelectedAnswers.Any())
            {
                var selecetdAnswer = questionModel.SelectedAnswers.FirstOrDefault();
                // If the first entry is null, neither this branch nor the else below runs, so
                // SelectedDate, TextValue and BackgroundFrameColor keep the model's defaults.
                if (selecetdAnswer != null)
                {
                    var answer =
                        questionModel.Answers.FirstOrDefault(x => x.AnswerId == selecetdAnswer.AnswerId);
                    // For these types, slot one is Yes or Compliant, slot two is No or Not
                    // Compliant, and slot three is N/A. A description matching none of them, or an
                    // AnswerId missing from Answers, leaves all slots grey and
                    // BackgroundFrameColor unset.
                    if (questionInstanceDetailsDto.AnswerType.ToLower() == "YesNo".ToLower() ||
                        questionInstanceDetailsDto.AnswerType.ToLower() == "YesNoNA".ToLower() ||
                        questionInstanceDetailsDto.AnswerType.ToLower() ==
                        "ActionlessYesNo".ToLower() ||
                        questionInstanceDetailsDto.AnswerType.ToLower() == "Compliant".ToLower())
                    {
                        // Descriptions are compared exactly and with case, unlike AnswerType, so
                        // "yes" would match no branch.
                        if ((answer != null && answer.AnswerDescription == "Yes") ||
                            (answer != null && answer.AnswerDescription == "Compliant"))
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#05c07c");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        else if ((answer != null && answer.AnswerDescription == "No") ||
                                 (answer != null && answer.AnswerDescription == "Not Compliant"))
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#ff0000");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            // A negative answer also turns the whole question frame red, not only
                            // its slot.
                            questionModel.BackgroundFrameColor = Color.Red;
                        }
                        else if (answer != null && answer.AnswerDescription == "N/A")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            // On these types N/A only lightens slot three to #f6f6f6 and keeps the
                            // frame transparent.
                            questionModel.AnswerThreeColor = Color.FromHex("#f6f6f6");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "RadioRAG".ToLower())
                    {
                        // RadioRAG maps Green, Amber, Red and N/A to slots one to four in that
                        // order; only Red turns the frame red.
                        if (answer != null && answer.AnswerDescription == "Green")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#05c07c");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (answer != null && answer.AnswerDescription == "Amber")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#ffbf00");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (answer != null && answer.AnswerDescription == "Red")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#ff0000");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Red;
                        }
                        else if (answer != null && answer.AnswerDescription == "N/A")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#add8e6");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                    }

                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "pcCompliance".ToLower())
                    {
                        // pcCompliance has no N/A case, so any other description leaves the slots
                        // grey and the frame color unset.
                        if (answer != null && answer.AnswerDescription == "Fully met")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#008000");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (answer != null && answer.AnswerDescription == "Partially met")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#ffbf00");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (answer != null && answer.AnswerDescription == "Not met")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#ff0000");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Red;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() ==
                             "YesNoInverse".ToLower() ||
                             questionInstanceDetailsDto.AnswerType.ToLower() ==
                             "YesNoNaInverse".ToLower())
                    {
                        // The inverse types swap meaning. Yes is the adverse answer, shown red in
                        // slot one with a red frame. No is green in slot two, and N/A is green in
                        // slot three.
                        if (answer != null && answer.AnswerDescription == "Yes")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#ff0000");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Red;
                        }
                        else if (answer != null && answer.AnswerDescription == "No")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#05c07c");
                            questionModel.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (answer != null && answer.AnswerDescription == "N/A")
                        {
                            questionModel.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionModel.AnswerThreeColor = Color.FromHex("#05c07c");
                            questionModel.AnswerFourColor = Color.FromHex("#D3D3D3");
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "Text".ToLower() ||
                             questionInstanceDetailsDto.AnswerType.ToLower() ==
                             "TextEditor".ToLower())
                    {
                        // Free text lives in the selected answer's TextValue rather than in an
                        // Answers entry, so a null answer does not matter on this path.
                        questionModel.TextValue = selecetdAnswer.TextValue;
                        questionModel.BackgroundFrameColor = Color.Transparent;
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() ==
                             "numericInput".ToLower())
                    {
                        // The number is kept as the stored string and is not parsed here.
                        questionModel.NumberSelcted = selecetdAnswer.TextValue;
                        questionModel.BackgroundFrameColor = Color.Transparent;
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "DateTime".ToLower() ||
                             questionInstanceDetailsDto.AnswerType.ToLower() == "Date".ToLower())
                    {
                        try
                        {
                            // Convert.ToDateTime parses with the device's current culture, so the
                            // same stored text can read differently under other regional settings.
                            // Blank text defaults to now.
                            questionModel.SelectedDate = questionModel.SelectedDate =
                                !string.IsNullOrWhiteSpace(selecetdAnswer.TextValue)
                                    ? Convert.ToDateTime(selecetdAnswer.TextValue)
                                    : DateTime.Now;
                            questionModel.BackgroundFrameColor = Color.Transparent;
                        }
                        catch (Exception et)
                        {
                            // Text that cannot be parsed falls back to now and is logged; this
                            // path leaves the frame color unset.
                            questionModel.SelectedDate = DateTime.Now;
                            LoggingManager.Error(et);
                        }
                    }

                    else if (questionInstanceDetailsDto.AnswerType.ToLower() == "timePicker".ToLower())
                    {
                        // Stored times are in TimeSpan format, for example "14:30:00"; a null or
                        // other value leaves TimeSelected unset.
                        if (TimeSpan.TryParse(selecetdAnswer.TextValue, out TimeSpan selectedTime))
                        {
                            questionModel.TimeSelected = selectedTime;
                        }
                        questionModel.BackgroundFrameColor = Color.Transparent;
                    }
                    else if (questionInstanceDetailsDto.AnswerType.ToLower()
                                 .Equals("AbuseSuspects".ToLower()) ||
                             questionInstanceDetailsDto.AnswerType.ToLower()
                                 .Equals("AbuseCategory".ToLower()) ||
                             questionInstanceDetailsDto.AnswerType.ToLower()
                                 .Equals("LocalAuthority".ToLower()) ||
                             questionInstanceDetailsDto.AnswerType.ToLower().Equals("Dropdown".ToLower()))
                    {
                        // Here answer must be non-null: the selected AnswerId has to be in
                        // Answers, or this line throws and the exception leaves the method. The
                        // picker shows the description, which matches an entry in AbuseList.
                        questionModel.TextValue = answer.AnswerDescription;
                        questionModel.BackgroundFrameColor = Color.Transparent;
                    }
                }
            }
            else
            {
                // With no selected answers, the question shows an empty text value and today's
                // date, while the answer slots stay grey from the initializer.
                questionModel.SelectedDate = DateTime.Now;
                questionModel.TextValue = string.Empty;
                questionModel.BackgroundFrameColor = Color.Transparent;
            }
            return questionModel;
        }

        /// <summary>
        /// A lighter mapping for sub-questions that copies identity, question text, answers,
        /// selections and scores only. No visibility flags, slot colors, edit flag, IsAccessible or
        /// SectionId are derived, so those keep the QuestionModel defaults.
        /// </summary>
        private QuestionModel ConvertQuestionDtoToSubQuestionModel(
            QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            var questionModel = new QuestionModel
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
                QuestionInstanceStatusDescription =
                    questionInstanceDetailsDto.QuestionInstanceStatusDescription,
                ParentId = questionInstanceDetailsDto.ParentId,
                HasComment = questionInstanceDetailsDto.HasComment,
                QuestionComment = questionInstanceDetailsDto.QuestionComment,
                SubQuestions = questionInstanceDetailsDto.SubQuestions,
                SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers,
                AuditInstanceGuid = questionInstanceDetailsDto.AuditInstanceGuid,
                QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                ParentQuestionInstanceGuid = questionInstanceDetailsDto.ParentQuestionInstanceGuid,
                AnswerScores = questionInstanceDetailsDto.AnswerScores
            };
            return questionModel;
        }


        /// <summary>
        /// Shows a success toast after an answer update, timed one second from now. The notificator
        /// comes from DependencyService, so a platform implementation must be registered. Any
        /// failure, including a missing implementation, is logged and swallowed so the caller
        /// carries on.
        /// </summary>
        public async Task ShowToaster()
        {
            try
            {
                LoggingManager.Enter("ShowToaster", _currentPage);
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
                {
                    Title = "Success",
                    Description = "Answer Sucessfully Updated !",
                    DelayUntil = new DateTime?(DateTime.Now.AddSeconds(1.0))
                });
                LoggingManager.Exit("ShowToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Same pattern as ShowToaster with a save message; its log entry and exit are written
        /// under the label ShowAuditorToaster.
        /// </summary>
        public async Task SaveToaster()
        {
            try
            {
                LoggingManager.Enter("ShowAuditorToaster", _currentPage);
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions()
                {
                    Title = "Success",
                    Description = "Sucessfully Saved !",
                    DelayUntil = new DateTime?(DateTime.Now.AddSeconds(1.0))
                });
                LoggingManager.Exit("ShowAuditorToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Error toast for an email attempt made without a distribution list; like the other
        /// toasts, it never throws to the caller.
        /// </summary>
        public async Task ShowEmailError()
        {
            try
            {
                LoggingManager.Enter("ShowEmailError", _currentPage);
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions()
                {
                    Title = "Error",
                    Description = "Audit unsuccessfully emailed. Please set distribution list.",
                    DelayUntil = new DateTime?(DateTime.Now.AddSeconds(1.0))
                });
                LoggingManager.Exit("ShowEmailError", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Applies the resident chosen in the picker. A null selection and the "Add new " +
        /// ResidentLabelString entry are ignored. Otherwise the picker is hidden, the resident's
        /// details are shown, and the link is saved locally and, when online, on the server. Only
        /// after that are the questions made visible. All exceptions are logged and swallowed, so
        /// the display may already have switched when saving fails.
        /// </summary>
        public async Task SelectResidentCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectResidentCommandHandler", _currentPage);
                if (SelectedResident != null && SelectedResident != "Add new " + ResidentLabelString)
                {
                    NewResidentVisibility = false;
                    // SelectedResident is a display name, so with duplicate names the first
                    // resident in _residentsListCopy is taken. If no resident has the name, this
                    // is null and the next line throws into the catch below.
                    var selectedResidentDetails =
                        _residentsListCopy.FirstOrDefault(x => x.Name == SelectedResident);
                    ResidentNameText = selectedResidentDetails.Name;
                    ResidentTypeText = selectedResidentDetails.ResidentTypeName;
                    // The date of birth is shown day-month-year, so 5 March 1950 becomes
                    // "05-03-1950"; a null date gives null text.
                    DateOfBirthText =
                        selectedResidentDetails.DateOfBirth?.ToString("dd-MM-yyyy");
                    IsResidentDetailsVisibility = true;
                    IsResidentSelectionEnabled = false;
                    IsSelectResidentVisibility = false;
                    ResidentSelectionVisibility = false;
                    // Same lookup by the same name, so this yields the same resident as
                    // selectedResidentDetails.
                    var selectedResident =
                        _residentsListCopy.FirstOrDefault(x => x.Name == SelectedResident);
                    // AuditInstanceId falls back to 0 when _auditInstance is null.
                    var residentDto = new SaveAuditInstanceResidentDto
                    {
                        AuditInstanceId = _auditInstance?.AuditInstanceId ?? 0,
                        ResidentId = selectedResident.Id
                    };

                    // Both local tables are keyed by the audit GUID. Without one nothing is saved,
                    // and QuestionsVisibility keeps its previous value.
                    if (_auditInstance.AuditInstanceGuid != null)
                    {
                        // Both rows are expected to exist; if either is missing, an assignment
                        // below throws before anything is written.
                        var auditInstanceDetailsInLocal = await LocalDatabaseService
                            .Instance.GenericAuditInstanceDetailsTable.Where(x =>
                                x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                            .FirstOrDefaultAsync();
                        var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance
                            .GenericAuditInstanceOverViewTable.Where(x =>
                                x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                            .FirstOrDefaultAsync();
                        auditInstanceDetailsInLocal.ResidentId = selectedResident.Id;

                        // For audits that require a resident, choosing one moves the details row's
                        // status and state to In Progress and updates the overview row's display
                        // status to match.
                        if (_instanceDetails.RequiresResident)
                        {
                            auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                            auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                            auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                            auditInstanceDetailsInLocal.StateName = "In Progress";
                            auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                        }

                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            // The server save runs as a task that is awaited before the local
                            // updates below; if it fails, the overview row is flagged as updated
                            // so the resident link can be sent to the server later.
                            var t = Task.Run(async () =>
                            {
                                // A zero _instanceDetails.Id skips the server call and returns an
                                // empty string. That value is not null, so the overview row is not
                                // flagged for a later sync in this case.
                                if (_instanceDetails.Id != 0)
                                {
                                    return await GenericAuditService.Instance.SaveResidentToAuditInstance(
                                        residentDto);
                                }
                                return string.Empty;
                            });
                            try
                            {
                                // Only a null result counts as a failed save; any string,
                                // including an empty one, leaves IsAuditInstanceUpdated as it was
                                // loaded.
                                if (await t == null)
                                {
                                    auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                                }
                            }
                            catch (Exception saveEx)
                            {
                                LoggingManager.Error(saveEx);
                                auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                            }
                        }
                        else
                        {
                            // When offline the overview row is flagged as updated, so the resident
                            // link can be sent to the server later; when online the flag is set
                            // only if the server save fails.
                            auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                        }
                        // Both rows are written after the flag is decided, so the flag is
                        // persisted together with the resident id and the status change.
                        await LocalDatabaseService.Instance.UpdateAsync(
                            auditInstanceDetailsInLocal);
                        await LocalDatabaseService.Instance.UpdateAsync(
                            auditInstanceOverViewDetailsInlocal);
                        // The questions become visible only after both local writes succeed.
                        QuestionsVisibility = true;
                    }

                }
                LoggingManager.Exit("SelectResidentCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps a pending question DTO to the GenericQuestionModel used for action handling.
        /// SelectedAnswers must be non-null with at least one entry, because IsActionRecommended
        /// reads element 0 and an empty list throws ArgumentOutOfRangeException. A null first entry
        /// or a null ActionRecommended gives false through Convert.ToBoolean.
        /// </summary>
        public GenericQuestionModel ConvertPendingQuestionDtoToModel(
            GenericQuestionDto pendingQuestionDto)
        {
            // Action options show only when no action is suggested, so IsActionSuggested true
            // hides them. The answer stack starts hidden, and the edit button takes the view
            // model's IsEditEnable at conversion time. The suggested title and description labels
            // show only when their text is not blank.
            var question = new GenericQuestionModel
            {
                Id = pendingQuestionDto.Id,
                QuestionInstanceCustomId = pendingQuestionDto.QuestionInstanceCustomId,
                AnswerTypeDescription = pendingQuestionDto.AnswerTypeDescription,
                AuditInstanceId = pendingQuestionDto.AuditInstanceId,
                QuestionTypeId = pendingQuestionDto.QuestionTypeId,
                QuestionHeading = pendingQuestionDto.QuestionHeading,
                Question = pendingQuestionDto.Question,
                IsAnswerRequired = pendingQuestionDto.IsAnswerRequired,
                QuestionInstanceStatusId = pendingQuestionDto.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription =
                    pendingQuestionDto.QuestionInstanceStatusDescription,
                ParentId = pendingQuestionDto.ParentId,
                HasComment = pendingQuestionDto.HasComment,
                QuestionComment = pendingQuestionDto.QuestionComment,
                InfectionControlQuestionTypeId = pendingQuestionDto.InfectionControlQuestionTypeId,
                RequiresDateAudited = pendingQuestionDto.RequiresDateAudited,
                AuditedDate = pendingQuestionDto.AuditedDate,
                DefinitionOrTerms = pendingQuestionDto.DefinitionOrTerms,
                MattressTypeName = pendingQuestionDto.MattressTypeName,
                SelectedMattressTypeId = pendingQuestionDto.SelectedMattressTypeId,
                Answers = pendingQuestionDto.Answers,
                SubQuestions = pendingQuestionDto.SubQuestions,
                SelectedAnswers = pendingQuestionDto.SelectedAnswers,
                ActionOptionsVisibility = !pendingQuestionDto.IsActionSuggested,
                ActionAnswersStackVisibility = false,
                EditActionBtnVisibility = IsEditEnable,
                QuestionInstanceGuid = pendingQuestionDto.QuestionInstanceGuid,
                AuditInstanceGild = pendingQuestionDto.AuditInstanceGild,
                IsActionRecommended =
                    Convert.ToBoolean(pendingQuestionDto.SelectedAnswers.ToList()[0]
                        ?.ActionRecommended),
                IsActionSuggested = pendingQuestionDto.IsActionSuggested,
                SuggestedActionTitle = pendingQuestionDto.SuggestedActionTitle,
                SuggestedActoionDescription = pendingQuestionDto.SuggestedActoionDescription,
                SuggestedActionTitleVisibility =
                    !string.IsNullOrWhiteSpace(pendingQuestionDto.SuggestedActionTitle),
                SuggestedActionDescriptionVisibility =
                    !string.IsNullOrWhiteSpace(pendingQuestionDto.SuggestedActoionDescription),
                CreateActionButtonEnable = true,
            };

            return question;
        }
    }
}
