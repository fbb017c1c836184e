/*
 * Implements a dimmed, full-screen overlay that lists sub-questions and saves an audit answer when
 * the user taps an answer button, picks a date, time or list item, or leaves a numeric entry. Each
 * handler reads the QuestionModel bound to the sending control and refuses with a message if
 * IsAccessible is false. Otherwise it recolours the answer slots, wraps the chosen answer in a
 * QuestionInstanceDetailsDto and awaits GenericAuditService.Instance.SaveAnswer. Most button
 * handlers then ask the view model held on ApplicationContext to recheck section completion,
 * refresh IsSubmitEnabled when online, and show a toast. The handlers that await are async void,
 * so each one catches its own exceptions and logs them through LoggingManager.
 */
namespace Evsavik.Controls
{
    using System;
    using System.Linq;
    using Evsavik.Dtos.Audits;
    using Evsavik.Helpers;
    using Evsavik.Models;
    using Evsavik.Services;
    using Evsavik.ViewModel.Audit;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    // ReSharper disable once RedundantExtendsListEntry

    [XamlCompilation(XamlCompilationOptions.Compile)]

    // ReSharper disable once RedundantExtendsListEntry
    public partial class SubQuestionsPopOverControl : StackLayout
    {
        #region Constructors

        /// <summary>
        /// Builds the overlay from XAML, tints it, sizes it past the screen height and stops list
        /// rows from staying selected. Any failure during this setup is logged and swallowed, so a
        /// broken XAML load leaves a partly built control rather than throwing into the page that
        /// creates it.
        /// </summary>
        public SubQuestionsPopOverControl()
        {
            try
            {
                // InitializeComponent has to run first because it creates SubQuestionsListView,
                // which the event wiring below dereferences; moving the wiring above it would
                // throw and land in the catch.
                this.InitializeComponent();
                // Black at 0.4 alpha, so the page underneath stays visible but dimmed behind the
                // pop-over.
                this.BackgroundColor = new Color(0, 0, 0, 0.4);
                // Requests the stored screen height plus 10 units, so a screen height of 800 gives
                // a HeightRequest of 810 and the layout reaches past the bottom edge.
                this.HeightRequest = ApplicationContext.ScreenHeight + 10;
                // Clearing SelectedItem right after a selection means no row stays highlighted,
                // and tapping the same row again raises ItemSelected again. Setting it to null
                // raises the event once more with a null item; the handler then sets null again,
                // which is no change, so it does not loop.
                this.SubQuestionsListView.ItemSelected += (sender, args) =>
                {
                    this.SubQuestionsListView.SelectedItem = null;
                };
            }
            catch (Exception ex)
            {
                // Logged only; the control is still returned to its creator even if
                // InitializeComponent or the wiring failed.
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Settable view model reference. The handlers in this class do not read it; they all go to
        /// ApplicationContext.QuestionDetailWithSectionsViewModel for section checks, submit state,
        /// text saving and toasts.
        /// </summary>
        public QuestionDetailWithSectionsViewModel QuestionDetailWithSectionsViewModel { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the pop-over by hiding it. Nothing is saved, cleared or reset, so answers already
        /// sent stay stored and the control shows the same content if made visible again.
        /// </summary>
        private void DoneBtnClicked(object sender, EventArgs e)
        {
            this.IsVisible = false;
        }

        /// <summary>
        /// Records a Yes, or Compliant, answer for the QuestionModel bound to the tapped button.
        /// The steps shared with the other button handlers run in this order: access check,
        /// recolour slots, pick one answer by its description, build the DTO, await the save, then
        /// section completion, submit state and toast.
        /// </summary>
        private async void YesBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // A direct cast, so this handler must only be wired to Button events; any other
                // sender throws InvalidCastException, which the catch logs without saving
                // anything.
                var btnSender = (Button)sender;
                // Placeholder only; both branches below replace it with a one-item list.
                var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();

                // A binding context that is not a QuestionModel skips all work and falls straight
                // through to the exit log.
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    // Inaccessible questions are neither recoloured nor saved; the else branch
                    // informs the user and returns early.
                    if (questionEntity.IsAccessible)
                    {
                        // Slot one is the Yes slot. For ordinary types it gets #05c07c; for
                        // YesNoInverse and YesNoNaInverse it gets #d61317, the colour NoBtnClicked
                        // gives No on ordinary types. Slots two and three always go to #D3D3D3.
                        // Example: AnswerType "YesNo" gives slot one #05c07c; AnswerType
                        // "YesNoInverse" gives #d61317.
                        if (questionEntity.AnswerType != "YesNoNaInverse" && questionEntity.AnswerType != "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#05c07c");
                            questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        }
                        else if (questionEntity.AnswerType == "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#d61317");
                            questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        }
                        else
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#d61317");
                            questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        }

                        // The button text picks the answer description: exactly "Compliant" looks
                        // up "Compliant", any other text, such as "Yes", looks up "Yes". The
                        // comparison is exact and case-sensitive, so "compliant" would select the
                        // Yes answer.
                        if (btnSender.Text != "Compliant")
                        {
                            // FirstOrDefault returns null when no answer carries this description,
                            // and that null is still wrapped in the one-item list sent as
                            // SelectedAnswers.
                            var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Yes");

                            selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };
                        }
                        else
                        {
                            var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Compliant");

                            selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };
                        }

                        // Copies the question's identifying, descriptive and scoring fields into
                        // the save DTO. Id comes from QuestionInstanceId; Answers carries the full
                        // answer set while SelectedAnswers carries only the one answer chosen
                        // above.
                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before every follow-up step, so the section, submit and toast
                        // calls start only after SaveAnswer has returned; if it throws, none of
                        // them run and the exception is logged.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // A SectionId of 0 skips the section completion check; any other value is
                        // passed through as is.
                        if (questionEntity.SectionId != 0)
                        {
                            // Runs after the save has been awaited, so it does not start while
                            // SaveAnswer is still in progress.
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // IsSubmitEnabled is refreshed only when NetworkConnectionStatus reports a
                        // connection; offline, it keeps whatever value it had before this tap.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            // A zero AuditInstanceId also skips the refresh, even when online.
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled = await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // The toast is shown whether or not the submit state was refreshed above.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        // Returning here skips LoggingManager.Exit, so a refused tap leaves an
                        // Enter log entry with no matching Exit.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                // Catching here keeps exceptions, including those thrown after an await, from
                // escaping this async void handler; they are only logged and the user is not told
                // the save failed.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Mirror of YesBtnClicked for the No, or Not Compliant, answer: slot two is highlighted
        /// instead of slot one, and the answer is looked up by "No" or "Not Compliant". The save
        /// and follow-up order is the same, apart from the submit-state gate noted below.
        /// </summary>
        private async void NoBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Direct cast again, so the handler must be attached only to Button events.
                var btnSender = (Button)sender;
                var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();

                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // Slot two is the No slot: #d61317 for ordinary types and Color.Green for
                        // either inverse type; slots one and three go to #D3D3D3. Example:
                        // AnswerType "YesNoNaInverse" reaches the else branch and gives slot two
                        // Color.Green.
                        if (questionEntity.AnswerType != "YesNoNaInverse" && questionEntity.AnswerType != "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerTwoColor = Color.FromHex("#d61317");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        }
                        else if (questionEntity.AnswerType == "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerTwoColor = Color.Green; ;
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        }
                        else
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerTwoColor = Color.Green;
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        }

                        // Only the exact text "NotCompliant", written without a space, selects the
                        // answer described "Not Compliant" with a space; every other button text,
                        // such as "No", selects "No".
                        if (btnSender.Text != "NotCompliant")
                        {
                            // A null from FirstOrDefault, when no answer is described "No", is
                            // still placed in SelectedAnswers.
                            var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "No");

                            selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };
                        }
                        else
                        {
                            var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Not Compliant");

                            selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };
                        }

                        // Same field mapping as in YesBtnClicked; only SelectedAnswers differs.
                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited first, so the checks below only follow a save that returned
                        // without throwing.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped when the question has no section, that is SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            // Unlike the other button handlers, this gate tests the DTO's Id,
                            // which is the question's QuestionInstanceId, rather than
                            // AuditInstanceId; a question with instance id 0 skips the refresh
                            // even when online.
                            if (questionsDto.Id != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // Shown after the save and checks, whether or not the submit state was
                        // refreshed.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        // Returning skips the exit log, as in the other handlers.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                LoggingManager.Exit();
            }
            catch (Exception er)
            {
                LoggingManager.Error(er);
            }
        }

        /// <summary>
        /// Records the N/A answer for a Yes/No question. Slot three gets #f6f6f6 and slots one and
        /// two #D3D3D3 for every AnswerType, and unlike the Yes and No handlers the button text
        /// plays no part in choosing the answer.
        /// </summary>
        private async void NotBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Direct cast; a non-Button sender throws and is logged.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // The AnswerType branches used by the Yes and No handlers are absent here,
                        // so inverse and ordinary questions get the same N/A colours.
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#f6f6f6");

                        // Looks up the answer described exactly "N/A"; NotAmberBtnClicked uses the
                        // same lookup for its own question type. No match yields a null entry in
                        // SelectedAnswers.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "N/A");

                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };

                        // Same field mapping as the Yes and No handlers.
                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up checks, which are skipped if it throws.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Section completion is only rechecked for questions that belong to a
                        // section, that is SectionId not 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Submit state is refreshed only online and only for a non-zero
                        // AuditInstanceId.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // The toast follows every successful save here, online or not.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        // The early return skips LoggingManager.Exit.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves free text for the bound QuestionModel. The text goes into the answer whose
        /// description is null, empty or whitespace, that answer is saved, and
        /// SaveTextCommandHandler on the shared view model is then called with the same text. No
        /// toast is shown here, unlike the button handlers.
        /// </summary>
        private async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                var btnSender = (Button)sender;
                // An as-cast, so a non-QuestionModel binding context gives null and every later
                // step is skipped, including SaveTextCommandHandler.
                var questionEntity = btnSender.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // The text answer is taken to be the first one with a blank description;
                        // if every answer has a description, none is found.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));

                        // With no blank-description answer nothing is saved and the section check
                        // is skipped, but the submit-state refresh and SaveTextCommandHandler
                        // below still run.
                        if (getAnswer != null)
                        {
                            // Stores the typed text on the chosen answer before it is wrapped into
                            // SelectedAnswers, so the saved answer carries the question's current
                            // TextValue.
                            getAnswer.TextValue = questionEntity.TextValue;

                            var selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };

                            // Same field mapping as the button handlers, with the text-bearing
                            // answer as the only selected answer.
                            var questionsDto = new QuestionInstanceDetailsDto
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
                                SelectedAnswers = selectedAnswer,
                                SubQuestions = questionEntity.SubQuestions,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores
                            };

                            // Awaited before the section check so that check runs only after a
                            // save that did not throw.
                            await GenericAuditService.Instance.SaveAnswer(questionsDto);

                            // Section completion is rechecked only for a non-zero SectionId and
                            // only when an answer was saved.
                            if (questionEntity.SectionId != 0)
                            {
                                await ApplicationContext.QuestionDetailWithSectionsViewModel
                                        .CheckSectionCompletion(questionEntity.SectionId);
                            }

                        }
                        // This check sits outside the getAnswer block, so IsSubmitEnabled can be
                        // refreshed even when no text answer was found and nothing was saved.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            // A zero AuditInstanceId skips the refresh, as in the button handlers.
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        // Returning here also skips the SaveTextCommandHandler call below, so text
                        // for an inaccessible question is not passed on.
                        return;
                    }
                }

                // Reached only for a bound QuestionModel whose IsAccessible is true, since the
                // inaccessible path returned above; runs after the save and checks have finished.
                if (questionEntity != null)
                {
                    // Hands the same TextValue to the view model after the service save; this call
                    // is not awaited.
                    ApplicationContext.QuestionDetailWithSectionsViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records the Green answer of a four-slot rating question: slot one gets #05c07c and slots
        /// two to four #D3D3D3. Green, Amber, Red and NotAmber each set all four slot colours, so
        /// after any of them exactly one slot is not #D3D3D3.
        /// </summary>
        private async void GreenBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();

                // Direct cast; only Button events should be wired here.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#05c07c");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerFourColor = Color.FromHex("#D3D3D3");

                        // Exact, case-sensitive match on "Green"; a null result is still added to
                        // SelectedAnswers.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Green");

                        // Built with Add rather than an initializer, giving the same one-item list
                        // as the other handlers.
                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();
                        selectedAnswer.Add(getAnswer);

                        // Same field mapping as the other handlers.
                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up steps, which are skipped if it throws.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Only questions with a non-zero SectionId trigger the section check.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Submit state is refreshed only online and only for a non-zero
                        // AuditInstanceId.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // The toast follows each successful save.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        // The early return skips the exit log.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records the Amber answer of a four-slot rating question: slot two gets #ffbf00 and slots
        /// one, three and four #D3D3D3. The rest of the flow matches GreenBtnClicked.
        /// </summary>
        private async void AmberBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Direct cast to Button; any other sender throws and is logged.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#ffbf00");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerFourColor = Color.FromHex("#D3D3D3");

                        // Exact match on "Amber"; a null result is still sent as the single
                        // selected answer.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Amber");

                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();
                        selectedAnswer.Add(getAnswer);

                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited first, so section and submit checks only follow a save that
                        // returned.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped for SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Submit state is left untouched when offline.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // Shown after the save and checks.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records the Red answer of a four-slot rating question: slot three gets #d61317, the same
        /// colour the Yes/No handlers use, and the other three slots #D3D3D3.
        /// </summary>
        private async void RedBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Direct cast to Button.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#d61317");
                        questionEntity.AnswerFourColor = Color.FromHex("#D3D3D3");

                        // Exact match on "Red"; a null result is still wrapped and sent.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Red");

                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();
                        selectedAnswer.Add(getAnswer);

                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up steps.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped for questions with SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Both a network connection and a non-zero AuditInstanceId are needed for
                        // the submit-state refresh.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // The toast follows each successful save.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The N/A option of the four-slot rating: slot four gets #add8e6 and slots one to three
        /// #D3D3D3. Its Enter and Exit log calls pass the label "N/ABtnClicked" instead of the
        /// default used elsewhere.
        /// </summary>
        private async void NotAmberBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("N/ABtnClicked");

                // Direct cast to Button.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerFourColor = Color.FromHex("#add8e6");

                        // Same "N/A" lookup as NotBtnClicked; which question types reach this
                        // handler depends on the XAML wiring.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "N/A");

                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();
                        selectedAnswer.Add(getAnswer);

                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up steps, which are skipped if it throws.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped for SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Refresh needs a connection and a non-zero AuditInstanceId.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // The toast follows each successful save.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                // Uses the same label as the Enter call so the two entries pair up; the early
                // return above skips it.
                LoggingManager.Exit("N/ABtnClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records the Fully met answer of a three-slot question: slot one gets #008000 and slots
        /// two and three #D3D3D3. AnswerFourColor is not touched here, unlike the four-slot rating
        /// handlers.
        /// </summary>
        private async void FullyBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Direct cast to Button.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#008000");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");

                        // Exact match on "Fully met", lower-case m; "Fully Met" would not match
                        // and a null would be sent.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Fully met");

                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();
                        selectedAnswer.Add(getAnswer);

                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up steps.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped for SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Refresh needs a connection and a non-zero AuditInstanceId.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                            }
                        }

                        // The toast follows each successful save.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records the Partially met answer of a three-slot question: slot two gets #ffbf00, the
        /// same colour as Amber, and slots one and three #D3D3D3; AnswerFourColor is left as it
        /// was.
        /// </summary>
        private async void PartiallyBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Direct cast to Button.
                var btnSender = (Button)sender;
                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#ffbf00");
                        questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");

                        // Exact match on "Partially met"; a null result is still sent.
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Partially met");

                        var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();
                        selectedAnswer.Add(getAnswer);

                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up steps.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped for SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Refresh needs a connection and a non-zero AuditInstanceId.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                                    await ApplicationContext
                                        .QuestionDetailWithSectionsViewModel
                                        .CheckComplete();
                            }
                        }

                        // The toast follows each successful save.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the date chosen in a DatePicker when it raises a focus event. Every answer of the
        /// question is copied with TextValue set to the date text, and all copies are sent as
        /// SelectedAnswers. It neither logs Enter and Exit nor refreshes section completion, submit
        /// state or the toast.
        /// </summary>
        private async void Ondateselected(object sender, FocusEventArgs e)
        {
            try
            {
                // The as-casts give null for an unexpected sender or binding context; the member
                // access that follows then throws NullReferenceException, which the catch logs,
                // and nothing is saved.
                var questionEntity = (sender as DatePicker).BindingContext as QuestionModel;
                // DateTime.ToString() with no format uses the current culture's general pattern,
                // which includes the time of day, so the saved text depends on the device's
                // culture settings.
                var textValue = (sender as DatePicker).Date.ToString();

                // Filled with one copy per answer below rather than a single chosen answer.
                var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();

                if (questionEntity.IsAccessible)
                {
                    // Builds new AnswerListDto copies rather than editing the question's answers,
                    // so questionEntity.Answers keeps its old TextValue while SelectedAnswers
                    // carries the new one. An empty Answers list gives an empty SelectedAnswers.
                    foreach (var item in questionEntity.Answers)
                    {
                        // Every field is carried over from the source answer except TextValue,
                        // which is replaced by the picked date.
                        var items = new AnswerListDto
                        {
                            Action = item.Action,
                            AnswerDescription = item.AnswerDescription,
                            ActionCreated = item.ActionCreated,
                            ActionId = item.ActionId,
                            AnswerId = item.AnswerId,
                            AnswerSetId = item.AnswerSetId,
                            Comment = item.Comment,
                            HexColor = item.HexColor,
                            IncorporateIntoHomeActionPlan = item.IncorporateIntoHomeActionPlan,
                            PredefineActionCreation = item.PredefineActionCreation,
                            ProduceAction = item.ProduceAction,
                            QuestionInstanceId = item.QuestionInstanceId,
                            QuestionScoreId = item.QuestionScoreId,
                            QuestionTypeId = item.QuestionTypeId,
                            ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                            ShowScore = item.ShowScore,
                            ShowSubQuestion = item.ShowSubQuestion,
                            TextValue = textValue,
                            Value = item.Value,
                            ActionRecommended = item.ActionRecommended,
                            SuggestedActionTitle = item.SuggestedActionTitle,
                            SuggestedActionDescription = item.SuggestedActionDescription,
                        };

                        selectedAnswer.Add(items);
                    }

                    // Answers here is the question's own list without the new text; only
                    // SelectedAnswers holds the date.
                    var questionsDto = new QuestionInstanceDetailsDto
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
                        SelectedAnswers = selectedAnswer,
                        SubQuestions = questionEntity.SubQuestions,
                        AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                        ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                        QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                        AnswerScores = questionEntity.AnswerScores
                    };

                    // The save is the last step; unlike the button handlers, no section, submit or
                    // toast refresh follows.
                    await GenericAuditService.Instance.SaveAnswer(questionsDto);
                }
                else
                {
                    // No return follows this message, and none is needed since nothing comes after
                    // the if-else.
                    await Helper.InformUser("You don't have access to this question");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the time chosen in a TimePicker when it raises a focus event, using the same steps
        /// as Ondateselected: copy every answer with the time as TextValue, send all copies as
        /// SelectedAnswers, and save with no follow-up refresh or Enter and Exit logging.
        /// </summary>
        private async void Handle_PropertyChanged(object sender, FocusEventArgs e)
        {
            try
            {
                // A non-TimePicker sender or non-QuestionModel context leads to a
                // NullReferenceException on the next member access, logged by the catch.
                var questionEntity = (sender as TimePicker).BindingContext as QuestionModel;
                // TimePicker.Time is a TimeSpan, whose parameterless ToString uses the invariant
                // [-][d.]hh:mm:ss form, so a pick of 2:30 PM is saved as 14:30:00 regardless of
                // culture.
                var textValue = (sender as TimePicker).Time.ToString();

                var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();

                if (questionEntity.IsAccessible)
                {
                    // Copies rather than edits each answer, so the question's own Answers keep
                    // their previous TextValue; no answers means an empty SelectedAnswers.
                    foreach (var item in questionEntity.Answers)
                    {
                        // All fields come from the source answer except TextValue, which takes the
                        // picked time.
                        var items = new AnswerListDto
                        {
                            Action = item.Action,
                            AnswerDescription = item.AnswerDescription,
                            ActionCreated = item.ActionCreated,
                            ActionId = item.ActionId,
                            AnswerId = item.AnswerId,
                            AnswerSetId = item.AnswerSetId,
                            Comment = item.Comment,
                            HexColor = item.HexColor,
                            IncorporateIntoHomeActionPlan = item.IncorporateIntoHomeActionPlan,
                            PredefineActionCreation = item.PredefineActionCreation,
                            ProduceAction = item.ProduceAction,
                            QuestionInstanceId = item.QuestionInstanceId,
                            QuestionScoreId = item.QuestionScoreId,
                            QuestionTypeId = item.QuestionTypeId,
                            ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                            ShowScore = item.ShowScore,
                            ShowSubQuestion = item.ShowSubQuestion,
                            TextValue = textValue,
                            Value = item.Value,
                            ActionRecommended = item.ActionRecommended,
                            SuggestedActionTitle = item.SuggestedActionTitle,
                            SuggestedActionDescription = item.SuggestedActionDescription,
                        };

                        selectedAnswer.Add(items);
                    }

                    // Answers holds the question's untouched list; the time travels only in
                    // SelectedAnswers.
                    var questionsDto = new QuestionInstanceDetailsDto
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
                        SelectedAnswers = selectedAnswer,
                        SubQuestions = questionEntity.SubQuestions,
                        QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                        AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                        ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                        AnswerScores = questionEntity.AnswerScores
                    };

                    // Last step; no section, submit or toast refresh follows.
                    await GenericAuditService.Instance.SaveAnswer(questionsDto);
                }
                else
                {
                    // Nothing follows the if-else, so no return is needed after this message.
                    await Helper.InformUser("You don't have access to this question");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the text of an Entry when it raises a focus event, with the same copy-every-answer
        /// scheme as the date and time handlers plus Enter and Exit logging. The text is stored as
        /// typed; nothing here parses it or checks that it is numeric.
        /// </summary>
        private async void OnNumericQuestionAnswered(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter();

                // As-casts; an unexpected sender or binding context causes a
                // NullReferenceException on the next access, which the catch logs.
                var questionEntity = (sender as Entry).BindingContext as QuestionModel;
                // Taken unchanged from the Entry, with no trimming, parsing or range check;
                // whatever Text holds, including an empty value, becomes TextValue of every copy.
                var textValue = (sender as Entry).Text;

                var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();

                if (questionEntity.IsAccessible)
                {
                    // One copy per answer, each with the entry text; an empty Answers list leads
                    // to an empty SelectedAnswers.
                    foreach (var item in questionEntity.Answers)
                    {
                        // Every field except TextValue is copied from the source answer.
                        var items = new AnswerListDto
                        {
                            Action = item.Action,
                            AnswerDescription = item.AnswerDescription,
                            ActionCreated = item.ActionCreated,
                            ActionId = item.ActionId,
                            AnswerId = item.AnswerId,
                            AnswerSetId = item.AnswerSetId,
                            Comment = item.Comment,
                            HexColor = item.HexColor,
                            IncorporateIntoHomeActionPlan = item.IncorporateIntoHomeActionPlan,
                            PredefineActionCreation = item.PredefineActionCreation,
                            ProduceAction = item.ProduceAction,
                            QuestionInstanceId = item.QuestionInstanceId,
                            QuestionScoreId = item.QuestionScoreId,
                            QuestionTypeId = item.QuestionTypeId,
                            ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                            ShowScore = item.ShowScore,
                            ShowSubQuestion = item.ShowSubQuestion,
                            TextValue = textValue,
                            Value = item.Value,
                            ActionRecommended = item.ActionRecommended,
                            SuggestedActionTitle = item.SuggestedActionTitle,
                            SuggestedActionDescription = item.SuggestedActionDescription,
                        };

                        selectedAnswer.Add(items);
                    }

                    // Answers is the question's own list; only SelectedAnswers carries the new
                    // text.
                    var questionsDto = new QuestionInstanceDetailsDto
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
                        SelectedAnswers = selectedAnswer,
                        SubQuestions = questionEntity.SubQuestions,
                        AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                        ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                        QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                        AnswerScores = questionEntity.AnswerScores
                    };

                    // Last step before the exit log; no section, submit or toast refresh follows.
                    await GenericAuditService.Instance.SaveAnswer(questionsDto);
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    // Returning here skips LoggingManager.Exit.
                    return;
                }

                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the item picked in a Picker by matching its text against answer descriptions. It
        /// rechecks section completion and shows the toast like the button handlers, but refreshes
        /// IsSubmitEnabled without checking the network or AuditInstanceId.
        /// </summary>
        private async void OnAbuseSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter();

                // Direct cast, so the handler must only be attached to Picker events; any other
                // sender throws and is logged.
                var btnSender = (Picker)sender;
                var selectedAnswer = new System.Collections.Generic.List<AnswerListDto>();

                if (btnSender.BindingContext is QuestionModel questionEntity)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // SelectedItem.ToString() is evaluated for each answer tested until one
                        // matches. If nothing is selected, SelectedItem is null and the call
                        // throws NullReferenceException, which the catch logs, so nothing is
                        // saved; with an empty Answers list the lambda never runs and null is
                        // saved. Example: picking "Yes" selects the first answer described "Yes".
                        var getAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == btnSender.SelectedItem.ToString());

                        // Replaces the empty placeholder list with the one matched answer, or a
                        // null entry when there is no match.
                        selectedAnswer = new System.Collections.Generic.List<AnswerListDto> { getAnswer };

                        // Same field mapping as the button handlers.
                        var questionsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = selectedAnswer,
                            SubQuestions = questionEntity.SubQuestions,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };

                        // Awaited before the follow-up steps, which are skipped if it throws.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Skipped for SectionId 0.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel
                                    .CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Runs on every save, online or not and whatever the AuditInstanceId,
                        // unlike the gated refresh in the button handlers.
                        ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled =
                            await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();

                        // The toast follows each successful save.
                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        // The early return skips the exit log.
                        return;
                    }

                }

                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                // Logged only; the Picker keeps its new selection even if the save failed.
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
