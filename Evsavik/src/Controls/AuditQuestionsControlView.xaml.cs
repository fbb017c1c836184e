/*
 * Builds, in code, a question list bound to the binding context's "Questions" and a hidden answer
 * picker, then reacts to taps and focus on question rows. Several handlers save an answer through
 * the same path. They copy the row's QuestionModel into a QuestionInstanceDetailsDto and write the
 * chosen answer into the matching question of
 * ApplicationContext.QuestionDetailWithSectionsViewModel. They then save it with
 * GenericAuditService, show sub-questions if any, and refresh section and submit state before
 * showing the toaster. That shared view model and the one stored picker handler are the state
 * these handlers share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FFImageLoading.Forms;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public partial class AuditQuestionsControlView : ContentView
    {
        /// <summary>
        /// The SelectedIndexChanged handler currently attached to OptionsStack, kept so it can be
        /// detached before a new one is attached; without this each focus would add another handler
        /// and one pick would save answers to several questions.
        /// </summary>
        private EventHandler _optionsSelectedHandler;

        #region Private Methods

        /// <summary>
        /// The list and the picker are added to the same grid cell, so the picker overlays the
        /// list. RecycleElement reuses cells, so handlers read the row's BindingContext when the
        /// event fires. Picker font size works out to 16 on tablets, 13 on iOS phones and 14 on
        /// other phones.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.FromHex("#E7EBEE");

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            QuestionsListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                ItemTemplate = new DataTemplate(CreateQuestionTemplate)
            };
            QuestionsListView.SetBinding(ListView.ItemsSourceProperty, "Questions");
            QuestionsListView.ItemSelected += OnQuestionGridSelected;
            grid.Children.Add(QuestionsListView);

            OptionsStack = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
                FontSize = Device.Idiom == TargetIdiom.Tablet
                    ? 16
                    : (Device.RuntimePlatform == Device.iOS ? 13 : 14)
            };
            grid.Children.Add(OptionsStack);

            Content = grid;
        }

        /// <summary>
        /// Handles the "Not met" button on a row. It greys the first two answer colours and marks
        /// the third red, then saves the answer whose description is exactly "Not met".
        /// </summary>
        private async void NotmetBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("NotmetBtnClicked", "AuditQuestionsControlView");
                // A sender that is not a Button throws here, and the catch below logs it.
                var button = (Button)sender;
                var questionEntity = button.BindingContext as QuestionModel;
                var answers = new List<AnswerListDto>();

                // With no QuestionModel bound, nothing is saved, but BusyCounter is still reset
                // and the exit is logged.
                if (questionEntity != null)
                {
                    if (questionEntity.IsAccessible)
                    {
                        questionEntity.AnswerOneColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerTwoColor = Color.FromHex("#D3D3D3");
                        questionEntity.AnswerThreeColor = Color.FromHex("#d61317");

                        // The match is by exact, case-sensitive description text.
                        var closed = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == "Not met");
                        answers.Add(closed);

                        // Field-by-field copy of the model; Id comes from QuestionInstanceId.
                        // Answers keeps the full answer list, while SelectedAnswers holds only the
                        // chosen one.
                        QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto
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
                        // The shared question is looked up by QuestionInstanceGuid when that is
                        // set, otherwise by a nonzero QuestionInstanceId. If neither is set, the
                        // shared model is not updated but the answer is still saved.
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                            .Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)
                            .FirstOrDefault().SelectedAnswers = answers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                            .Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)
                            .FirstOrDefault().SelectedAnswers = answers;
                        }

                        // The later steps run only after SaveAnswer completes; an exception here
                        // skips them and goes to the catch, which resets BusyCounter.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        // Answering a question that has sub-questions loads them into the shared
                        // view model and opens the sub-question pop-over.
                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                            SubQuestionsPopOverControl.IsVisible = true;
                        }

                        // Section completion is checked only for a nonzero SectionId.
                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // IsSubmitEnabled is recomputed only when a network connection is reported
                        // and the audit instance id is nonzero; otherwise it keeps its previous
                        // value.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionsDto.AuditInstanceId != 0)
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled = await
                          ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();
                        }

                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();

                    }
                    else
                    {
                        // Inaccessible questions return here, before BusyCounter is reset and
                        // before the exit is logged.
                        await Helper.InformUser("You don't have access to this question");
                        return;
                    }
                }

                // BusyCounter is set to 0 on both the normal path and the catch path.
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Exit("NotmetBtnClicked", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Tapping a multi-answer row saves nothing; it only opens the sub-question pop-over when
        /// the question has at least one sub-question.
        /// </summary>
        private async void OnMultiAnswerTypeQuestionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnMultiAnswerTypeQuestionClicked", "AuditQuestionsControlView");
                var stackLayout = (StackLayout)sender;
                var questionEntity = stackLayout.BindingContext as QuestionModel;

                if (questionEntity.IsAccessible)
                {
                    if (questionEntity != null && questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Count > 0)
                    {
                        ApplicationContext.QuestionDetailWithSectionsViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                        SubQuestionsPopOverControl.IsVisible = true;
                    }
                }
                else
                {
                    await Helper.InformUser("You don't have access to this question");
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
        /// Only sets the bound model's EntryFocus flag. Anything that actually moves focus follows
        /// from whatever binds to that flag.
        /// </summary>
        private async void OnEntryframeTapped(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnEntryframeTapped", "AuditQuestionsControlView");
                var frame = (Frame)sender;
                var questionModel = frame.BindingContext as QuestionModel;
                if (questionModel != null) questionModel.EntryFocus = true;
                LoggingManager.Exit("OnEntryframeTapped", "AuditQuestionsControlView");
            }
            catch (Exception ex)
            {
                // The catch resets BusyCounter as the other handlers do.
                ApplicationContext.QuestionDetailWithSectionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Focusing the entry does not allow typing: the entry is unfocused at once and the hidden
        /// picker offers the question's answers instead.
        /// </summary>
        private void OnAbuseTextBoxFocused(object sender, FocusEventArgs e)
        {
            try
            {
                // The work is queued on the main thread. Exceptions inside the lambda would not
                // reach the outer catch, hence the inner try.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var questionModel = ((Entry)sender).BindingContext as QuestionModel;
                        ((Entry)sender).Unfocus();

                        // Only questions with at least one answer get the picker.
                        if (questionModel != null && questionModel.Answers.ToList().Count > 0)
                        {
                            // The picker lists description strings, so SaveAnswerForQuestion maps
                            // the pick back to an answer by text; if two answers share a
                            // description, the first one wins.
                            var answers = new List<string>();
                            OptionsStack.IsVisible = true;
                            foreach (var item in questionModel.Answers)
                            {
                                answers.Add(item.AnswerDescription);
                            }

                            OptionsStack.ItemsSource = answers;
                            // Focus on a Xamarin.Forms Picker opens its selection dialog; the
                            // picker is hidden again below while the dialog stays up.
                            OptionsStack.Focus();
                            if (_optionsSelectedHandler != null)
                                OptionsStack.SelectedIndexChanged -= _optionsSelectedHandler;
                            // The lambda captures this questionModel, so a pick is saved to the
                            // question whose entry was focused, not to a later one.
                            _optionsSelectedHandler = async (s, er) =>
                            {
                                if (!string.IsNullOrWhiteSpace(OptionsStack.SelectedItem?.ToString()))
                                {
                                    string answerSelected = OptionsStack.SelectedItem.ToString();

                                    // Not awaited; SaveAnswerForQuestion logs its own errors.
                                    SaveAnswerForQuestion(answerSelected, questionModel);
                                }
                            };
                            OptionsStack.SelectedIndexChanged += _optionsSelectedHandler;
                            OptionsStack.IsVisible = false;
                            // Clearing the selection lets the next pick of the same item still
                            // raise SelectedIndexChanged. If this clear changes the index to -1,
                            // the new handler fires with a null SelectedItem, and the whitespace
                            // check above ignores it.
                            OptionsStack.SelectedItem = null;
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
        /// On any property change, a picker bound to a QuestionModel with no selection
        /// (SelectedIndex -1) gets SelectedItem restored from its SelectedCustomItem.
        /// </summary>
        private void OnPickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // The cast throws for a non-CustomPicker sender, so the null check below only
                // matters when the sender is null.
                var picker = (CustomPicker)sender;

                if (picker != null && picker.SelectedIndex < 0)
                {
                    if (picker.BindingContext != null && picker.BindingContext is QuestionModel)
                    {
                        picker.SelectedItem = picker.SelectedCustomItem;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the answer whose description equals the picked text. Empty or whitespace text, or
        /// text matching no answer, changes nothing.
        /// </summary>
        private async void SaveAnswerForQuestion(string answerSelected, QuestionModel questionEntity)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(answerSelected))
                {
                    var answers = new List<AnswerListDto>();

                    var selectedAnswer = questionEntity.Answers.FirstOrDefault(x => x.AnswerDescription == answerSelected);

                    if (selectedAnswer != null)
                    {
                        // TextValue holds the picked description on the model.
                        questionEntity.TextValue = answerSelected;

                        answers = new List<AnswerListDto>() { selectedAnswer };

                        // The selection is written into the shared question with the same
                        // QuestionInstanceGuid before the DTO is built; the guid-or-id branch
                        // below assigns it again.
                        ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                            .Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)
                            .FirstOrDefault().SelectedAnswers = answers;

                        QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto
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
                        if (questionEntity.QuestionInstanceGuid != null)
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                            .Where(x => x.QuestionInstanceGuid == questionEntity.QuestionInstanceGuid)
                            .FirstOrDefault().SelectedAnswers = answers;
                        }
                        else if (questionEntity.QuestionInstanceId != 0)
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                            .Where(x => x.QuestionInstanceId == questionEntity.QuestionInstanceId)
                            .FirstOrDefault().SelectedAnswers = answers;
                        }

                        // Sub-question loading, section completion, the submit check and the
                        // toaster run only after this save completes.
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);

                        if (questionEntity.SubQuestions != null && questionEntity.SubQuestions.ToList().Any())
                        {
                            ApplicationContext.QuestionDetailWithSectionsViewModel.LoadSubQuestions(questionEntity.SubQuestions.ToList());
                            SubQuestionsPopOverControl.IsVisible = true;
                        }

                        if (questionEntity.SectionId != 0)
                        {
                            await ApplicationContext.QuestionDetailWithSectionsViewModel.CheckSectionCompletion(questionEntity.SectionId);
                        }

                        // Unlike the "Not met" path, submit state is recomputed here without
                        // checking the network or the audit instance id.
                        ApplicationContext.QuestionDetailWithSectionsViewModel.IsSubmitEnabled = await
                          ApplicationContext.QuestionDetailWithSectionsViewModel.CheckComplete();

                        await ApplicationContext.QuestionDetailWithSectionsViewModel.ShowToaster();
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; BusyCounter is not touched on this path.
                LoggingManager.Error(ex);
            }
        }

        #endregion

    }
}
