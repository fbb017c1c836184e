/*
 * Handles the taps and edits inside one audit question row whose binding context is a
 * QuestionModel. The three answer frames pick "Fully met", "Partially met" or "Not met", and a
 * separate handler stores a free-text answer. The other handlers save comments, gate the notes
 * editor and push pages for sub-questions, references and attachments. Every save handler checks
 * IsAccessible first, builds a QuestionInstanceDetailsDto from the model, copies the selection
 * into the shared ApplicationContext.GenericAuditViewModelViewModel.QuestionsList and awaits
 * GenericAuditService.Instance.SaveAnswer. Only after that save do the section-completion and
 * submit-enablement checks run.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Dtos.Audits;
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Services;
using Evsavik.Views.Audit;
using Xamarin.Forms;
using Evsavik.Views;
using Evsavik.Models;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Evsavik.Controls.GenericAuditControls
{
    public partial class MetTypeControl : ContentView
    {
        /// <summary>
        /// Navigation stack handed in by the host page. It is used to push the sub-question,
        /// reference and attachment pages on top of the current one.
        /// </summary>
        INavigation navigation;
        /// <summary>
        /// Binding context is set to the question so the XAML bindings, and the BindingContext that
        /// each tapped element inherits, resolve to this same QuestionModel instance.
        /// </summary>
        public MetTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            InitializeComponent();
            this.BindingContext = questionModel;
            this.navigation = navigation;
        }



        /// <summary>
        /// Opens the sub-question page for the tapped image's question. A sender that is not an
        /// Image makes the cast throw, and the catch below logs it.
        /// </summary>
        private void NavigateToSubQuestions(object sender, EventArgs e)
        {
            try
            {
                var i = (Image)sender;
                var questionEntity = (i.BindingContext as QuestionModel);//We get the question entity from the UI and process further.
                // The global current question id is set before the lookup, so it changes even when
                // no sub-questions are found and no page is pushed.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;

                // Lookup prefers the GUID when it is non-blank and present in QuestionsList. A
                // blank GUID, or a GUID with no match, falls through to the id search in the else
                // branch. For example, a GUID of "" with QuestionInstanceId 42 matches the list
                // entry whose id is 42.
                if (!string.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) &&
                    ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(
                        x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid) != null)
                {
                    // SubQuestions is read from the shared list entry, not from questionEntity
                    // itself, so the view model's copy decides what is shown.
                    var details = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(
                        x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)?.SubQuestions;
                    // A null or empty sub-question list leaves the user on the current page with
                    // nothing pushed.
                    if (details != null && details.ToList().Count > 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(details.ToList());
                        // The push is not awaited, so the handler returns as soon as navigation
                        // has started.
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
                else
                {
                    // Fallback lookup by numeric QuestionInstanceId, used when the GUID route did
                    // not apply.
                    var details = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(
                        x => x.QuestionInstanceId ==
                             questionEntity.QuestionInstanceId)?.SubQuestions;
                    if (details != null && details.ToList().Count > 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(details.ToList());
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
        /// Records "Fully met" for the question behind the tapped Frame, saves it, then refreshes
        /// sub-questions, section completion and submit state. It shares this flow with the
        /// Partially and Not met handlers.
        /// </summary>
        async void FullyBtnClicked(object sender, EventArgs e)
        {
            try
            {
                // Enter and Exit are logged as a pair under "AuditQuestionsControlView". Exit is
                // not reached on the inaccessible early return or when an exception is thrown.
                LoggingManager.Enter("FullyBtnClicked", "AuditQuestionsControlView");

                var frame = (Frame)sender;
                var questionEntity = (frame.BindingContext as QuestionModel);//We get the question entity from the UI and process further.
                List<AnswerListDto> selectedAnswers = new List<AnswerListDto>();
                // A Frame without a QuestionModel context skips all work and logs only the exit.
                if (questionEntity!=null)
                {
                    // The access check comes before any colour or answer change, so an
                    // inaccessible question keeps its current display and stored selection.
                    if (!questionEntity.IsAccessible)
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }

                    // Of the three answer slots, only the first gets its own colour (#05c07c). The
                    // other two are set back to #D3D3D3, so one slot at a time shows as chosen.
                    questionEntity.AnswerOneColor = Color.FromHex("#05c07c");
                    questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                    questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                    // The answer is matched by an exact, case-sensitive AnswerDescription of
                    // "Fully met". FirstOrDefault yields null when no answer carries that text,
                    // and that value is what gets added below.
                    var selectedAnswer =
                        questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Fully met");

                    // The new list holds only this answer, so any earlier selection is replaced
                    // rather than added to. This gives the three buttons single-choice behaviour.
                    selectedAnswers.Add(selectedAnswer);

                    // The DTO mirrors the model field by field. Id takes QuestionInstanceId, and
                    // SelectedAnswers takes the fresh one-item list instead of the model's
                    // previous selection.
                    var questionsDto = new QuestionInstanceDetailsDto()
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
                        AnswerScores = questionEntity.AnswerScores,
                    };
                    // The shared view-model copy of the question gets the same selection list,
                    // found by GUID when the GUID is not null, otherwise by a non-zero id. When
                    // the GUID is null and the id is 0, no list entry is updated, but the save
                    // below still runs.
                    if (questionEntity.QuestionInstanceGuid != null)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                x => x.QuestionInstanceGuid ==
                                     questionEntity.QuestionInstanceGuid).FirstOrDefault()
                            .SelectedAnswers = selectedAnswers;
                    }
                    else if (questionEntity.QuestionInstanceId != default(long))
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                x => x.QuestionInstanceId ==
                                     questionEntity.QuestionInstanceId).FirstOrDefault()
                            .SelectedAnswers = selectedAnswers;
                    }

                    // The save is awaited before the follow-up steps, so they see the saved state.
                    // If it throws, control jumps to the catch and none of the later steps run.
                    await GenericAuditService.Instance.SaveAnswer(questionsDto);
                    // AreSubQuestionsAvailable is only ever set to true here. A question without
                    // sub-questions keeps whatever value it already had.
                    if (questionEntity.SubQuestions != null &&
                        questionEntity.SubQuestions.ToList().Any())
                    {
                        questionEntity.AreSubQuestionsAvailable = true;
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(
                            questionEntity.SubQuestions.ToList());
                    }

                    // A SectionId of 0 means no section to check, so the completion check is
                    // skipped.
                    if (questionEntity.SectionId != default(long))
                    {
                        await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(
                            questionEntity.SectionId);
                    }

                    // Submit enablement is recalculated only when a network connection is reported
                    // and the audit instance id is non-zero. When offline, IsSubmitEnabled keeps
                    // its previous value.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus()&& questionEntity.AuditInstanceId !=0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled =
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                    }
                    // Clearing the background after a successful answer removes any highlight
                    // bound to BackgroundFrameColor.
                    questionEntity.BackgroundFrameColor = Color.Transparent;
                    await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                }
                LoggingManager.Exit("FullyBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // On any failure the shared BusyCounter is forced back to zero, however many
                // increments happened before the exception.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as FullyBtnClicked, but it selects the "Partially met" answer and colours the
        /// middle slot.
        /// </summary>
        async void PartiallyBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("PartiallyBtnClicked", "AuditQuestionsControlView");
                var frame = (Frame)sender;
                var questionEntity = (frame.BindingContext as QuestionModel);//We get the question entity from the UI and process further.
                List<AnswerListDto> selectedAnswers = new List<AnswerListDto>();
                if (questionEntity!=null)
                {
                    if (!questionEntity.IsAccessible)
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    // Only the second slot gets its own colour (#ffbf00). The first and third go
                    // back to #D3D3D3.
                    questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                    questionEntity.AnswerTwoColor = Color.FromHex("#ffbf00");
                    questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");

                    // Exact text match on "Partially met". The same null result applies when no
                    // answer has this description.
                    var selectedAnswer =
                        questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Partially met");

                    selectedAnswers.Add(selectedAnswer);

                    QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto()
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
                    // Same GUID-then-id update of the shared list entry as in the Fully met
                    // handler.
                    if (questionEntity.QuestionInstanceGuid != null)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                x => x.QuestionInstanceGuid ==
                                     questionEntity.QuestionInstanceGuid).FirstOrDefault()
                            .SelectedAnswers = selectedAnswers;
                    }
                    else if (questionEntity.QuestionInstanceId != default(long))
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                x => x.QuestionInstanceId ==
                                     questionEntity.QuestionInstanceId).FirstOrDefault()
                            .SelectedAnswers = selectedAnswers;
                    }

                    await GenericAuditService.Instance.SaveAnswer(questionsDto);

                    if (questionEntity.SubQuestions != null &&
                        questionEntity.SubQuestions.ToList().Any())
                    {
                        questionEntity.AreSubQuestionsAvailable = true;
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(
                            questionEntity.SubQuestions.ToList());
                    }

                    if (questionEntity.SectionId != default(long))
                    {
                        await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(
                            questionEntity.SectionId);
                    }

                    // The DTO's AuditInstanceId is a copy of questionEntity.AuditInstanceId, so
                    // this test behaves like the Fully met handler's.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionsDto.AuditInstanceId != 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled =
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                    }

                    questionEntity.BackgroundFrameColor = Color.Transparent;
                    await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                }
                LoggingManager.Exit("PartiallyBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same flow again for the "Not met" answer. Unlike the other two answer handlers, it also
        /// resets BusyCounter after a normal run.
        /// </summary>
        async void NotmetBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("NotmetBtnClicked", "AuditQuestionsControlView");
                var frame = (Frame)sender;
                var questionEntity = (frame.BindingContext as QuestionModel);//We get the question entity from the UI and process further.
                List<AnswerListDto> selectedAnswers = new List<AnswerListDto>();
                if (questionEntity!=null)
                {
                    if (!questionEntity.IsAccessible)
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    // The third slot gets #d61317 and the first two go back to #D3D3D3.
                    questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                    questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                    questionEntity.AnswerThreeColor = Color.FromHex("#d61317");

                    // Exact text match on "Not met".
                    var selectedAnswer =
                        questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Not met");

                    selectedAnswers.Add(selectedAnswer);

                    QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto()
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
                        AnswerScores = questionEntity.AnswerScores,
                    };

                    // Same GUID-then-id update of the shared list entry as in the other answer
                    // handlers.
                    if (questionEntity.QuestionInstanceGuid != null)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                x => x.QuestionInstanceGuid ==
                                     questionEntity.QuestionInstanceGuid).FirstOrDefault()
                            .SelectedAnswers = selectedAnswers;
                    }
                    else if (questionEntity.QuestionInstanceId != default(long))
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                x => x.QuestionInstanceId ==
                                     questionEntity.QuestionInstanceId).FirstOrDefault()
                            .SelectedAnswers = selectedAnswers;
                    }

                    await GenericAuditService.Instance.SaveAnswer(questionsDto);

                    if (questionEntity.SubQuestions != null &&
                        questionEntity.SubQuestions.ToList().Any())
                    {
                        questionEntity.AreSubQuestionsAvailable = true;
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(
                            questionEntity.SubQuestions.ToList());
                    }

                    if (questionEntity.SectionId != default(long))
                    {
                        await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(
                            questionEntity.SectionId);
                    }

                    if (NetworkConnectionIdentifier.NetworkConnectionStatus()&& questionsDto.AuditInstanceId != 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled =
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                    }
                    questionEntity.BackgroundFrameColor = Color.Transparent;
                    await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                }
                // This reset also runs when the Frame had no QuestionModel. It does not run on the
                // inaccessible early return, which leaves the try before reaching it.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Exit("NotmetBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the reference page for the tapped label's question. It passes the full question
        /// list and all sections of the current audit from the shared view model.
        /// </summary>
        async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
                var referLabel = (Xamarin.Forms.Label)sender;
                var referenceEntity = (referLabel.BindingContext as QuestionModel);//We get the reference entity from the UI and process further.
                // There is no null check on the binding context. Any exception from here on is
                // caught and logged below.
                if (!referenceEntity.IsAccessible)
                {
                    await Helper.InformUser("You don't have access to this question");
                    return;
                }
                // The push is awaited, so the Exit log is written after navigation finishes.
                await navigation.PushAsync(new AddReferenceView(referenceEntity, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit, ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections, false));
                LoggingManager.Exit("ReferToQuestionClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens AddGuidanceView for the tapped label's question after the same access check.
        /// </summary>
        async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
                var attachmentLabel = (Xamarin.Forms.Label)sender;
                var questionEntity = (attachmentLabel.BindingContext as QuestionModel);

                // An inaccessible question shows the message and returns before any page is
                // pushed.
                if (!questionEntity.IsAccessible)
                {
                    await Helper.InformUser("You don't have access to this question");
                    return;
                }
                await navigation.PushAsync(new AddGuidanceView(questionEntity, false));
                LoggingManager.Exit("ManageAttachmentClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves a free-text answer. The answer whose AnswerDescription is null or whitespace is
        /// treated as the text slot, and it receives the question's TextValue before saving.
        /// </summary>
        async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");
                var textBtn = (Button)sender;
                var questionEntity = (textBtn.BindingContext as QuestionModel);//We get the question entity from the UI and process further.
                var selectedAnswers = new List<AnswerListDto>();
                if (questionEntity!=null)
                {
                    if (!questionEntity.IsAccessible)
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    // When no blank-description answer exists, nothing is saved and section
                    // completion is not checked. The submit recheck and SaveTextCommandHandler
                    // below still run.
                    var selectedAnswer =
                        questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));
                    if (selectedAnswer != null)
                    {
                        // This writes into the AnswerListDto object found in
                        // questionEntity.Answers, so the Answers collection in the DTO carries the
                        // new text as well as SelectedAnswers.
                        selectedAnswer.TextValue = questionEntity.TextValue;
                        selectedAnswers = new List<AnswerListDto>() { selectedAnswer };

                        var questionsDto = new QuestionInstanceDetailsDto()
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
                            AnswerScores = questionEntity.AnswerScores,
                        };
                        // Same GUID-then-id update of the shared list entry as in the answer
                        // handlers.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                    x => x.QuestionInstanceGuid ==
                                         questionEntity.QuestionInstanceGuid).FirstOrDefault()
                                .SelectedAnswers = selectedAnswers;
                        }
                        else if (questionEntity.QuestionInstanceId != default(long))
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(
                                    x => x.QuestionInstanceId ==
                                         questionEntity.QuestionInstanceId).FirstOrDefault()
                                .SelectedAnswers = selectedAnswers;
                        }

                        // Unlike the three answer buttons, this path loads no sub-questions and
                        // changes no colours or background.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        if (questionEntity.SectionId != default(long))
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(
                                questionEntity.SectionId);
                        }
                    }

                    // This check sits outside the selectedAnswer block, so it runs even when no
                    // text answer was saved.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus()&& questionEntity.AuditInstanceId !=0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.IsSubmitEnabled =
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                    }
                }
                // Repeats the null test because it sits outside the first block. The text is
                // passed to the view model whether or not a save happened.
                if (questionEntity != null)
                {
                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                LoggingManager.Exit("SaveTextClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Marks the global comment-changed flag on every text change. Nothing in this control
        /// clears it again.
        /// </summary>
        private async void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            ApplicationContext.IsCommentChanged = true;
        }




        /// <summary>
        /// On Done Clicked for Comment fields when enter in  comments in the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnDoneClicked(object sender, EventArgs e)
        {
            // The comment is saved together with the question's existing SelectedAnswers, so
            // finishing a comment never changes the chosen answer.
            try
            {
                LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
                var editor = (Editor)sender;
                // A null binding context skips the save and also skips the Exit log, which sits
                // inside the block.
                var questionEntity = editor.BindingContext as QuestionModel;//We get the question entity from the UI and process further.
                if (questionEntity!=null)
                {
                    // An inaccessible question returns before the comment is saved or the cancel
                    // option is shown.
                    if (!questionEntity.IsAccessible)
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    // The cancel-comment option is made visible before the save starts, so it
                    // shows even if the save then fails.
                    questionEntity.CancelCommentVisibility = true;
                    QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto()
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

                    await GenericAuditService.Instance.SaveAnswer(questionsDto);
                    // Receives the comment text, whereas SaveTextClicked passes TextValue to the
                    // same handler.
                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(
                        questionEntity.QuestionComment);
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
        /// Runs when the notes editor gains focus. For an inaccessible question it disables the
        /// NotesEditor element from the XAML before showing the message, which blocks typing into
        /// it.
        /// </summary>
        async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var editor = (Editor)sender;
                var questionEntity = editor.BindingContext as QuestionModel;//We get the question entity from the UI and process further.
                if (questionEntity!=null)
                {
                    if (!questionEntity.IsAccessible)
                    {
                        // Disables NotesEditor itself rather than the sender, so the field is
                        // locked even though focus already arrived.
                        NotesEditor.IsEnabled = false;
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    // Focusing an accessible question's editor counts as a comment change even
                    // before any text is typed, and the editor is re-enabled.
                    ApplicationContext.IsCommentChanged = true;
                    NotesEditor.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
