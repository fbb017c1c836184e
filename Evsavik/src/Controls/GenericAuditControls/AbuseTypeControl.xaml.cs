/*
 * A single audit question, bound to a QuestionModel, is shown here, and this code handles its
 * events: choosing an answer in a Picker, saving free text or a comment, and opening pages for
 * sub-questions, references and attachments. The save handlers copy the bound question into a
 * QuestionInstanceDetailsDto and send it through GenericAuditService.Instance.SaveAnswer. They
 * then refresh section and submit state on the shared
 * ApplicationContext.GenericAuditViewModelViewModel. Some handlers also copy the chosen answers
 * into the matching QuestionsList entry, found by QuestionInstanceGuid when set and by
 * QuestionInstanceId otherwise. Every handler logs and swallows its exceptions.
 */
using System;
using System.Linq;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbuseTypeControl : ContentView
    {
        /// <summary>
        /// Page stack given by the creator of the control; the sub-question, reference and
        /// attachment handlers push new pages onto it. It is stored as passed, with no check.
        /// </summary>
        Xamarin.Forms.INavigation navigation;

        public AbuseTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            InitializeComponent();
            // Child views inherit this context, so each handler reads the question back from
            // sender.BindingContext rather than from a field.
            BindingContext = questionModel;
            this.navigation = navigation;
           }


        /// <summary>
        /// The sub-questions come from the view model's QuestionsList entry, not from the tapped
        /// model. The entry is matched by Guid when the Guid is non-blank and present in the list;
        /// otherwise it is matched by id. So Guid "abc" missing from the list with id 42 still
        /// finds the entry with id 42. They are loaded into the view model before the page is
        /// pushed, so the new page can read them. With no sub-questions nothing is pushed.
        /// </summary>
        private void NavigateToSubQuestions(object sender, EventArgs e)
        {
            try
            {
                Image btnSender = (Image)sender;

                QuestionModel questionEntity = btnSender.BindingContext as QuestionModel;

                // This is set before the lookup, so it changes even when no page opens.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;
                if (!String.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid) != null)
                {
                    var subQuestions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)?.SubQuestions;
                    if (subQuestions != null && subQuestions.ToList().Count > 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        // The push is not awaited, so the handler returns before the page appears.
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
                else
                {
                    var subQuestions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)?.SubQuestions;
                    if (subQuestions != null && subQuestions.ToList().Count > 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Focus is dropped at once, and the highlight background is cleared only when the question
        /// has at least one answer.
        /// </summary>
        void OnAbuseTextBoxFocused(object sender, FocusEventArgs e)
        {
            try
            {
                // The inner try is needed because the queued lambda runs later, outside the outer
                // try, so its errors would not reach the outer catch.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        QuestionModel questionEntity = ((Entry)sender).BindingContext as QuestionModel;
                        ((Entry)sender).Unfocus();
                        if (questionEntity != null && questionEntity.Answers.ToList().Count > 0)
                        {
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the reference page with the question plus the view model's full question and
        /// section lists. For a question the user cannot access, a message is shown and the early
        /// return skips the exit log.
        /// </summary>
        async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ReferToQuestionClicked), "AuditQuestionsControlView");

                var btnSender = (Label)sender;
                var questionEntity = btnSender.BindingContext as QuestionModel;

                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new Evsavik.Views.Audit.AddReferenceView(questionEntity, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit,ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections, false));

                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    return;
                }

                LoggingManager.Exit(nameof(ReferToQuestionClicked), "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This only raises the shared comment-changed flag. There is no await, so it runs
        /// synchronously despite being async.
        /// </summary>
        async void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            ApplicationContext.IsCommentChanged = true;
        }
        /// <summary>
        /// Same access rule as the reference handler, but opens the guidance page with only the
        /// question.
        /// </summary>
        async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ManageAttachmentClicked), "AuditQuestionsControlView");

                var btnSender = (Label)sender;
                var questionEntity = btnSender.BindingContext as QuestionModel;
                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new Evsavik.Views.Audit.AddGuidanceView(questionEntity, false));

                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    return;
                }


                LoggingManager.Exit(nameof(ManageAttachmentClicked), "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores the question's TextValue in its free-text answer, the first answer whose
        /// AnswerDescription is blank, and saves it. When online and the audit has a nonzero id, it
        /// then recomputes submit state. Last, it passes the text to SaveTextCommandHandler. An
        /// inaccessible question returns before that call.
        /// </summary>
        private async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(SaveTextClicked), "AuditQuestionsControlView");

                var btnSender = (Button)sender;
                QuestionModel questionEntity = btnSender.BindingContext as QuestionModel;

                    System.Collections.Generic.List<AnswerListDto> answers = new System.Collections.Generic.List<AnswerListDto>();
                    if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // For answers described "Yes", "No" and "", the third one receives the
                        // typed text and becomes the only selected answer.
                        var currentlySelectedAnswer = questionEntity.Answers.FirstOrDefault(x => String.IsNullOrWhiteSpace(x.AnswerDescription));

                        if (currentlySelectedAnswer != null)
                        {
                            currentlySelectedAnswer.TextValue = questionEntity.TextValue;
                            answers = new System.Collections.Generic.List<AnswerListDto> { currentlySelectedAnswer };

                            // Answers keeps the full list, while SelectedAnswers carries just the
                            // one-item list built above.
                            QuestionInstanceDetailsDto input = new QuestionInstanceDetailsDto()
                            {
                                Answers = questionEntity.Answers,
                                AnswerType = questionEntity.AnswerType,
                                AnswerTypeDescription = questionEntity.AnswerTypeDescription,
                                AuditInstanceId = questionEntity.AuditInstanceId,
                                DefinitionOrTerms = questionEntity.DefinitionOrTerms,
                                Id = questionEntity.QuestionInstanceId,
                                IsAnswerRequired = questionEntity.IsAnswerRequired,
                                Question = questionEntity.Question,
                                QuestionComment = questionEntity.QuestionComment,
                                QuestionHeading = questionEntity.QuestionHeading,
                                QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId,
                                QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription,
                                QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId,
                                QuestionTypeId = questionEntity.QuestionTypeId,
                                ParentId = questionEntity.ParentId,
                                SelectedAnswers = answers,
                                SubQuestions = questionEntity.SubQuestions,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores

                            };
                            // The Guid takes precedence over the id. With no Guid and id 0 the
                            // list is left alone, but the answer is still saved.
                            if (questionEntity.QuestionInstanceGuid != null)
                            {
                                var question = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault();
                                // The list entry and the DTO share the same answers list instance.
                                question.SelectedAnswers = answers;
                            }
                            else if (questionEntity.QuestionInstanceId != 0)
                            {
                                var question = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault();
                                question.SelectedAnswers = answers;
                            }
                            await GenericAuditService.Instance.SaveAnswer(input);
                            // A SectionId of 0 means no section check.
                            if (questionEntity.SectionId != 0)
                            {
                                await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                            }
                        }
                        // Offline, or for an audit id of 0, IsSubmitEnabled keeps its earlier
                        // value.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                        }
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }

                }
                // This runs for any non-null accessible question, even when no blank-description
                // answer existed and nothing was saved.
                if (questionEntity != null)
                {
                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                LoggingManager.Exit(nameof(SaveTextClicked), "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // Resets the shared counter to 0 after a failure partway through, so the view
                // model does not keep a leftover nonzero count.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;

                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Runs when comment editing finishes. It shows the cancel-comment control, then saves the
        /// question with its SelectedAnswers unchanged; the new text travels in QuestionComment.
        /// The comment is then passed to SaveTextCommandHandler. The exit log is written only
        /// inside the non-null branch.
        /// </summary>
        private async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnDoneClicked), "AuditQuestionsControlView");

                var btnSender = (Editor)sender;
                QuestionModel questionEntity = btnSender.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {

                        // Set before the access check result matters for saving, so the control
                        // appears even if the save below fails.
                        questionEntity.CancelCommentVisibility = true;
                        QuestionInstanceDetailsDto input = new QuestionInstanceDetailsDto()
                        {
                            Answers = questionEntity.Answers,
                            AnswerType = questionEntity.AnswerType,
                            AnswerTypeDescription = questionEntity.AnswerTypeDescription,
                            AuditInstanceId = questionEntity.AuditInstanceId,
                            DefinitionOrTerms = questionEntity.DefinitionOrTerms,
                            Id = questionEntity.QuestionInstanceId,
                            IsAnswerRequired = questionEntity.IsAnswerRequired,
                            Question = questionEntity.Question,
                            QuestionComment = questionEntity.QuestionComment,
                            QuestionHeading = questionEntity.QuestionHeading,
                            QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId,
                            QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription,
                            QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId,
                            QuestionTypeId = questionEntity.QuestionTypeId,
                            ParentId = questionEntity.ParentId,
                            SelectedAnswers = questionEntity.SelectedAnswers,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores=questionEntity.AnswerScores


                    };

                        // The save is awaited before the view model handler runs, so a failed save
                        // skips that handler and goes to the catch.
                        await GenericAuditService.Instance.SaveAnswer(input);
                        ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);

                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                    }
                    LoggingManager.Exit(nameof(OnDoneClicked), "AuditQuestionsControlView");

                }
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs on a focus event of the Picker. It treats the picked text as the answer: it clears
        /// the highlight, sets TextValue and makes the matching answer the only selection. It then
        /// updates the list entry, saves, loads any sub-questions, checks section completion,
        /// recomputes submit state and shows a toast.
        /// </summary>
        private async void OnAbuseSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnAbuseSelected), "AuditQuestionsControlView");

                System.Collections.Generic.List<AnswerListDto> answers;
                // Errors inside the inner block are logged here and execution continues to the
                // exit log. The outer catch, with its BusyCounter reset, handles only failures
                // outside this block.
                try
                {
                    Picker btnSender = (Picker)sender;
                    // A blank selection returns at once, which also skips the exit log.
                    if (string.IsNullOrEmpty(btnSender.SelectedItem?.ToString()))
                    {
                        return;
                    }
                    answers = new System.Collections.Generic.List<AnswerListDto>();
                    QuestionModel questionEntity = btnSender.BindingContext as QuestionModel;
                    if (questionEntity != null)
                    {
                        if (questionEntity.IsAccessible)
                        {
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                            questionEntity.TextValue = ((Picker)sender).SelectedItem.ToString();
                            // The answer is matched by exact description text. If no description
                            // equals the picked text, the list below holds a single null element.
                            var currentlySelectedAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == btnSender.SelectedItem.ToString());
                            answers = new System.Collections.Generic.List<AnswerListDto> { currentlySelectedAnswer };
                            // This lookup runs even without a Guid, but the condition below stops
                            // any update in that case.
                            var question = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault();

                            if (question != null && questionEntity.QuestionInstanceGuid != null)
                                question.SelectedAnswers = answers;
                            QuestionInstanceDetailsDto input = new QuestionInstanceDetailsDto()
                            {
                                Answers = questionEntity.Answers,
                                AnswerType = questionEntity.AnswerType,
                                AnswerTypeDescription = questionEntity.AnswerTypeDescription,
                                AuditInstanceId = questionEntity.AuditInstanceId,
                                DefinitionOrTerms = questionEntity.DefinitionOrTerms,
                                Id = questionEntity.QuestionInstanceId,
                                IsAnswerRequired = questionEntity.IsAnswerRequired,
                                Question = questionEntity.Question,
                                QuestionComment = questionEntity.QuestionComment,
                                QuestionHeading = questionEntity.QuestionHeading,
                                QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId,
                                QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription,
                                QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId,
                                QuestionTypeId = questionEntity.QuestionTypeId,
                                ParentId = questionEntity.ParentId,
                                SelectedAnswers = answers,
                                SubQuestions = questionEntity.SubQuestions,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores
                            };
                            // Repeats the Guid update above. The id branch covers questions that
                            // have no Guid yet, matched only when the id is nonzero.
                            if (questionEntity.QuestionInstanceGuid != null)
                            {
                                var questionsss = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault();
                                if (questionsss != null)
                                    questionsss.SelectedAnswers = answers;
                            }
                            else if (questionEntity.QuestionInstanceId != 0)
                            {
                                var questionsss = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault();
                                questionsss.SelectedAnswers = answers;
                            }

                            await GenericAuditService.Instance.SaveAnswer(input);
                            // Sub-questions are loaded into the view model after the save, with no
                            // navigation.
                            if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                            }

                            if (questionEntity.SectionId != 0)
                            {
                                await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                            }
                            // Unlike the free-text save, this recompute has no network or audit id
                            // check.
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                            // The toast comes last, after the save and the state checks have all
                            // finished.
                            await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();

                        }
                        else
                        {
                            await Helper.InformUser("You don't have access to this question");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
                LoggingManager.Exit(nameof(OnAbuseSelected), "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Focusing the notes editor marks comments as changed only for accessible questions.
        /// Otherwise it shows a message but leaves focus in the editor.
        /// </summary>
        async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var questionEntity = ((Editor)sender).BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        ApplicationContext.IsCommentChanged = true;
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

    }
}
