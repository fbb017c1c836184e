/*
 * A Xamarin.Forms view for one audit question of multi-answer type, bound to a QuestionModel. Each
 * event handler takes the QuestionModel from the sender's BindingContext and checks IsAccessible;
 * if the question is not accessible it shows a message instead of acting. Accessible questions can
 * load sub-questions into the shared GenericAuditViewModelViewModel, push the sub-question,
 * reference or attachment pages on the stored navigation stack, or save the answer or comment
 * through GenericAuditService as a QuestionInstanceDetailsDto. The shared QuestionsList and
 * ApplicationContext flags are the state these handlers read and update. Exceptions are logged,
 * not rethrown.
 */
using Evsavik.Services;
using Evsavik.Views.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Evsavik.Helpers.ApplicationContext;
namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiAnswerTypeControl : ContentView
    {
        /// <summary>
        /// Navigation stack supplied by the host page; every page push in this control goes through
        /// it.
        /// </summary>
        private readonly INavigation navigation;
        /// <summary>
        /// Needs the question to display and the navigation stack used for later pushes.
        /// </summary>
        public MultiAnswerTypeControl(QuestionModel questionModel, INavigation navigation)
        {
            InitializeComponent();
            // Child elements normally inherit this BindingContext, so the senders in the handlers
            // below resolve to the same QuestionModel.
            BindingContext = questionModel;
            this.navigation = navigation;

        }
        /// <summary>
        /// Opens the sub-question page for the tapped image's question. The entry is looked up in
        /// the shared QuestionsList by GUID, or by numeric id when there is no GUID match, and the
        /// page is pushed only when that entry has at least one sub-question.
        /// </summary>
        private void NavigateToSubQuestions(object sender, EventArgs e)
        {
            try
            {
                var image = (Image)sender;
                var answerListDtos = new List<AnswerListDto>();
                var questionEntity = image.BindingContext as QuestionModel;
                // The selected id is recorded before any lookup, so it is set even when no
                // sub-questions exist and nothing is pushed.
                ApplicationContext.CurrentSelectedQuestionInstanceId = questionEntity.QuestionInstanceId;
                var questionModel = GenericAuditViewModelViewModel.QuestionsList.Where(x =>
                    x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid).FirstOrDefault();
                // The GUID path is used only when the GUID is non-blank and matches an entry. A
                // blank GUID, or a GUID with no match, falls through to the id lookup in the else
                // branch.
                if (!String.IsNullOrWhiteSpace(questionEntity.QuestionInstanceGuid) && questionModel != null)
                {
                    var subQuestions =  GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)?.SubQuestions;
                    // A null or empty sub-question collection leaves the user on the current page.
                    if (subQuestions != null && subQuestions.ToList().Count > 0)
                    {
                        // The sub-questions are loaded into the shared view model before the page
                        // is pushed, because GenericAuditSubQuestionsControl is created without
                        // arguments.
                        GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
                else
                {
                    // Fallback path. For example, a question with a blank GUID and
                    // QuestionInstanceId 42 is matched on id 42.
                    var subQuestions =  GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)?.SubQuestions;
                    if (subQuestions != null && subQuestions.ToList().Count > 0)
                    {
                        GenericAuditViewModelViewModel.LoadSubQuestions(subQuestions.ToList());
                        navigation.PushAsync(new GenericAuditSubQuestionsControl());
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a sender that is not an Image, is logged and no
                // navigation takes place.
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Tap handler for the question's layout. Unlike NavigateToSubQuestions, it marks
        /// sub-questions as available and loads them into the shared view model but does not
        /// navigate.
        /// </summary>
        private async void OnMultiAnswerTypeQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnMultiAnswerTypeQuestionClicked", "AuditQuestionsControlView");
                // A sender of any other type throws here and ends in the catch block.
                var stackLayout = (StackLayout)sender;
                var questionEntity = stackLayout.BindingContext as QuestionModel;
                if (questionEntity.IsAccessible)
                {
                    if (questionEntity != null && questionEntity.SubQuestions != null &&
                        questionEntity.SubQuestions.ToList().Count > 0)
                    {
                        // AreSubQuestionsAvailable is set only when the collection holds at least
                        // one item.
                        questionEntity.AreSubQuestionsAvailable = true;
                        GenericAuditViewModelViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());


                    }
                }

                else
                {
                    await Helper.InformUser("You don't have access to this question");
                    // The early return skips the Exit log call below.
                    return;
                }
                LoggingManager.Exit("OnMultiAnswerTypeQuestionClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens AddReferenceView for the question and passes the shared lists of all questions and
        /// sections in this audit.
        /// </summary>
        private async void ReferToQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
                var label = (Label)sender;
                var questionEntity = label.BindingContext as QuestionModel;
                if (questionEntity.IsAccessible)
                {
                    await navigation.PushAsync(new AddReferenceView(questionEntity, GenericAuditViewModelViewModel.AllQuestionsForthisAudit, GenericAuditViewModelViewModel.AllAvailableSections, false));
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
        /// Opens AddGuidanceView for the question, with the same access check as the reference
        /// handler.
        /// </summary>
        private async void ManageAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
                var label = (Label)sender;
                var questionEntity = label.BindingContext as QuestionModel;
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
        /// Saves the free-text answer. The text goes into the first answer whose AnswerDescription
        /// is blank, and that answer becomes the only selected answer. The matching entry in
        /// QuestionsList is updated, the DTO is saved, and then section and audit completion are
        /// re-checked.
        /// </summary>
        private async void SaveTextClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");
                var button = (Button)sender;
                var questionEntity = button.BindingContext as QuestionModel;
                var answerListDtos = new List<AnswerListDto>();
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // For example, with answers described "Yes", "No" and "", the third answer
                        // receives the typed text.
                        var freeTextAnswer = questionEntity.Answers.Where(x => string.IsNullOrWhiteSpace(x.AnswerDescription)).FirstOrDefault();
                        // If no answer has a blank description, nothing is saved, but
                        // SaveTextCommandHandler below still runs.
                        if (freeTextAnswer != null)
                        {
                            freeTextAnswer.TextValue = questionEntity.TextValue;
                            answerListDtos = new List<AnswerListDto> { freeTextAnswer };
                            // A snapshot of the question for the service. Id comes from
                            // QuestionInstanceId, and SelectedAnswers is the one-item list built
                            // above.
                            var preparedAnswer = new QuestionInstanceDetailsDto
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
                                SelectedAnswers = answerListDtos,
                                SubQuestions = questionEntity.SubQuestions,
                                QuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                AuditInstanceGuid = questionEntity.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = questionEntity.ParentQuestionInstanceGuid,
                                AnswerScores = questionEntity.AnswerScores
                            };
                            // Only a null GUID leads to the id branch, so an empty GUID string is
                            // still matched by GUID. When both the GUID is null and the id is 0,
                            // the shared list is left untouched.
                            if (questionEntity.QuestionInstanceGuid != null)
                            {
                                GenericAuditViewModelViewModel.QuestionsList
                                        .Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)
                                        .FirstOrDefault().SelectedAnswers = answerListDtos;
                            }
                            else if (questionEntity.QuestionInstanceId != 0)
                            {
                                GenericAuditViewModelViewModel.QuestionsList
                                        .Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)
                                        .FirstOrDefault().SelectedAnswers = answerListDtos;
                            }
                            // The save runs after the shared list is updated, so the in-memory
                            // selection changes even if the save throws.
                            await GenericAuditService.Instance.SaveAnswer(preparedAnswer);
                            // A SectionId of 0 skips the section completion check.
                            if (questionEntity.SectionId != 0)
                            {
                                await GenericAuditViewModelViewModel.CheckSectionCompletion(questionEntity.SectionId);
                            }
                        }

                        // Offline, IsSubmitEnabled keeps its previous value; online, it is
                        // recomputed only when AuditInstanceId is non-zero.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (questionEntity.AuditInstanceId != 0)
                            {
                                GenericAuditViewModelViewModel.IsSubmitEnabled =
                                    await GenericAuditViewModelViewModel.CheckComplete();
                            }
                        }
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                // Inaccessible questions have already returned, so this passes the typed text on
                // for accessible questions and for questions without a free-text answer.
                if (questionEntity != null)
                {
                    GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.TextValue);
                }


                LoggingManager.Exit("SaveTextClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // The shared BusyCounter is reset to zero before logging, so a failure part-way
                // through the awaited calls leaves it at zero.
                GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Runs on every keystroke and sets only the global IsCommentChanged flag; the comment
        /// itself is saved in OnDoneClicked.
        /// </summary>
        private async void Comment_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                var editor = (Editor)sender;
                // If the editor is not bound to a QuestionModel, the handler returns silently.
                if (!(editor.BindingContext is QuestionModel questionEntity)) return;
                if (questionEntity.IsAccessible)
                {
                    ApplicationContext.IsCommentChanged = true;
                }
                else
                    await Helper.InformUser("You don't have access to this question");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Commits the comment when the editor signals completion. It saves a DTO that carries the
        /// current QuestionComment and the existing SelectedAnswers, then passes the comment to
        /// SaveTextCommandHandler.
        /// </summary>
        private async void OnDoneClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
                var editor = (Editor)sender;
                var questionEntity = editor.BindingContext as QuestionModel;
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        // This flag is set before the save, so it is already true even if the save
                        // throws.
                        questionEntity.CancelCommentVisibility = true;
                        var preparedAnswer = new QuestionInstanceDetailsDto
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
                        await GenericAuditService.Instance.SaveAnswer(preparedAnswer);
                        // The handler is called only after SaveAnswer completes without throwing.
                        GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    }
                    else
                    {
                        await Helper.InformUser("You don't have access to this question");
                    }

                    // The Exit log call here also runs for inaccessible questions, because that
                    // branch does not return early.
                    LoggingManager.Exit("OnDoneClicked", "AuditQuestionsControlView");
                }
            }
            catch (Exception ex)
            {
                // The same BusyCounter reset as in SaveTextClicked keeps a failed comment save
                // from leaving the counter raised.
                GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
    }
}
