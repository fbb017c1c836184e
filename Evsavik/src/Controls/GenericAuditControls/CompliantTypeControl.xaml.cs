/*
 * Records answers for one audit question whose QuestionModel is this view's BindingContext. Each
 * handler first checks IsAccessible, then works in three steps. It recolours the answer controls,
 * writes the new SelectedAnswers onto the matching entry of the shared
 * ApplicationContext.GenericAuditViewModelViewModel.QuestionsList, and awaits
 * GenericAuditService.Instance.SaveAnswer with a QuestionInstanceDetailsDto copied from the
 * question. After saving, handlers may run the section completion check and, when online,
 * CheckComplete to set IsSubmitEnabled. The Yes and No handlers also show or hide the question's
 * children through ApplicationContext.AuditQuestionsView.ModifyUI. Other handlers open the
 * reference, attachment or sub-question pages on the INavigation given to the constructor, or set
 * ApplicationContext.IsCommentChanged.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Models;
using Evsavik.Views.Audit;
using Evsavik.Services;
using Xamarin.Essentials;

namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompliantTypeControl : ContentView
    {
        /// <summary>
        /// Navigation stack from the host, used by the handlers that push pages. It is stored as
        /// given and used without a null check, so those handlers need a non-null instance.
        /// </summary>
        INavigation navigation;

        /// <summary>
        /// The handlers read the question back from their sender's BindingContext. Child elements
        /// inherit the QuestionModel set here unless the XAML gives them their own context.
        /// </summary>
        public CompliantTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            // Builds the XAML elements, including NotesEditor, which NotesEntry_Focused reads. It
            // runs before the BindingContext is set, so the elements exist when binding starts.
            InitializeComponent();

            this.BindingContext = questionModel;
            this.navigation = navigation;
        }

        /// <summary>
        /// Finds this question's entry in QuestionsList and loads that entry's SubQuestions into
        /// the view model. It searches by guid when the guid is non-blank and present in the list,
        /// and otherwise by QuestionInstanceId. Only the guid path also pushes
        /// GenericAuditSubQuestionsControl. The id path loads the sub-questions without navigating.
        /// </summary>
        private void NavigateToSubQuestions(object sender, EventArgs e)
        {
            try
            {
                // The sender must be an Image. Any other sender type throws InvalidCastException,
                // which the catch below logs.
                var stackLayout = (Image)sender;
                var answersList = new List<AnswerListDto>();
                // A context that is not a QuestionModel gives null here, and the next line then
                // throws into the catch.
                var questionEntity = stackLayout.BindingContext as QuestionModel;
                // Stored in the shared context before the lookup, so code that reads
                // CurrentSelectedQuestionInstanceId sees this question even if no sub-questions
                // are found.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;
                // A guid of null, "" or whitespace, or a guid with no matching entry, sends
                // control to the id lookup. For example, a question with guid "" and id 12 is
                // found by id 12.
                if (!string.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid) != null)
                {
                    var subques = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)?.SubQuestions;

                    // A missing or empty sub-question list does nothing: nothing is loaded and
                    // there is no navigation.
                    if (subques != null && subques.ToList().Count > 0)
                    {
                        // The sub-questions are loaded into the view model before the push, so the
                        // new page finds them already in place.
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subques.ToList());
                        // PushAsync is not awaited. The handler returns as soon as the push
                        // starts.
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
                else
                {
                    // An id of 0 matches the first list entry whose QuestionInstanceId is also 0.
                    // The ?. leaves subques null when nothing matches.
                    var subques = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)?.SubQuestions;


                    if (subques != null && subques.ToList().Count > 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(subques.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The user sees no message.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records the "Compliant" answer for the bound question. It first updates sub-question
        /// visibility and colours. It then stores the selection in QuestionsList and saves it.
        /// After that it re-checks section and audit completion and shows a toaster. The sender
        /// must be a Frame.
        /// </summary>
        private async void YesBtnClicked(object sender, EventArgs e)
        {
            try
            {
                // Enter and Exit are paired by name. The early return for an inaccessible question
                // and any exception both skip the Exit call.
                LoggingManager.Enter("YesBtnClicked", "AuditQuestionsControlView");
                var stackLayout = (Frame)sender;

                var answersList = new List<AnswerListDto>();

                var questionEntity = stackLayout.BindingContext as QuestionModel;

                // A null context skips all work and goes straight to the Exit log.
                if (questionEntity != null)
                {

                    if (questionEntity.IsAccessible)
                    {
                        ///change background color of question
                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            // Set only when at least one sub-question exists. An empty or null
                            // list goes to the else branch and clears the flag.
                            questionEntity.AreSubQuestionsAvailable = true;
                            // Sub-questions are handed to the view model before the children are
                            // flagged and redrawn below.
                            ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());

                            // Only questions with a null ParentId mark their children. A
                            // sub-question answered "Compliant" leaves its own children's flags as
                            // they are.
                            if (questionEntity?.ParentId == null)
                            {
                                // A question with no server id, or one that has a guid, matches
                                // its children by guid. Otherwise children are matched by ParentId.
                                if (questionEntity?.QuestionInstanceId == 0 || questionEntity?.QuestionInstanceGuid != null)
                                {
                                    // Every matching child gets IsMainQuestionquestion set to
                                    // true. NoBtnClicked sets the same children back to false.
                                    ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentQuestionInstanceGuid == questionEntity.QuestionInstanceGuid).ToList().ForEach(x => x.IsMainQuestionquestion = true);
                                }
                                else
                                {
                                    ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentId == questionEntity.QuestionInstanceId).ToList().ForEach(x => x.IsMainQuestionquestion = true);
                                }
                            }

                            // This test picks ModifyUI's child set by id sign alone, unlike the
                            // guid-or-zero test above. A question with id 7 and a guid is flagged
                            // by guid but redrawn from its ParentId children.
                            if (questionEntity.QuestionInstanceId > 0)
                            {
                                ApplicationContext.AuditQuestionsView.ModifyUI(ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentId == questionEntity.QuestionInstanceId).ToList(), true);
                            }
                            else
                            {
                                // Children found by guid are sorted by Date, so ModifyUI receives
                                // them in date order. The ParentId path passes them in list order.
                                ApplicationContext.AuditQuestionsView.ModifyUI(ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentQuestionInstanceGuid == questionEntity.QuestionInstanceGuid).OrderBy(x => x.Date).ToList(), true);
                            }
                        }
                        else
                        {
                            questionEntity.AreSubQuestionsAvailable = false;
                        }

                        // Colours depend on AnswerType. "YesNoInverse" and "YesNoNaInverse" take
                        // the two later branches, which set the same values. All other types, such
                        // as "YesNo", take the first branch. For the inverse types, the first
                        // answer gets the hex that NoBtnClicked gives the second answer for
                        // non-inverse types.
                        if (questionEntity.AnswerType != "YesNoNaInverse" && questionEntity.AnswerType != "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#05c07c");
                            questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            // Transparent here is a default. The required sub-question check below
                            // can replace it with red.
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (questionEntity.AnswerType == "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#d61317");
                            questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }
                        else
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#d61317");
                            questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }

                        // Example: three sub-questions, two marked IsAnswerRequired, and only one
                        // of those two with a non-empty SelectedAnswers. The counts are 2 and 1,
                        // so the frame turns red. When no sub-question is required, the frame
                        // stays transparent.
                        var SubQuestions = questionEntity.SubQuestions;
                        if (SubQuestions?.Count() > 0)
                        {
                            // selectedCount holds the required sub-questions, not the answered
                            // ones. answeredCount below is the subset of those that have at least
                            // one selected answer.
                            var selectedCount = questionEntity.SubQuestions.Where(X => X.IsAnswerRequired).ToList();
                            if (selectedCount.Count > 0)
                            {
                                var answeredCount = questionEntity.SubQuestions.Where(answers => answers.SelectedAnswers != null && answers.SelectedAnswers.Count() > 0 && answers.IsAnswerRequired).ToList();
                                if (selectedCount.Count == answeredCount.Count)
                                {
                                    questionEntity.BackgroundFrameColor = Color.Transparent;
                                }
                                else
                                {
                                    questionEntity.BackgroundFrameColor = Color.Red;
                                }
                            }
                        }

                        // The answer is matched by its exact description "Compliant". If none
                        // matches, the list below holds a single null entry, and that is what gets
                        // stored and saved.
                        var answers = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Compliant");
                        answersList = new List<AnswerListDto> { answers };

                        // The DTO copies the question field by field, with the question's
                        // QuestionInstanceId as Id. Only SelectedAnswers is new. SaveAnswer
                        // receives this copy, not the QuestionModel.
                        var answerDetailsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = answersList,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };
                        // The list entry is found by guid when the question has one, otherwise by
                        // a non-zero id. With a null guid and id 0, no entry is updated. A key
                        // with no matching entry makes FirstOrDefault return null, and the
                        // assignment throws into the catch.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = answersList;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = answersList;
                        }

                        // The save runs after the in-memory list is updated. If it throws,
                        // QuestionsList keeps the new selection, and the section check, submit
                        // check and toaster are skipped.
                        await GenericAuditService.Instance.SaveAnswer(answerDetailsDto);

                        // A SectionId of 0 skips the section completion check.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // IsSubmitEnabled is recomputed only when the device reports a network
                        // connection and the question has a non-zero id. Otherwise it keeps its
                        // previous value.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && answerDetailsDto.Id != 0)
                        {
                            var genericModel = ApplicationContext.GenericAuditViewModelViewModel;

                            genericModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                        }
                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                    }
                    else
                    {
                        // The return leaves before the Exit log, so only the Enter entry is
                        // written for a refused tap.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit("YesBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens AddReferenceView for an accessible question. It passes the question plus the view
        /// model's full question and section lists, with false as the last argument. The sender
        /// must be a Label. A null context throws on the access check and is logged.
        /// </summary>
        private async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
                var stackLayout = (Label)sender;


                var questionEntity = stackLayout.BindingContext as QuestionModel;

                if (questionEntity.IsAccessible)
                {
                    var questions = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList;
                    // The push is awaited, so the Exit log below is written only after navigation
                    // completes.
                    await navigation.PushAsync(new AddReferenceView(questionEntity, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit, ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections, false));
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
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
        /// Contains no await, so it runs synchronously. Any text change the editor raises sets the
        /// shared flag to true. This handler never sets it back to false.
        /// </summary>
        private async void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            ApplicationContext.IsCommentChanged = true;
        }

        /// <summary>
        /// Opens AddGuidanceView for an accessible question, with false as the second argument. The
        /// sender must be a Label. An inaccessible question gets a message, and the method returns
        /// without the Exit log.
        /// </summary>
        private async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
                var stackLayout = (Label)sender;

                var questionEntity = stackLayout.BindingContext as QuestionModel;
                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new AddGuidanceView(questionEntity, false));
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
        /// Saves the free-text answer for the question bound to the tapped Button. After the access
        /// check, it passes TextValue to the view model's SaveTextCommandHandler, even when no text
        /// answer slot was found.
        /// </summary>
        private async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");
                var saveText = (Button)sender;

                var questionEntity = saveText.BindingContext as QuestionModel;
                var answersList = new List<AnswerListDto>();

                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // The text answer is the entry in Answers whose AnswerDescription is null,
                        // empty or whitespace. If there is none, nothing is saved and the section
                        // check is skipped, but the submit check below still runs.
                        var answers = questionEntity.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));
                        if (answers != null)
                        {
                            // This sets TextValue on the AnswerListDto object inside
                            // questionEntity.Answers. The Answers list copied into the DTO
                            // therefore carries the text as well as SelectedAnswers.
                            answers.TextValue = questionEntity.TextValue;
                            answersList = new List<AnswerListDto> { answers };

                            var answerDetailsDto = new QuestionInstanceDetailsDto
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
                                SelectedAnswers = answersList,
                                SubQuestions = questionEntity.SubQuestions,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores
                            };
                            // Same lookup rule as in YesBtnClicked: guid first, then a non-zero
                            // id. Neither key means no list entry is updated.
                            if (questionEntity.QuestionInstanceGuid != null)
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = answersList;
                            }
                            else if (questionEntity.QuestionInstanceId != 0)
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = answersList;
                            }

                            await GenericAuditService.Instance.SaveAnswer(answerDetailsDto);

                            if (questionEntity.SectionId != 0)
                            {
                                await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                            }
                        }

                        // Unlike the Yes and No handlers, this test uses AuditInstanceId rather
                        // than the question's own id. It sits outside the found-answer block, so
                        // it runs even when nothing was saved.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            var genericModel = ApplicationContext.GenericAuditViewModelViewModel;

                            genericModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                        }
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                // Reached only for an accessible question, because the inaccessible branch returns
                // earlier. A null context skips both this call and the save.
                if (questionEntity != null)
                {

                    ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }
                
                LoggingManager.Exit("SaveTextClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // On any failure, BusyCounter is set to 0 before logging, replacing whatever value
                // the failed steps left.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Records "N/A" for the question bound to the tapped Button. It recolours the three answer
        /// controls, stores and saves the selection, and re-checks section and audit completion.
        /// Unlike the Yes and No handlers, it does not change sub-question visibility or the
        /// children's IsMainQuestionquestion flags.
        /// </summary>
        private async void NotBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("NotBtnClicked", "AuditQuestionsControlView");
                var stackLayout = (Button)sender;

                var answersList = new List<AnswerListDto>();

                var questionEntity = stackLayout.BindingContext as QuestionModel;

                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        ///change background color of question
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        // The first two answers share one hex value. The third gets a different
                        // one, marking it as the selected answer.
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#f6f6f6");

                        // The answer is matched by the exact description "N/A". If it is missing,
                        // a single null entry is saved as the selection.
                        var answers = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "N/A");
                        answersList = new List<AnswerListDto> { answers };

                        // For a top-level question (ParentId 0 or no parent guid), the first
                        // sub-question's selection is cleared; a null list has none to clear.
                        if (questionEntity.ParentId == 0 || string.IsNullOrEmpty(questionEntity.ParentQuestionInstanceGuid))
                        {
                            if (questionEntity.SubQuestions?.Count() > 0)
                            {
                                questionEntity.SubQuestions.FirstOrDefault().SelectedAnswers = new List<AnswerListDto>();
                            }
                        }

                        // The DTO is built after the first sub-question's selection is cleared.
                        // The SubQuestions list it carries therefore already holds that empty
                        // selection.
                        var answerDetailsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = answersList,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = answersList;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = answersList;
                        }

                        await GenericAuditService.Instance.SaveAnswer(answerDetailsDto);

                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // The submit check uses AuditInstanceId, as in SaveTextClicked, and is
                        // skipped when offline.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionEntity.AuditInstanceId != 0)
                        {
                            var genericModel = ApplicationContext.GenericAuditViewModelViewModel;

                            genericModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                        }

                        // The frame is cleared only after the save and checks succeed. If one of
                        // them throws, the frame keeps its previous colour, including red set by
                        // YesBtnClicked.
                        questionEntity.BackgroundFrameColor = Color.Transparent;
                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit("NotBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Fires when editing ends in the comment Editor. It saves the question unchanged apart
        /// from the editor's QuestionComment, keeping the current SelectedAnswers. It then passes
        /// the comment to SaveTextCommandHandler. There is no section or submit check here.
        /// </summary>
        private async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
                var saveText = (Editor)sender;

                var questionEntity = saveText.BindingContext as QuestionModel;

                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // The cancel-comment control is shown before the save starts, so it is
                        // visible even if the save throws.
                        questionEntity.CancelCommentVisibility = true;
                        var answerDetailsDto = new QuestionInstanceDetailsDto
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

                        await GenericAuditService.Instance.SaveAnswer(answerDetailsDto);

                        // Runs only after SaveAnswer returns without an exception. A failed save
                        // skips it and resets BusyCounter in the catch.
                        ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                    // The Exit log sits inside the null check, so a null context writes only the
                    // Enter entry.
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
        /// Records "Not Compliant" for the question bound to the tapped Frame. It mirrors
        /// YesBtnClicked but hides sub-questions instead of showing them. It also has no required
        /// sub-question check, so every branch leaves the frame transparent.
        /// </summary>
        private async void NoBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("NoBtnClicked", "AuditQuestionsControlView");
                var stackLayout = (Frame)sender;

                var answersList = new List<AnswerListDto>();

                var questionEntity = stackLayout.BindingContext as QuestionModel;
                if (questionEntity != null)
                {

                    if (questionEntity.IsAccessible)
                    {
                        ///change background color of question
                        if (questionEntity.AnswerType != "YesNoNaInverse" && questionEntity.AnswerType != "YesNoInverse")
                        {
                            // For non-inverse types, only the second answer gets the distinct hex.
                            // The inverse types use the hex that YesBtnClicked gives the first
                            // answer for non-inverse types.
                            questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerTwoColor = Color.FromHex("#d61317");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }
                        else if (questionEntity.AnswerType == "YesNoInverse")
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerTwoColor = Color.FromHex("#05c07c");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }
                        else
                        {
                            questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                            questionEntity.AnswerTwoColor = Color.FromHex("#05c07c");
                            questionEntity.AnswerThreeColor = Color.FromHex("#D3D3D3");
                            questionEntity.BackgroundFrameColor = Color.Transparent;
                        }

                        // Cleared whether or not sub-questions exist, so a "Not Compliant" answer
                        // always hides them.
                        questionEntity.AreSubQuestionsAvailable = false;

                        // As in YesBtnClicked, only questions with a null ParentId change their
                        // children's flags. Here the flags are set to false.
                        if (questionEntity?.ParentId == null)
                        {
                            if (questionEntity?.QuestionInstanceId == 0 || questionEntity?.QuestionInstanceGuid != null)
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentQuestionInstanceGuid == questionEntity.QuestionInstanceGuid).ToList().ForEach(x => x.IsMainQuestionquestion = false);
                            }
                            else
                            {
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentId == questionEntity.QuestionInstanceId).ToList().ForEach(x => x.IsMainQuestionquestion = false);
                            }
                        }

                        // Same child selection as YesBtnClicked: by ParentId for a positive id,
                        // otherwise by guid sorted by Date. The false argument tells ModifyUI to
                        // hide rather than show those children.
                        if (questionEntity.QuestionInstanceId > 0)
                        {
                            ApplicationContext.AuditQuestionsView.ModifyUI(ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentId == questionEntity.QuestionInstanceId).ToList(), false);
                        }
                        else
                        {
                            ApplicationContext.AuditQuestionsView.ModifyUI(ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.ParentQuestionInstanceGuid == questionEntity.QuestionInstanceGuid).OrderBy(x => x.Date).ToList(), false);
                        }

                        // The answer is matched by the exact description "Not Compliant". A
                        // missing answer leaves a single null entry in the saved selection.
                        var answers = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Not Compliant");
                        answersList = new List<AnswerListDto> { answers };

                        // As in NotBtnClicked, only the first sub-question's selection is cleared.
                        // A null SubQuestions is skipped.
                        if (questionEntity.ParentId == 0 || string.IsNullOrEmpty(questionEntity.ParentQuestionInstanceGuid))
                        {
                            if (questionEntity.SubQuestions?.Count() > 0)
                            {
                                questionEntity.SubQuestions.FirstOrDefault().SelectedAnswers = new List<AnswerListDto>();
                            }
                        }

                        var answerDetailsDto = new QuestionInstanceDetailsDto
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
                            SelectedAnswers = answersList,
                            SubQuestions = questionEntity.SubQuestions,
                            QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                            AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                            AnswerScores = questionEntity.AnswerScores
                        };
                        // Guid first, then a non-zero id, as in the other answer handlers.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = answersList;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId).FirstOrDefault().SelectedAnswers = answersList;
                        }

                         await GenericAuditService.Instance.SaveAnswer(answerDetailsDto);

                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // As in YesBtnClicked, the submit check needs a connection and a non-zero
                        // question id. AuditInstanceId is not tested here.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && answerDetailsDto.Id != 0)
                        {
                            var genericModel = ApplicationContext.GenericAuditViewModelViewModel;

                            genericModel.IsSubmitEnabled = await ApplicationContext.GenericAuditViewModelViewModel.CheckComplete();
                        }

                        await ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
                LoggingManager.Exit("NoBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs when the notes Editor gains focus. It enables or disables the named NotesEditor
        /// element rather than the sender, and sets the shared comment-changed flag for an
        /// accessible question.
        /// </summary>
        private async void NotesEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                var notesEntry = (Editor)sender;
                var questionEntity = notesEntry.BindingContext as QuestionModel;

                if (questionEntity != null)
                {

                    if (questionEntity.IsAccessible)
                    {
                        // The flag is set on focus, before any text is typed, so opening the
                        // editor alone counts as a change.
                        ApplicationContext.IsCommentChanged = true;
                        NotesEditor.IsEnabled = true;
                    }
                    else
                    {
                        // The editor is disabled before the message is awaited, so no typing gets
                        // through while the message is shown.
                        NotesEditor.IsEnabled = false;
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged without resetting BusyCounter, unlike the save handlers.
                LoggingManager.Error(ex);
            }
        }
    }
}
