/*
 * Shows one audit question with four rating choices, a text answer, a comment editor and links to
 * sub-questions, references and guidance, and saves each change through GenericAuditService. The
 * control is bound to a QuestionModel, and the handlers read the question back from their sender's
 * BindingContext. They copy each new selection into the question list held by
 * ApplicationContext.GenericAuditViewModelViewModel. The four rating handlers run one sequence:
 * recolor the answer slots, store a one-answer selection in the shared list, save the question,
 * load its sub-questions, recheck section completion, recompute submit availability when online,
 * show a toast and clear the frame background. Most handlers check IsAccessible first and only
 * show a message for a question that is not accessible. Failures are logged rather than rethrown,
 * and the rating, text and comment-save handlers also zero the view model's BusyCounter on error.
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
    public partial class AmberTypeControl : ContentView
    {
        /// <summary>
        /// Sets the given question as the view's binding context and keeps the navigation instance
        /// for the handlers that push pages.
        /// </summary>
        public AmberTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            // Builds the XAML tree, including the NotesEditor element that NotesEntry_Focused
            // enables and disables, before any handler can run.
            InitializeComponent();
            this.BindingContext = questionModel;
            this.navigation = navigation;
        }

        /// <summary>
        /// Assigned only in the constructor and used by NavigateToSubQuestions,
        /// ReferToQuestionClicked and ManageAttachmentClicked to push pages.
        /// </summary>
        INavigation navigation;
        /// <summary>
        /// Opens the sub-question page for the tapped question, taking the sub-questions from the
        /// matching entry in the shared QuestionsList rather than from the tapped model itself.
        /// </summary>
        void NavigateToSubQuestions(object sender, EventArgs e)
        {
            try
            {
                // A direct cast, so a sender that is not an Image throws here and the catch below
                // only logs it.
                var sendr = (Image)sender;
                var questionEntity = sendr.BindingContext as QuestionModel;
                // The selected id is recorded before the lookup, so it changes even when no page
                // ends up being pushed.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;
                // The Guid is the preferred key: a blank Guid, or one with no match in the shared
                // list, falls through to the lookup by QuestionInstanceId. For example, a question
                // with a null Guid and id 42 is matched on id 42.
                if (!string.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid) != null)
                {
                    var subQuestions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)?.SubQuestions;
                    // A null or empty sub-question collection leaves the user on the current page.
                    if (subQuestions != null && subQuestions.ToList().Count > 0)
                    {
                        // The sub-questions are loaded into the shared view model before the page
                        // is created and pushed.
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        // PushAsync is started without await, so the handler returns once the push
                        // has begun.
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
                else
                {
                    // Fallback lookup by numeric id; when nothing matches, the null-conditional
                    // leaves subQuestions null and nothing further happens.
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
                // Only logged; unlike the answer handlers, this handler does not touch
                // BusyCounter.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Rates the question Green. The selection is written into the shared QuestionsList, the
        /// full question is saved, sub-questions are loaded and section completion is rechecked.
        /// As in Amber, Red and N/A, submit availability is recomputed afterwards as well.
        /// </summary>
        async void GreenBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("GreenBtnClicked", "AuditQuestionsControlView");
                // The tapped Frame carries the question as its BindingContext; any other sender
                // type throws and is logged by the catch.
                var sendr = (Frame)sender;
                var questionEntity = sendr.BindingContext as QuestionModel;

                // Each click starts a new list, so the selection replaces any earlier answer
                // instead of adding to it.
                var resultsAnswers = new List<AnswerListDto>();
                // With no question bound, the handler skips straight to zeroing BusyCounter and
                // logging the exit.
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // Slot one gets its own color and the other three slots share one color.
                        // The colors change before the save, so a save that throws still leaves
                        // them showing.
                        questionEntity.AnswerOneColor = Color.FromHex("#05c07c");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerFourColor = Color.FromHex("#D3D3D3");
                        // Matches the exact description text; if the question has no answer
                        // described as Green, FirstOrDefault gives null and that null becomes the
                        // single selected entry.
                        var greenAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Green");
                        resultsAnswers.Add(greenAnswer);
                        // Copies the question's fields into the DTO sent to the service, with Id
                        // taken from QuestionInstanceId and SelectedAnswers set to the new
                        // one-item list.
                        QuestionInstanceDetailsDto instanceDetailsDto = new QuestionInstanceDetailsDto() { Answers = questionEntity.Answers, AnswerType = questionEntity.AnswerType, AnswerTypeDescription = questionEntity.AnswerTypeDescription, AuditInstanceId = questionEntity.AuditInstanceId, DefinitionOrTerms = questionEntity.DefinitionOrTerms, Id = questionEntity.QuestionInstanceId, IsAnswerRequired = questionEntity.IsAnswerRequired, Question = questionEntity.Question, QuestionComment = questionEntity.QuestionComment, QuestionHeading = questionEntity.QuestionHeading, QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId, QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription, QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId, QuestionTypeId = questionEntity.QuestionTypeId, ParentId = questionEntity.ParentId, SelectedAnswers = resultsAnswers, SubQuestions = questionEntity.SubQuestions, QuestionInstanceGuid = questionEntity.QuestionInstanceGuid, AuditInstanceGuid = questionEntity.AuditInstanceGuid, ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid, AnswerScores = questionEntity.AnswerScores };
                        // Only a null Guid routes to the id lookup; an empty Guid still takes this
                        // branch, unlike NavigateToSubQuestions, which tests for blank. When the
                        // Guid is null and the id is 0, the shared list is not updated but the
                        // save below still runs.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            // The shared entry receives the same list instance as the DTO, so both
                            // refer to one selection list.
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        // The shared list already holds the new selection when this save starts.
                        await GenericAuditService.Instance.SaveAnswer(instanceDetailsDto);
                        // Only a non-empty sub-question collection flags the question and loads
                        // its sub-questions into the view model; no page is pushed here, unlike
                        // NavigateToSubQuestions.
                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            questionEntity.AreSubQuestionsAvailable = true;
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                        }

                        // A SectionId of 0 skips the section check.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }
                        // Completion is recomputed only when a network connection is reported and
                        // AuditInstanceId is nonzero; otherwise IsSubmitEnabled keeps its previous
                        // value.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            // ConfigureAwait(true) resumes on the captured context, so
                            // IsSubmitEnabled and the later property changes are set there.
                            var isComplete = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete().ConfigureAwait(true);
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = isComplete;
                        }

                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                        // The frame background is cleared last, after the toast has been awaited.
                        questionEntity.BackgroundFrameColor = Color.Transparent;
                    }
                    else
                    {
                        // Returning here skips the BusyCounter reset and the exit log below.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                // BusyCounter is set to 0 outright rather than decremented, on this path and in
                // the catch alike.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("GreenBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // Zeroed on failure too, whichever step threw.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same sequence as GreenBtnClicked, except that slot two is colored and the answer
        /// described exactly as Amber becomes the single selection.
        /// </summary>
        async void AmberBtnClicked(object sender, EventArgs e)
        {
            try
            {
                // Entry and exit are logged under the name AuditQuestionsControlView, as in the
                // other handlers here, not under this class's name.
                LoggingManager.Enter("AmberBtnClicked", "AuditQuestionsControlView");
                var sendr = (Frame)sender;
                var questionEntity = sendr.BindingContext as QuestionModel;
                var resultsAnswers = new List<AnswerListDto>();
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        // Slot two gets its own color; slots one, three and four share one color.
                        questionEntity.AnswerTwoColor = Color.FromHex("#ffbf00");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerFourColor = Color.FromHex("#D3D3D3");
                        // A question without an Amber answer ends up with a single null entry as
                        // its selection, as in the Green handler.
                        var amberAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Amber");
                        resultsAnswers.Add(amberAnswer);
                        QuestionInstanceDetailsDto instanceDetailsDto = new QuestionInstanceDetailsDto() { Answers = questionEntity.Answers, AnswerType = questionEntity.AnswerType, AnswerTypeDescription = questionEntity.AnswerTypeDescription, AuditInstanceId = questionEntity.AuditInstanceId, DefinitionOrTerms = questionEntity.DefinitionOrTerms, Id = questionEntity.QuestionInstanceId, IsAnswerRequired = questionEntity.IsAnswerRequired, Question = questionEntity.Question, QuestionComment = questionEntity.QuestionComment, QuestionHeading = questionEntity.QuestionHeading, QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId, QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription, QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId, QuestionTypeId = questionEntity.QuestionTypeId, ParentId = questionEntity.ParentId, SelectedAnswers = resultsAnswers, SubQuestions = questionEntity.SubQuestions, QuestionInstanceGuid = questionEntity.QuestionInstanceGuid, AuditInstanceGuid = questionEntity.AuditInstanceGuid, ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid, AnswerScores = questionEntity.AnswerScores };
                        // Same key rule as the Green handler: a null Guid falls back to the id, an
                        // empty Guid does not.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        // Sub-question loading and the completion checks below run only after this
                        // save has finished.
                        await GenericAuditService.Instance.SaveAnswer(instanceDetailsDto);
                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            questionEntity.AreSubQuestionsAvailable = true;
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                        }

                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }
                        // Offline, IsSubmitEnabled is left unchanged.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            var isComplete = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete().ConfigureAwait(true);
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = isComplete;
                        }

                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                        questionEntity.BackgroundFrameColor = Color.Transparent;
                    }
                    else
                    {
                        // Returning here skips the BusyCounter reset, as in the other rating
                        // handlers.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("AmberBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same sequence as GreenBtnClicked, with slot three colored and the answer described
        /// exactly as Red selected.
        /// </summary>
        async void RedBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("RedBtnClicked", "AuditQuestionsControlView");
                var sendr = (Frame)sender;
                var questionEntity = sendr.BindingContext as QuestionModel;

                var resultsAnswers = new List<AnswerListDto>();
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        // Slot three is the only slot given a distinct color.
                        questionEntity.AnswerThreeColor = Color.FromHex("#d61317");
                        questionEntity.AnswerFourColor = Color.FromHex("#D3D3D3");
                        // The description comparison is exact and case-sensitive string equality;
                        // a missing Red answer yields a null selection.
                        var redAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Red");
                        resultsAnswers.Add(redAnswer);
                        QuestionInstanceDetailsDto instanceDetailsDto = new QuestionInstanceDetailsDto() { Answers = questionEntity.Answers, AnswerType = questionEntity.AnswerType, AnswerTypeDescription = questionEntity.AnswerTypeDescription, AuditInstanceId = questionEntity.AuditInstanceId, DefinitionOrTerms = questionEntity.DefinitionOrTerms, Id = questionEntity.QuestionInstanceId, IsAnswerRequired = questionEntity.IsAnswerRequired, Question = questionEntity.Question, QuestionComment = questionEntity.QuestionComment, QuestionHeading = questionEntity.QuestionHeading, QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId, QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription, QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId, QuestionTypeId = questionEntity.QuestionTypeId, ParentId = questionEntity.ParentId, SelectedAnswers = resultsAnswers, SubQuestions = questionEntity.SubQuestions, QuestionInstanceGuid = questionEntity.QuestionInstanceGuid, AuditInstanceGuid = questionEntity.AuditInstanceGuid, ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid, AnswerScores = questionEntity.AnswerScores };
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        // The save is awaited before sub-questions are loaded, so a failing save
                        // stops the rest of the sequence and only the catch runs.
                        await GenericAuditService.Instance.SaveAnswer(instanceDetailsDto);
                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            questionEntity.AreSubQuestionsAvailable = true;
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                        }

                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }
                        // The network check is repeated in each handler, so each answer recomputes
                        // submit availability independently.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            var isComplete = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete().ConfigureAwait(true);
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = isComplete;
                        }


                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                        questionEntity.BackgroundFrameColor = Color.Transparent;

                    }
                    else
                    {
                        // The return shares the line with the message, so for an inaccessible
                        // question the BusyCounter reset below is skipped.
                        await Helper.InformUser("You don't have access to this question"); return;
                    }
                }
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("RedBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Rates the question N/A, using the same sequence as GreenBtnClicked with slot four
        /// colored and the answer described as N/A selected.
        /// </summary>
        async void NotAmberBtnClicked(object sender, EventArgs e)
        {
            try
            {
                // Entry and exit are logged under the name N/ABtnClicked.
                LoggingManager.Enter("N/ABtnClicked", "AuditQuestionsControlView");
                var sendr = (Frame)sender;
                var questionEntity = sendr.BindingContext as QuestionModel;
                var resultsAnswers = new List<AnswerListDto>();
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        // Slot four gets its own color and the other three share one color.
                        questionEntity.AnswerFourColor = Color.FromHex("#add8e6");
                        // The lookup text is exactly N/A; no match gives a null selection entry.
                        var NaAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "N/A");
                        resultsAnswers.Add(NaAnswer);
                        QuestionInstanceDetailsDto instanceDetailsDto = new QuestionInstanceDetailsDto() { Answers = questionEntity.Answers, AnswerType = questionEntity.AnswerType, AnswerTypeDescription = questionEntity.AnswerTypeDescription, AuditInstanceId = questionEntity.AuditInstanceId, DefinitionOrTerms = questionEntity.DefinitionOrTerms, Id = questionEntity.QuestionInstanceId, IsAnswerRequired = questionEntity.IsAnswerRequired, Question = questionEntity.Question, QuestionComment = questionEntity.QuestionComment, QuestionHeading = questionEntity.QuestionHeading, QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId, QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription, QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId, QuestionTypeId = questionEntity.QuestionTypeId, ParentId = questionEntity.ParentId, SelectedAnswers = resultsAnswers, SubQuestions = questionEntity.SubQuestions, QuestionInstanceGuid = questionEntity.QuestionInstanceGuid, AuditInstanceGuid = questionEntity.AuditInstanceGuid, ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid, AnswerScores = questionEntity.AnswerScores };
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        // The DTO's SelectedAnswers is the same one-item list just written to the
                        // shared entry.
                        await GenericAuditService.Instance.SaveAnswer(instanceDetailsDto);
                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            questionEntity.AreSubQuestionsAvailable = true;
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                        }

                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }
                        // Offline, IsSubmitEnabled is left unchanged here as well.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            var isComplete = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete().ConfigureAwait(true);
                            ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = isComplete;
                        }
                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                        questionEntity.BackgroundFrameColor = Color.Transparent;
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question"); return;
                    }
                }
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("N/ABtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens AddReferenceView for the tapped question, handing it the view model's
        /// AllQuestionsForthisAudit list and its AllAvailableSections.
        /// </summary>
        async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
                // The as casts give null for a wrong sender or a missing question, and the next
                // line then throws a NullReferenceException that the catch only logs.
                QuestionModel question = (sender as Label).BindingContext as QuestionModel;
                if (question.IsAccessible)
                {
                    // The push is awaited, so the exit log below runs only after the page push
                    // completes.
                    await navigation.PushAsync(new Views.Audit.AddReferenceView(question, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit, ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections,false));
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");

                    // Returning here skips the exit log.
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
        /// Pushes AddGuidanceView for the tapped question when it is accessible; otherwise the user
        /// gets a message and nothing is pushed.
        /// </summary>
        async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
                // Same null behaviour as ReferToQuestionClicked: a non-Label sender or a missing
                // question throws inside the try and is only logged.
                QuestionModel question = (sender as Label).BindingContext as QuestionModel;
                if (question.IsAccessible)
                {
                    await navigation.PushAsync(new Views.Audit.AddGuidanceView(question,false));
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
        /// Saves the free-text answer: the text is written onto the question's answer with a blank
        /// description, that answer becomes the only selection, and the question is saved. No
        /// IsAccessible check is made here, unlike the rating handlers.
        /// </summary>
        async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");
                // A Button is expected; any other sender type throws and is logged.
                var sendr = (Button)sender;
                var questionEntity = sendr.BindingContext as QuestionModel;

                var resultsAnswers = new List<AnswerListDto>();
                if (questionEntity != null)
                {
                    // The text slot is the first answer whose description is null, empty or
                    // whitespace.
                    var textAnswer = questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));
                    if (textAnswer != null)
                    {
                        // Changes that answer object in place, so the Answers collection sent in
                        // the DTO carries the new text as well as SelectedAnswers.
                        textAnswer.TextValue = questionEntity.TextValue;
                        resultsAnswers = new List<AnswerListDto>
                        {
                           textAnswer
                        };
                        QuestionInstanceDetailsDto instanceDetailsDto = new QuestionInstanceDetailsDto() { Answers = questionEntity.Answers, AnswerType = questionEntity.AnswerType, AnswerTypeDescription = questionEntity.AnswerTypeDescription, AuditInstanceId = questionEntity.AuditInstanceId, DefinitionOrTerms = questionEntity.DefinitionOrTerms, Id = questionEntity.QuestionInstanceId, IsAnswerRequired = questionEntity.IsAnswerRequired, Question = questionEntity.Question, QuestionComment = questionEntity.QuestionComment, QuestionHeading = questionEntity.QuestionHeading, QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId, QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription, QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId, QuestionTypeId = questionEntity.QuestionTypeId, ParentId = questionEntity.ParentId, SelectedAnswers = resultsAnswers, SubQuestions = questionEntity.SubQuestions, QuestionInstanceGuid = questionEntity.QuestionInstanceGuid, AuditInstanceGuid = questionEntity.AuditInstanceGuid, ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid, AnswerScores = questionEntity.AnswerScores };
                        // Same key rule as the rating handlers: a null Guid falls back to the id,
                        // an empty Guid does not.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = resultsAnswers;
                        }

                        await GenericAuditService.Instance.SaveAnswer(instanceDetailsDto);
                        // Section completion is rechecked only after a text answer has been saved.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }
                    }
                    // This check sits outside the text-answer branch, so submit availability is
                    // recomputed when online even if no text slot was found and nothing was saved.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                    {
                        var isComplete = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete().ConfigureAwait(true);
                        ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled = isComplete;
                    }
                }
                // Runs for any bound question, including one without a text slot, passing
                // TextValue to the view model's text handler.
                if (questionEntity != null)
                {
                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                LoggingManager.Exit("SaveTextClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // In this handler BusyCounter is zeroed only on the failure path; the success path
                // leaves it as it is.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sets the shared comment-changed flag on every text change; nothing is awaited or saved
        /// here.
        /// </summary>
        async void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            ApplicationContext.IsCommentChanged = true;
        }

        /// <summary>
        /// Called when [done clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
                // The sender is the comment Editor; its bound question supplies the comment text
                // that is saved.
                var editor = (Editor)sender;
                var questionEntity = editor.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // The cancel-comment visibility is set before the save, so it stays set
                        // even if the save throws.
                        questionEntity.CancelCommentVisibility = true;
                        // SelectedAnswers is passed through as already stored on the question, and
                        // the shared QuestionsList is not updated here.
                        QuestionInstanceDetailsDto instanceDetailsDto = new QuestionInstanceDetailsDto() { Answers = questionEntity.Answers, AnswerType = questionEntity.AnswerType, AnswerTypeDescription = questionEntity.AnswerTypeDescription, AuditInstanceId = questionEntity.AuditInstanceId, DefinitionOrTerms = questionEntity.DefinitionOrTerms, Id = questionEntity.QuestionInstanceId, IsAnswerRequired = questionEntity.IsAnswerRequired, Question = questionEntity.Question, QuestionComment = questionEntity.QuestionComment, QuestionHeading = questionEntity.QuestionHeading, QuestionInstanceCustomId = questionEntity.QuestionInstanceCustomId, QuestionInstanceStatusDescription = questionEntity.QuestionInstanceStatusDescription, QuestionInstanceStatusId = questionEntity.QuestionInstanceStatusId, QuestionTypeId = questionEntity.QuestionTypeId, ParentId = questionEntity.ParentId, SelectedAnswers = questionEntity.SelectedAnswers, SubQuestions = questionEntity.SubQuestions, QuestionInstanceGuid = questionEntity.QuestionInstanceGuid, AuditInstanceGuid = questionEntity.AuditInstanceGuid, ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid, AnswerScores = questionEntity.AnswerScores };
                        await GenericAuditService.Instance.SaveAnswer(instanceDetailsDto);
                        // The view-model handler that SaveTextClicked calls with TextValue
                        // receives the comment text here.
                        ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question"); return;
                    }
                    // The exit log sits inside the null check, so an editor with no bound question
                    // logs an entry without an exit.
                    LoggingManager.Exit("OnDoneClicked", "AuditQuestionsControlView");
                }
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Enables or disables the NotesEditor element by name, according to the focused editor's
        /// question, whichever editor raised the focus event.
        /// </summary>
        async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                QuestionModel question = (sender as Editor).BindingContext as QuestionModel;
                // With no bound question, the editor's enabled state is left unchanged.
                if (question != null)
                {
                    if (question.IsAccessible)
                    {
                        // Focus alone marks the comment as changed, before any text is typed.
                        ApplicationContext.IsCommentChanged = true;
                        NotesEditor.IsEnabled = true;
                    }
                    else
                    {
                        // The editor is disabled before the message is awaited, so it is already
                        // disabled while the message shows.
                        NotesEditor.IsEnabled = false;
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
    }
}
