/*
 * Renders one time-type audit question, bound to a QuestionModel, and handles its XAML events.
 * Picking a time copies each answer option into a selected-answer list stamped with the chosen
 * time. That list is written into the matching entry of the shared
 * GenericAuditViewModelViewModel.QuestionsList, saved through GenericAuditService, and then
 * section completion is rechecked. The free-text and comment handlers follow the same
 * build-and-save path, while the remaining handlers open sub-question, reference and guidance
 * pages on the injected INavigation. Most handlers first check IsAccessible and otherwise tell the
 * user they lack access; exceptions are logged rather than rethrown, and the saving handlers also
 * zero BusyCounter.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeTypeControl : ContentView
    {
        /// <summary>
        /// Supplied by the hosting page through the constructor; each page push in this control
        /// goes through it rather than through the view's own Navigation property.
        /// </summary>
        INavigation navigation;
        /// <summary>
        /// Takes the question to show and the navigation to use. Binding the model here lets the
        /// handlers below read the same QuestionModel back from each sender's BindingContext, since
        /// child elements inherit it unless the XAML sets their own.
        /// </summary>
        public TimeTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            // Must run before anything else so the named elements used by the handlers,
            // ClockPicker and NotesEditor, exist.
            InitializeComponent();
            BindingContext = questionModel;
            this.navigation = navigation;
        }

        /// <summary>
        /// Opens the sub-question page for the tapped question. The question is looked up in the
        /// shared QuestionsList by GUID when one is set and present there, otherwise by
        /// QuestionInstanceId. The page is pushed only when that entry has at least one
        /// sub-question, so tapping a question without any only records the selection.
        /// </summary>
        void NavigateToSubQuestions(object sender, EventArgs e)
        {

            try
            {
                Image image = (Image)sender;
                QuestionModel questionEntity = (QuestionModel)image.BindingContext;
                // Recorded globally before the lookup, so it changes even when no sub-question
                // page ends up opening.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;
                // A GUID that is non-blank but absent from the list also falls through to the id
                // lookup in the else branch.
                if (!string.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) &&
                    ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid) != null)
                {
                    var subQuestions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)?.SubQuestions;
                    if (subQuestions != null && subQuestions.ToList().Count>0 )
                    {                        
                        // Loads the list into the shared view model before the page is built, as
                        // the page's constructor is given no data.
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                   
                }
                else
                {
                   // Fallback lookup by numeric id, used for questions without a GUID or whose
                   // GUID is not in the list.
                   var subQuestions= ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)?.SubQuestions;
                    if (subQuestions !=null && subQuestions.ToList().Count>0)
                    {                        
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures, such as a sender that is not an Image, are logged and swallowed,
                // leaving the current page in place.
                LoggingManager.Error(exp);
            }
        }

        /// <summary>
        /// Saves the picked time when the picker loses focus. Each answer option of the question is
        /// copied into a new AnswerListDto whose TextValue is the time, so every option becomes a
        /// selected answer. A question with two options therefore yields two selected answers
        /// carrying the same time.
        /// </summary>
        async void TimePickerUnfocussed_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                var questionEntity = ((TimePicker)sender).BindingContext as QuestionModel;
                // TimeSpan.ToString gives the hh:mm:ss form, so a pick of 14:30 is stored as
                // "14:30:00".
                string time = ((TimePicker)sender).Time.ToString();
                List<AnswerListDto> selectedAnswers = new List<AnswerListDto>();
                AnswerListDto answer;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        foreach (var ans in questionEntity.Answers)
                        {
                            // Copies the option field by field instead of editing it, so the
                            // entries in questionEntity.Answers keep their own TextValue and only
                            // the copies carry the time.
                            answer = new AnswerListDto
                            {
                                Action = ans.Action,
                                AnswerDescription = ans.AnswerDescription,
                                            ActionCreated = ans.ActionCreated,
                                            ActionId = ans.ActionId,
                                AnswerId = ans.AnswerId,
                                AnswerSetId = ans.AnswerSetId,
                                Comment = ans.Comment,
                                HexColor = ans.HexColor,
                                IncorporateIntoHomeActionPlan = ans.IncorporateIntoHomeActionPlan,
                                PredefineActionCreation = ans.PredefineActionCreation,
                                ProduceAction = ans.ProduceAction,
                                QuestionInstanceId = ans.QuestionInstanceId,
                                QuestionScoreId = ans.QuestionScoreId,
                                QuestionTypeId = ans.QuestionTypeId,
                                ShowIncorporateIntoHomeActionPlan = ans.ShowIncorporateIntoHomeActionPlan,
                                ShowScore = ans.ShowScore,
                                ShowSubQuestion = ans.ShowSubQuestion,
                                TextValue = time,
                                Value = ans.Value,
                                QuestionInstanceGuid = ans.QuestionInstanceGuid,
                                        ActionRecommended = ans.ActionRecommended,
                                        SuggestedActionTitle = ans.SuggestedActionTitle,
                                        SuggestedActionDescription = ans.SuggestedActionDescription
                                    };
                            selectedAnswers.Add(answer);
                        }
                        // Answers carries the untouched options and SelectedAnswers the
                        // time-stamped copies. The rest mirrors the bound model, with
                        // QuestionInstanceId sent as Id.
                        var questionObj = new QuestionInstanceDetailsDto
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

                        // Keeps the shared QuestionsList entry in step with what is saved,
                        // matching by GUID when present and by id otherwise. When the GUID is null
                        // and the id is 0, the shared list is left unchanged.
                        if (questionEntity.QuestionInstanceGuid != null)
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)
                            .FirstOrDefault().SelectedAnswers = selectedAnswers;
                        else if (questionEntity.QuestionInstanceId != 0) 
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)
                                                            .FirstOrDefault().SelectedAnswers = selectedAnswers;


                        // Awaited, so section completion below is checked only after the save has
                        // completed.
                        await GenericAuditService.Instance.SaveAnswer(questionObj);
                        // A SectionId of 0 is treated as no section, so no completion check is
                        // made.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }
                        // Cleared only after the save and the completion check; if an earlier step
                        // throws, the colour is left as it was.
                        questionEntity.BackgroundFrameColor = Color.Transparent;
                    }
                    else
                    {

                        // Inaccessible questions are neither copied nor saved; the return also
                        // skips the exit log below.
                        await Helper.InformUser("You don't have access to this question");                       
                        return;
                    }
                }

                LoggingManager.Exit("Handle_PropertyChanged", "AuditQuestionsControlView");
            }
            catch (Exception exp)
            {
                // Forced to 0 after any failure in the save path, whatever value the awaited calls
                // left it at.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(exp);
            }

        }



        /// <summary>
        /// Opens AddReferenceView for an accessible question. It is handed the shared lists of all
        /// questions in this audit and all available sections, plus a false flag. Inaccessible
        /// questions only get the access message.
        /// </summary>
        async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
                var item = (Label)sender;
                var questionEntity = (QuestionModel)item.BindingContext;
                if (questionEntity.IsAccessible) {
                navigation.PushAsync(new Evsavik.Views.Audit.AddReferenceView(questionEntity, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit,
                   ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections, false)
               );
        }

                else
                {

                    await Helper.InformUser("You don't have access to this question");                   
                    return;
                }
                LoggingManager.Exit("ReferToQuestionClicked", "AuditQuestionsControlView");

            }
            catch (Exception exp)
            {
                LoggingManager.Error(exp);
            }
        }

        /// <summary>
        /// Saves the free-text answer entered for the question. The free-text option is taken to be
        /// the first answer whose AnswerDescription is null or whitespace. Its TextValue is
        /// overwritten in place with the model's TextValue, and it becomes the only selected
        /// answer. Afterwards, whether or not such an option exists, submit availability is
        /// recomputed when online and the text is passed to SaveTextCommandHandler.
        /// </summary>
        async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");

                var item = (Button)sender;
                var questionEntity = item.BindingContext as QuestionModel;
                List<AnswerListDto> selectedAnswers = new List<AnswerListDto>();
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // If no option has a blank description, nothing is saved and the shared
                        // list is not touched, but the steps after this block still run.
                        AnswerListDto answer = questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));
                        if (answer != null)
                        {
                            // Unlike the time handler, this edits the answer object inside
                            // questionEntity.Answers itself, so the same object appears in both
                            // Answers and SelectedAnswers of the saved DTO.
                            answer.TextValue = questionEntity.TextValue;
                            selectedAnswers = new List<AnswerListDto> { answer };
                            var questionObj = new QuestionInstanceDetailsDto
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

                            // Same GUID-then-id match as in the time handler, so the shared entry
                            // ends up holding just the single free-text answer.
                            if (questionEntity.QuestionInstanceGuid != null)
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)
                                    .FirstOrDefault().SelectedAnswers = selectedAnswers;
                            else if (questionEntity.QuestionInstanceId != 0)
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)
                                    .FirstOrDefault().SelectedAnswers = selectedAnswers;

                            await GenericAuditService.Instance.SaveAnswer(questionObj);
                            if (questionEntity.SectionId != 0)
                            {
                                await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                            }
                        }

                        // The completeness check runs only with a network connection and a
                        // non-zero AuditInstanceId; otherwise IsSubmitEnabled keeps its previous
                        // value.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                            }
                        }
                    }
                    else
                    {

                        await Helper.InformUser("You don't have access to this question");                       
                        return;
                    }
                }


                // Reached only for accessible questions, because the inaccessible branch returns;
                // a null model skips it.
                if (questionEntity != null)
                {
                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                LoggingManager.Exit("SaveTextClicked", "AuditQuestionsControlView");
            }
            catch (Exception exp)
            {
                // Same reset as in the time handler, so a failure here also leaves BusyCounter at
                // 0.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(exp);
            }
        }

        /// <summary>
        /// Opens AddGuidanceView for an accessible question, passing false as its second argument
        /// and awaiting the push before logging the exit.
        /// </summary>
        async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
                var item = (Label)sender;
                var questionEntity = item.BindingContext as QuestionModel;
                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new Evsavik.Views.Audit.AddGuidanceView(questionEntity, false));
                }
                else
                {

                    await Helper.InformUser("You don't have access to this question");                   
                    return;
                }
                LoggingManager.Exit("ManageAttachmentClicked", "AuditQuestionsControlView");
            }
            catch (Exception exp)
            {
                LoggingManager.Error(exp);
            }
        }

        /// <summary>
        /// Tapping the calendar image opens the time picker for an accessible question. ClockPicker
        /// is enabled before Focus is called, because a disabled view does not take focus.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var calender = (Image)sender;
                var questionEntity = calender.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {   
                        ClockPicker.IsEnabled = true;
                        ClockPicker.Focus();
                    }
                    else
                    {
                        // Disabling the picker before the message keeps it unusable while the
                        // question stays inaccessible.
                        ClockPicker.IsEnabled = false;
                        await Helper.InformUser("You don't have access to this question");                        
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingManager.Error(exp);
            }
        }
        /// <summary>
        /// Raises the global IsCommentChanged flag on every text change. Nothing in this control
        /// clears it, and it is not tied to this particular question.
        /// </summary>
        void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            ApplicationContext.IsCommentChanged = true;
        }

        /// <summary>
        /// Saves the question's comment when the editor reports completion. SelectedAnswers are
        /// sent as they stand on the model, so this save changes no answers and carries the current
        /// QuestionComment. The comment text is then passed to SaveTextCommandHandler.
        /// </summary>
        async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
                var item = (Xamarin.Forms.Editor)sender;
                var questionEntity = item.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // Set before the save, so it stays true even if the save then throws.
                        questionEntity.CancelCommentVisibility = true;
                        var questionObj = new QuestionInstanceDetailsDto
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
                        await GenericAuditService.Instance.SaveAnswer(questionObj);
                        // Called with the comment here, whereas SaveTextClicked passes the answer
                        // TextValue to the same handler.
                        ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    }
                    else
                    {

                        await Helper.InformUser("You don't have access to this question");                       
                        return;
                    }
                    // Logged only for an accessible question with a non-null model.
                    LoggingManager.Exit("OnDoneClicked", "AuditQuestionsControlView");
                }
            }
            catch (Exception exp)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(exp);
            }

        }

        /// <summary>
        /// On focus, an accessible question marks the comment as changed and keeps NotesEditor
        /// enabled; otherwise the editor is disabled and the user is told why.
        /// </summary>
        async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var note = (Xamarin.Forms.Editor)sender;
                var questionEntity = note.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // Set on focus as well as on text change, so merely entering the editor
                        // counts as a change.
                        ApplicationContext.IsCommentChanged = true;
                        NotesEditor.IsEnabled = true;

                    }
                    else
                    {
                        NotesEditor.IsEnabled = false;
                        await Helper.InformUser("You don't have access to this question");
                       
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingManager.Error(exp);
            }
        }

        /// <summary>
        /// Focus guard for the picker itself, covering focus that does not come through the
        /// calendar tap. An inaccessible question has ClockPicker disabled before the message is
        /// shown.
        /// </summary>
        async void TimePicker_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var timePicker = (TimePicker)sender;
                var questionEntity = timePicker.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        ClockPicker.IsEnabled = true;

                    }
                    else
                    {
                        ClockPicker.IsEnabled = false;
                        await Helper.InformUser("You don't have access to this question");                       
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingManager.Error(exp);
            }
        }

    }
}
