/*
 * Backs a Xamarin.Forms view that shows one date-type audit question bound to a QuestionModel. Its
 * event handlers read that question back from the sender's BindingContext. They turn a picked
 * date, a text answer or a comment into a QuestionInstanceDetailsDto saved through
 * GenericAuditService, and copy the new selected answers into the shared QuestionsList on
 * ApplicationContext.GenericAuditViewModelViewModel. Other handlers push pages for sub-questions,
 * references and attachments, all through the INavigation given to the constructor. Most handlers
 * first check IsAccessible and otherwise tell the user and stop; the date, text and comment save
 * handlers also reset the shared BusyCounter to zero when an exception is caught.
 */
using Evsavik.Controls.DatePickers;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Views.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class DateTimeTypeControl : ContentView
    {
        /// <summary>
        /// Set once in the constructor and used for every PushAsync this control makes.
        /// </summary>
        private INavigation navigation;
        /// <summary>
        /// The question model becomes the BindingContext, which the XAML children inherit, so every
        /// handler's sender carries this same QuestionModel.
        /// </summary>
        public DateTimeTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            InitializeComponent();

            this.BindingContext = questionModel;

         
          
            this.navigation = navigation;
            // The picker starts enabled; OnCalendarTapped and Datepicker_Focused switch it off
            // later if the bound question turns out to be inaccessible.
            this.Datepicker.IsEnabled = true;
        }

        /// <summary>
        /// Finds the tapped question in the shared QuestionsList and, if its entry has any
        /// sub-questions, loads them into the view model and opens GenericAuditSubQuestionsControl.
        /// Unlike the other handlers there is no IsAccessible check here.
        /// </summary>
        private void NavigateToSubQuestions(object sender, EventArgs e)
        {
            try
            {
               
                var img = (Image)sender;
                var questionEntity = img.BindingContext as QuestionModel;
                // Recorded before any lookup, so the selected id changes even when no
                // sub-questions are found and nothing is opened.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;
                // The GUID match is used only when the GUID is not blank and some list entry
                // actually has it; a blank GUID, or one absent from the list, falls through to the
                // id match below.
                if(!string.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => (x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)) != null)
                {
                    // The list is searched a second time to fetch the same entry whose presence
                    // the condition just confirmed.
                    var subQuestions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => (x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid))?.SubQuestions;
                    if (subQuestions != null)
                    {
                        // An empty sub-question list leaves the user on the current page without
                        // any message.
                        if (subQuestions.ToList().Count > 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());

                            // The push is started without being awaited, so the handler returns
                            // before the new page is shown.
                            navigation.PushAsync(new GenericAuditSubQuestionsControl());
                        }
                    }
                }
                else
                {
                    // Matches by QuestionInstanceId; if no entry matches, the null-conditional
                    // yields null and nothing happens.
                    var subQuestions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)?.SubQuestions;
                    if (subQuestions != null)
                    {
                        if (subQuestions.ToList().Count > 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());

                            navigation.PushAsync(new GenericAuditSubQuestionsControl());
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the picked date as the answer: every entry in the question's Answers is copied
        /// into a new AnswerListDto whose TextValue is the date text, and that list becomes
        /// SelectedAnswers on both the saved DTO and the shared question entry.
        /// </summary>
        private async void Ondateselected(object sender, FocusEventArgs e)
        {
            try
            {
                // The logging context string is a fixed view name, not this control's class name.
                LoggingManager.Enter("OndateSelected", "AuditQuestionsControlView");

                var dp = (DatePicker)sender;
                var questionEntity = dp.BindingContext as QuestionModel;
                // Only the date part is kept, as two-digit day, two-digit month and four-digit
                // year joined by hyphens, in that order.
                var answer = dp.Date.ToString("dd-MM-yyyy");
                List<AnswerListDto> selectedAnswerslist = new List<AnswerListDto>();

                // A sender without a QuestionModel binding does nothing at all, not even the exit
                // log.
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                    // Each answer gets the same date string, so a question with three answers
                    // saves three selected answers that share one TextValue; an empty Answers list
                    // saves an empty selection.
                    foreach(var answerItem in questionEntity.Answers)
                    {
                        var answerDto = new AnswerListDto
                        {
                            Action = answerItem.Action,
                            AnswerDescription = answerItem.AnswerDescription,
                            ActionCreated = answerItem.ActionCreated,
                            ActionId = answerItem.ActionId,
                            AnswerId = answerItem.AnswerId,
                            AnswerSetId = answerItem.AnswerSetId,
                            Comment = answerItem.Comment,
                            HexColor = answerItem.HexColor,
                            IncorporateIntoHomeActionPlan = answerItem.IncorporateIntoHomeActionPlan,
                            PredefineActionCreation = answerItem.PredefineActionCreation,
                            ProduceAction = answerItem.ProduceAction,
                            QuestionInstanceId = answerItem.QuestionInstanceId,
                            QuestionScoreId = answerItem.QuestionScoreId,
                            QuestionTypeId = answerItem.QuestionTypeId,
                            ShowIncorporateIntoHomeActionPlan = answerItem.ShowIncorporateIntoHomeActionPlan,
                            ShowScore = answerItem.ShowScore,
                            ShowSubQuestion = answerItem.ShowSubQuestion,
                            TextValue = answer,
                            Value = answerItem.Value,
                            QuestionInstanceGuid = answerItem.QuestionInstanceGuid
                        };
                            selectedAnswerslist.Add(answerDto);
                    }
                        // Answers keeps the model's own list while SelectedAnswers carries the
                        // freshly built copies holding the date.
                        var questionDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswerslist,
                            SubQuestions = questionEntity.SubQuestions,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };
                        // The save is awaited before the section check, so the completion check
                        // runs after the answer has been passed to the service.
                        await GenericAuditService.Instance.SaveAnswer(questionDto);
                        // A SectionId of zero skips the completion check.
                        if(questionEntity.SectionId!=0)
                        await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                    // The GUID is preferred here whenever it is not null, even if it is empty,
                    // which differs from the blank check used in NavigateToSubQuestions.
                    if (questionEntity.QuestionInstanceGuid != null)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = selectedAnswerslist;
                    }
                    else if (questionEntity.QuestionInstanceId!=0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = selectedAnswerslist;
                    }
                        // Clearing the frame background runs only after the save and the list
                        // update have both finished without throwing.
                        questionEntity.BackgroundFrameColor = Color.Transparent;
                    }
                    else
                    {
                        // Returning here also skips the exit log, so an Enter without a matching
                        // Exit marks a refused access.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    LoggingManager.Exit("OndateSelected", "AuditQuestionsControlView");
                }
            }
            catch (Exception ex)
            {
                // Zeroed outright rather than decremented, so any other work still counted as busy
                // is cleared as well.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens AddReferenceView for an accessible question, passing every question of this audit
        /// and all available sections from the shared view model.
        /// </summary>
        private async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ReferToQuestionClicked), "AuditQuestionsControlView");

                var lbl = (Label)sender;
                var questionEntity = lbl.BindingContext as QuestionModel;

                // The access check happens before navigation, so an inaccessible question never
                // opens the reference page.
                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new AddReferenceView(questionEntity, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit, ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections,false));
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    return;
                }

                // Reached after the pushed page has been shown, since PushAsync is awaited.
                LoggingManager.Exit(nameof(ReferToQuestionClicked), "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens AddGuidanceView for the bound question when it is accessible, otherwise tells the
        /// user and stops.
        /// </summary>
        private async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ManageAttachmentClicked), "AuditQuestionsControlView");

                var lbl = (Label)sender;
                var questionEntity = lbl.BindingContext as QuestionModel;

                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new AddGuidanceView(questionEntity,false));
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
        /// Saves the question's free-text value: it is stored on the first answer with a blank
        /// AnswerDescription, that single answer becomes the selection, the shared list entry is
        /// updated, and the answer is saved before the section and audit completion checks.
        /// </summary>
        private async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(SaveTextClicked), nameof(AuditQuestionsControlView));

                var btn = (Button)sender;
                var questionEntity = btn.BindingContext as QuestionModel;
                List<AnswerListDto> selectedAnswerslist = new List<AnswerListDto>();

                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // The first answer whose AnswerDescription is null, empty or whitespace is
                        // taken to be the text answer; any later blank ones are ignored.
                        var textAnswer = questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));

                        // With no such answer nothing is saved, but the completion check and
                        // SaveTextCommandHandler below still run.
                        if (textAnswer != null)
                        {
                            textAnswer.TextValue = questionEntity.TextValue;
                            // The selection holds only the text answer, replacing whatever was
                            // selected before.
                            selectedAnswerslist = new List<AnswerListDto> { textAnswer };

                            var questionDto = new QuestionInstanceDetailsDto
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
                                SelectedAnswers = selectedAnswerslist,
                                SubQuestions = questionEntity.SubQuestions,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores
                            };

                            // Here the shared list is updated before the save, the reverse of the
                            // date handler's order, and a missing entry is simply skipped.
                            if (questionEntity.QuestionInstanceGuid != null)
                            {
                                var listQuestion = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault();
                                if (listQuestion != null) listQuestion.SelectedAnswers = selectedAnswerslist;
                            }
                            else if (questionEntity.QuestionInstanceId != 0)
                            {
                                var listQuestion = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault();
                                if (listQuestion != null) listQuestion.SelectedAnswers = selectedAnswerslist;
                            }


                            await GenericAuditService.Instance.SaveAnswer(questionDto);
                            if(questionEntity.SectionId!=0)
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // IsSubmitEnabled is recomputed only when a network connection is reported
                        // and the question has a non-zero AuditInstanceId; otherwise it keeps its
                        // previous value.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                // Reached for accessible questions whether or not a text answer was found;
                // inaccessible ones returned earlier.
                if (questionEntity != null) ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);

                LoggingManager.Exit(nameof(SaveTextClicked), nameof(AuditQuestionsControlView));
            }
            catch (Exception ex)
            {
                // Zeroed outright on any failure, the same as in the date handler.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Lets the calendar image open the date picker: an accessible question enables and focuses
        /// it, an inaccessible one disables it and warns the user.
        /// </summary>
        private async void OnCalendarTapped(object sender, EventArgs e)
        {
            try
            {
                var img = (Image)sender;
                var questionEntity = img.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        this.Datepicker.IsEnabled = true;
                        // Focusing the picker is what opens its date dialog, so tapping the image
                        // acts like tapping the picker itself.
                        this.Datepicker.Focus();
                    }
                    else
                    {
                        this.Datepicker.IsEnabled = false;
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
        /// Only raises the global changed flag; no comparison with the old text is made and nothing
        /// is awaited.
        /// </summary>
        private async void Comment_Changed(object sender, TextChangedEventArgs e)
        {
           
           
            ApplicationContext.IsCommentChanged = true;
        }

        /// <summary>
        /// Saves the question comment: the DTO reuses the question's existing SelectedAnswers, so
        /// the stored answers stay as they are while QuestionComment is sent with them.
        /// </summary>
        private async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnDoneClicked), "AuditQuestionsControlView");

                var editor = (Editor)sender;
                var questionEntity = editor.BindingContext as QuestionModel;

                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // Set before the save, so the cancel option appears even if the save then
                        // throws.
                        questionEntity.CancelCommentVisibility = true;
                        var questionDto = new QuestionInstanceDetailsDto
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
                            AnswerScores = questionEntity.AnswerScores
                        };
                        // Unlike the date and text handlers, no section completion check follows
                        // this save.
                        await GenericAuditService.Instance.SaveAnswer(questionDto);

                        // The comment text, not the text answer, is handed to the view model's
                        // text handler.
                        ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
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
        /// Runs when the notes editor gains focus: for an accessible question it marks the comment
        /// as changed before any typing happens, otherwise it disables the editor and warns.
        /// </summary>
        private async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var en = (Editor)sender;
                var questionEntity = en.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        ApplicationContext.IsCommentChanged = true;
                        // Re-enabled here because an earlier focus on an inaccessible question may
                        // have left the editor disabled.
                        this.NotesEditor.IsEnabled = true;
                    }
                    else
                    {
                        this.NotesEditor.IsEnabled = false;
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Repeats the access gate when the picker gains focus directly, so opening it without the
        /// calendar image is checked too.
        /// </summary>
        private async void Datepicker_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var picker = (DatePicker)sender;
                var questionEntity = picker.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // Enabling here matters because OnCalendarTapped or an earlier focus may
                        // have disabled the picker.
                        this.Datepicker.IsEnabled = true;
                    }
                    else
                    {
                        this.Datepicker.IsEnabled = false;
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
