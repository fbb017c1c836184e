/*
 * Hosts one text-answer audit question in Xamarin.Forms, bound to the QuestionModel given at
 * construction. Each handler first reads the model from the sender's BindingContext and checks
 * IsAccessible; when access is denied, it shows the user a message instead. The save handlers
 * build a QuestionInstanceDetailsDto from the model, await
 * GenericAuditService.Instance.SaveAnswer, and then update the shared
 * ApplicationContext.GenericAuditViewModelViewModel (its QuestionsList, section completion,
 * IsSubmitEnabled and SaveTextCommandHandler). The link handlers push reference and guidance pages
 * on the navigation passed in by the caller, and the focus and text-change handlers set the shared
 * ApplicationContext.IsCommentChanged flag and enable or disable the editors.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Views.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextTypeControl : ContentView
    {
        /// <summary>
        /// The navigation stack supplied by the caller, used by the reference and attachment
        /// handlers to push pages instead of this view's own Navigation property.
        /// </summary>
        Xamarin.Forms.INavigation navigation;
        /// <summary>
        /// InitializeComponent runs first so the XAML elements exist before the model is set as
        /// BindingContext and their bindings resolve against it.
        /// </summary>
        public TextTypeControl(QuestionModel questionModel,Xamarin.Forms.INavigation navigation)
        {
            
            InitializeComponent();
            BindingContext = questionModel;
            this.navigation = navigation;
        }

        /// <summary>
        /// Saves the question with the model's existing SelectedAnswers, then hands QuestionComment
        /// to the view model. The direct cast to Editor throws if another element raises this
        /// event, and that exception lands in the catch below.
        /// </summary>
        private async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
                Editor btn = (Editor)sender;
                var questionEntity = btn.BindingContext as QuestionModel;
                if (questionEntity != null)
                {

                    if (questionEntity.IsAccessible)
                    {
                        // This flag is set before the save starts, so it stays set even if
                        // SaveAnswer throws.
                        questionEntity.CancelCommentVisibility = true;
                        // The model's QuestionInstanceId is sent as the DTO's Id, while its guid
                        // fields are copied as they are.
                        var item = new QuestionInstanceDetailsDto()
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
                            AnswerScores = questionEntity.AnswerScores,
                        };
                        // Awaiting the save first means SaveTextCommandHandler only runs once
                        // SaveAnswer has completed without throwing.
                        await GenericAuditService.Instance.SaveAnswer(item);
                        ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                    }
                    // The exit entry is logged only when the sender's BindingContext held a
                    // QuestionModel, and not when an exception was thrown.
                    LoggingManager.Exit("OnDoneClicked", "AuditQuestionsControlView");
                }

            }
            catch (Exception ex)
            {
                // After any failure in the save or the view model call, the shared BusyCounter is
                // reset to 0 before the error is logged.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens AddReferenceView for an accessible question, passing every question and section
        /// held by the shared view model along with a false flag.
        /// </summary>
        private async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
                var btn = sender as Xamarin.Forms.Label;
                var questionModel = btn.BindingContext as QuestionModel;
                if (questionModel != null && questionModel.IsAccessible)
                {
                    await navigation.PushAsync(new AddReferenceView(questionModel, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit, ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections, false));
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    // Returning here skips the exit log entry, so a denied access leaves only the
                    // enter entry in the log.
                    return;
                }

                LoggingManager.Exit("ReferToQuestionClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Saves the free-text answer. It copies TextValue into the answer slot that has no
        /// description, mirrors the resulting selection into the shared QuestionsList, and flags a
        /// required but blank answer in red. It then saves and rechecks section and audit
        /// completion. The sender must be a Frame whose BindingContext is the QuestionModel.
        /// </summary>
        private async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");
                var btn = sender as Xamarin.Forms.Frame;
                var questionEntity = btn.BindingContext as QuestionModel;

                var selectedAnswers = new List<AnswerListDto>();
                if (questionEntity != null)
                {


                    if (questionEntity.IsAccessible)
                    {

                        // The free-text slot is the first answer whose AnswerDescription is null
                        // or whitespace. For example, for Answers [{AnswerDescription:"Yes"},
                        // {AnswerDescription:""}] it picks the second one. If no such slot exists,
                        // nothing is saved, but the submit check and SaveTextCommandHandler below
                        // still run.
                        var selectedValue = questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));

                        if (selectedValue != null)
                        {
                            // This changes the answer object inside questionEntity.Answers, so the
                            // Answers list sent in the DTO also carries the typed text.
                            selectedValue.TextValue = questionEntity.TextValue;
                            selectedAnswers = new List<AnswerListDto> { selectedValue };

                            var item = new QuestionInstanceDetailsDto()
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
                                SelectedAnswers = selectedAnswers,
                                SubQuestions = questionEntity.SubQuestions,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores
                            };
                            // The matching entry in QuestionsList is found by guid when there is
                            // one, and otherwise by a non-zero QuestionInstanceId. If neither is
                            // available, the shared list is left unchanged.
                            if (questionEntity.QuestionInstanceGuid != null)
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = selectedAnswers;
                            }
                            else if (questionEntity.QuestionInstanceId != 0)
                            {

                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = selectedAnswers;
                            }

                            // For example, a TextValue of "  " on a required question turns the
                            // frame red and clears the model's SelectedAnswers. The DTO built
                            // above still keeps the one-element selectedAnswers list, because it
                            // was assigned before this check.
                            if (string.IsNullOrWhiteSpace(questionEntity.TextValue) && questionEntity.IsAnswerRequired)
                            {
                                questionEntity.BackgroundFrameColor = Color.Red;
                                item.IsAnswerRequired = true;
                                questionEntity.IsAnswerRequired = true;
                                questionEntity.SelectedAnswers = null;
                            }
                            else
                            {
                                // Any other case clears the red highlight that an earlier blank
                                // save may have set.
                                questionEntity.BackgroundFrameColor = Color.Transparent;
                            }

                            await GenericAuditService.Instance.SaveAnswer(item);

                            // A SectionId of 0 skips the section completion check.
                            if (questionEntity.SectionId != 0)
                            {
                                await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                            }



                        }
                        // The submit state is recomputed only while the network check reports a
                        // connection and the question belongs to a saved audit instance
                        // (AuditInstanceId not 0). This runs whether or not a free-text slot was
                        // found.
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
                // When this line is reached, the model is either null or accessible, because a
                // denied access returns earlier.
                if (questionEntity != null)
                {
                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                LoggingManager.Exit("SaveTextClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // As in OnDoneClicked, BusyCounter is set back to 0 before the error is logged.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Any change to the comment text sets the shared flag. Nothing in this control clears it
        /// again.
        /// </summary>
        private void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            ApplicationContext.IsCommentChanged = true;

        }

        /// <summary>
        /// Opens AddGuidanceView with a false flag for an accessible question; otherwise it informs
        /// the user and returns without logging the exit.
        /// </summary>
        private async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
                var btn = sender as Xamarin.Forms.Label;
                var questionModel = btn.BindingContext as QuestionModel;

                if (questionModel != null && questionModel.IsAccessible)
                {
                    await navigation.PushAsync(new AddGuidanceView(questionModel, false));
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    return;
                }


                LoggingManager.Exit("ManageAttachmentClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// On focus, this turns the named NotesEditor on or off according to the model's
        /// IsAccessible, whichever Editor raised the event. For an accessible question it also sets
        /// IsCommentChanged, even before anything is typed.
        /// </summary>
        private async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var entry = sender as Editor;
                var questionModel = entry.BindingContext as QuestionModel;

                if (questionModel != null)
                {
                    if (questionModel.IsAccessible)
                    {
                        ApplicationContext.IsCommentChanged = true;
                        NotesEditor.IsEnabled = true;
                    }
                    else
                    {
                        NotesEditor.IsEnabled = false;
                        // The editor is disabled before the message is awaited, so input is
                        // blocked while the alert is showing.
                        await Helper.InformUser("You don't have access to this question");
                    }
                }



            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This works like NotesEntry_Focused but toggles the named TextEditor, and it does not set
        /// IsCommentChanged, so focusing the answer text alone does not mark a comment change.
        /// </summary>
        private async void TextEditor_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var entry = sender as Editor;
                var questionModel = entry.BindingContext as QuestionModel;

                if (questionModel != null)
                {
                    if (questionModel.IsAccessible)
                    {
                        TextEditor.IsEnabled = true;
                    }
                    else
                    {
                        TextEditor.IsEnabled = false;
                        // The sender is cast with as, so a sender that is not an Editor causes a
                        // null dereference above. The catch block only logs that exception.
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
