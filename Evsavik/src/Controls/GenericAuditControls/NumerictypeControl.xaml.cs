/*
 * A Xamarin.Forms view that shows one numeric audit question bound to a QuestionModel and handles
 * every interaction with it: entering a number, saving text, editing the comment, adding
 * references and attachments, and opening sub-questions. The save handlers build a
 * QuestionInstanceDetailsDto from the bound model. They copy the chosen answers into the matching
 * entry of the shared GenericAuditViewModelViewModel.QuestionsList, matching by GUID when the
 * model has one and otherwise by numeric id. They then persist the DTO through
 * GenericAuditService.Instance.SaveAnswer and ask the view model to recheck section completion.
 * Navigation goes through the INavigation passed in at construction, and failures are logged
 * instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evsavik.Models;
using Evsavik.Helpers;
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Services;
using Evsavik.Views.Audit;

namespace Evsavik.Controls.GenericAuditControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NumerictypeControl : ContentView
	{
		/// <summary>
		/// Navigation stack of the hosting page, used to push the sub-question, reference and
		/// attachment pages.
		/// </summary>
		INavigation navigation;
		/// <summary>
		/// Last accepted non-blank numeric text; it is written back into the entry when the user
		/// clears it.
		/// </summary>
		string selectedNumber = string.Empty;
		public NumerictypeControl(QuestionModel questionModel, INavigation navigation)
		{
			InitializeComponent();
			BindingContext = questionModel; this.navigation = navigation;
			// This must run after InitializeComponent, because NumericEntry exists only once the
			// XAML is loaded, and after BindingContext is set, so it captures the text shown for
			// the bound question.
			selectedNumber = NumericEntry.Text;

		}
		/// <summary>
		/// When the sub-question image is tapped, finds the tapped question in the shared list and,
		/// if it has at least one sub-question, loads them into the view model and pushes
		/// GenericAuditSubQuestionsControl. With zero sub-questions nothing happens.
		/// </summary>
		private void NavigateToSubQuestions(object sender, EventArgs e)
		{
			try
			{
				Image imageview = (Image)sender;
				QuestionModel selectedQuestion = imageview.BindingContext as QuestionModel;
				// Set before the lookup, so the id is recorded even when the question turns out to
				// have no sub-questions.
				ApplicationContext.CurrentSelectedQuestionInstanceId = selectedQuestion.QuestionInstanceId;

				// The GUID lookup is used only when the GUID is non-blank and also present in the
				// shared list. For example, a model whose GUID is set but not in the list falls
				// back to matching by QuestionInstanceId.
				if (!string.IsNullOrWhiteSpace(selectedQuestion.QuestionInstanceGuid) && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == selectedQuestion.QuestionInstanceGuid) != null)
				{
					var correctQuestion = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == selectedQuestion.QuestionInstanceGuid)?.SubQuestions;
					if (correctQuestion != null && correctQuestion.ToList().Count > 0)
					{
						ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(correctQuestion.ToList());
						navigation.PushAsync(new GenericAuditSubQuestionsControl());
					}
				}
				else
				{
					// This is the fallback lookup by numeric id; it covers unsaved or GUID-less
					// questions and GUIDs not found in the list.
					var correctQuestion = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceId == selectedQuestion.QuestionInstanceId)?.SubQuestions;
					if (correctQuestion != null && correctQuestion.ToList().Count > 0)
					{
						ApplicationContext.GenericAuditViewModelViewModel.LoadSubQuestions(correctQuestion.ToList());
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
		/// Runs when the numeric entry loses focus. Blank input shows a warning and restores the
		/// last value without saving. Otherwise an accessible question with at least one answer is
		/// saved, using a copy of its first answer that carries the typed text.
		/// </summary>
		private async void OnNumericQuestionAnswered(object sender, FocusEventArgs e)
		{
			try
			{
				LoggingManager.Enter("OnNumericQuestionAnswered", "AuditQuestionsControlView");
				QuestionModel selectedQuestion = ((Entry)sender).BindingContext as QuestionModel;
				var value = ((Entry)sender).Text;
				// Whitespace-only input counts as blank: for example, "  " restores selectedNumber
				// and returns before anything is saved.
				if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
				{
					ApplicationContext.GenericAuditViewModelViewModel.ShowWarningToaster();
					((Entry)sender).Text = selectedNumber;

					return;
				}
				else
				{
					// Remembers the accepted text, so a later blanking restores this value.
					selectedNumber = value;

				}


				var selectedAnswer = new List<AnswerListDto>();
				if (selectedQuestion != null)
				{
					// An accessible question with no answers saves nothing but still logs Exit; an
					// inaccessible one informs the user and returns.
					if (selectedQuestion.IsAccessible && selectedQuestion.Answers.ToList().Count > 0)
					{
						// Only the first answer is used as a template; all its fields are copied,
						// except that TextValue is replaced by the entered number.
						var answer = selectedQuestion.Answers.ToList()[0];
						if (!string.IsNullOrWhiteSpace(value))
						{
							var selectedOption = new AnswerListDto
							{
								Action = answer.Action,
								AnswerDescription = answer.AnswerDescription,
								ActionCreated = answer.ActionCreated,
								ActionId = answer.ActionId,
								AnswerId = answer.AnswerId,
								AnswerSetId = answer.AnswerSetId,
								Comment = answer.Comment,
								HexColor = answer.HexColor,
								IncorporateIntoHomeActionPlan = answer.IncorporateIntoHomeActionPlan,
								PredefineActionCreation = answer.PredefineActionCreation,
								ProduceAction = answer.ProduceAction,
								QuestionInstanceId = answer.QuestionInstanceId,
								QuestionScoreId = answer.QuestionScoreId,
								QuestionTypeId = answer.QuestionTypeId,
								ShowIncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
								ShowScore = answer.ShowScore,
								ShowSubQuestion = answer.ShowSubQuestion,
								TextValue = value,
								Value = answer.Value,
								QuestionInstanceGuid = answer.QuestionInstanceGuid,
								ActionRecommended = answer.ActionRecommended,
								SuggestedActionTitle = answer.SuggestedActionTitle,
								SuggestedActionDescription = answer.SuggestedActionDescription
							};
							selectedAnswer.Add(selectedOption);
						}
						else
						{
							selectedAnswer = null;
						}

						// Snapshot of the bound model that is sent to the service, with
						// SelectedAnswers replaced by the list built above.
						var question = new QuestionInstanceDetailsDto()
						{

							Answers = selectedQuestion.Answers,
							AnswerType = selectedQuestion.AnswerType,
							AnswerTypeDescription = selectedQuestion.AnswerTypeDescription,
							AuditInstanceId = selectedQuestion.AuditInstanceId,
							DefinitionOrTerms = selectedQuestion.DefinitionOrTerms,
							Id = selectedQuestion.QuestionInstanceId,
							IsAnswerRequired = selectedQuestion.IsAnswerRequired,
							Question = selectedQuestion.Question,
							QuestionComment = selectedQuestion.QuestionComment,
							QuestionHeading = selectedQuestion.QuestionHeading,
							QuestionInstanceCustomId = selectedQuestion.QuestionInstanceCustomId,
							QuestionInstanceStatusDescription = selectedQuestion.QuestionInstanceStatusDescription,
							QuestionInstanceStatusId = selectedQuestion.QuestionInstanceStatusId,
							QuestionTypeId = selectedQuestion.QuestionTypeId,
							ParentId = selectedQuestion.ParentId,
							SelectedAnswers = selectedAnswer,
							SubQuestions = selectedQuestion.SubQuestions,
							AuditInstanceGuid = selectedQuestion.AuditInstanceGuid,
							QuestionInstanceGuid = selectedQuestion.QuestionInstanceGuid,
							ParentQuestionInstanceGuid = selectedQuestion.ParentQuestionInstanceGuid,
							AnswerScores = selectedQuestion.AnswerScores
						};
						// Copies the selection into the shared list so the view model sees the new
						// answer. The GUID match takes priority; the id match is used only when
						// the GUID is null and the id is non-zero. When both are missing, the
						// shared list is left unchanged.
						if (selectedQuestion.QuestionInstanceGuid != null)
						{
							ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == selectedQuestion.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = selectedAnswer;
						}
						else if (selectedQuestion.QuestionInstanceId != 0)
						{
							ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == selectedQuestion.QuestionInstanceId).FirstOrDefault().SelectedAnswers = selectedAnswer;
						}
						// A required question with blank text gets a red frame and has its answers
						// cleared on both the DTO and the model.
						if (string.IsNullOrWhiteSpace(value) && selectedQuestion.IsAnswerRequired)
						{
							question.SelectedAnswers = null;
							selectedQuestion.BackgroundFrameColor = Color.Red;
							question.IsAnswerRequired = true;
							selectedQuestion.IsAnswerRequired = true;
							selectedQuestion.SelectedAnswers = null;

						}
						else
						{
							// Transparent clears any red highlight left by an earlier blank
							// required answer.
							selectedQuestion.BackgroundFrameColor = Color.Transparent;
						}
						// The answer is saved first, then the toaster is shown and, if the
						// question belongs to a section, completion is rechecked.
						await GenericAuditService.Instance.SaveAnswer(question);
						ApplicationContext.GenericAuditViewModelViewModel.ShowToaster();
						// A SectionId of 0 means no section, so the completion check is skipped.
						if (selectedQuestion.SectionId != 0)
						{
							await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(selectedQuestion.SectionId);
						}

					}
					else
					{
						await Helper.InformUser("You don't have access to this question");
						return;
					}
				}
				LoggingManager.Exit("OnNumericQuestionAnswered", "AuditQuestionsControlView");
			}
			catch (Exception ex)
			{
				// Resets the shared BusyCounter to 0 on any failure in this handler.
				ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;

				LoggingManager.Error(ex);
			}
		}
		/// <summary>
		/// Opens AddReferenceView for an accessible question, passing every question and section of
		/// the current audit from the shared view model.
		/// </summary>
		private async void ReferToQuestionClicked(object sender, EventArgs e)
		{
			try
			{
				LoggingManager.Enter("ReferToQuestionClicked", "AuditQuestionsControlView");
				QuestionModel selectedQuestion = ((Label)sender).BindingContext as QuestionModel;
				if (selectedQuestion.IsAccessible)
				{
					await navigation.PushAsync(new AddReferenceView(selectedQuestion, ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit, ApplicationContext.GenericAuditViewModelViewModel.AllAvailableSections, false));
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
		/// Opens AddGuidanceView for an accessible question; inaccessible questions get an access
		/// message instead.
		/// </summary>
		private async void ManageAttachmentClicked(object sender, EventArgs e)
		{
			try
			{
				LoggingManager.Enter("ManageAttachmentClicked", "AuditQuestionsControlView");
				QuestionModel selectedQuestion = ((Label)sender).BindingContext as QuestionModel;
				if (selectedQuestion.IsAccessible)
				{
					await navigation.PushAsync(new AddGuidanceView(selectedQuestion, false));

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
		/// Saves the question's free text. It writes TextValue into the first answer whose
		/// description is blank, persists it, may refresh IsSubmitEnabled, and finally hands the
		/// text to the view model.
		/// </summary>
		private async void SaveTextClicked(object sender, EventArgs e)
		{
			try
			{
				LoggingManager.Enter("SaveTextClicked", "AuditQuestionsControlView");

				Button buttonView = (Button)sender;
				QuestionModel selectedQuestion = buttonView.BindingContext as QuestionModel;
				List<AnswerListDto> selectedAnswer = new List<AnswerListDto>();
				if (selectedQuestion != null)
				{
					if (selectedQuestion.IsAccessible)
					{
						// This changes the answer object inside selectedQuestion.Answers in place,
						// so the model itself carries the new TextValue as well as the DTO.
						var answer = selectedQuestion.Answers.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.AnswerDescription));
						if (answer != null)
						{
							answer.TextValue = selectedQuestion.TextValue;
							selectedAnswer = new List<AnswerListDto> { answer };




							var question = new QuestionInstanceDetailsDto()
							{

								Answers = selectedQuestion.Answers,
								AnswerType = selectedQuestion.AnswerType,
								AnswerTypeDescription = selectedQuestion.AnswerTypeDescription,
								AuditInstanceId = selectedQuestion.AuditInstanceId,
								DefinitionOrTerms = selectedQuestion.DefinitionOrTerms,
								Id = selectedQuestion.QuestionInstanceId,
								IsAnswerRequired = selectedQuestion.IsAnswerRequired,
								Question = selectedQuestion.Question,
								QuestionComment = selectedQuestion.QuestionComment,
								QuestionHeading = selectedQuestion.QuestionHeading,
								QuestionInstanceCustomId = selectedQuestion.QuestionInstanceCustomId,
								QuestionInstanceStatusDescription = selectedQuestion.QuestionInstanceStatusDescription,
								QuestionInstanceStatusId = selectedQuestion.QuestionInstanceStatusId,
								QuestionTypeId = selectedQuestion.QuestionTypeId,
								ParentId = selectedQuestion.ParentId,
								SelectedAnswers = selectedAnswer,
								SubQuestions = selectedQuestion.SubQuestions,
								QuestionInstanceGuid = selectedQuestion.QuestionInstanceGuid,
								AuditInstanceGuid = selectedQuestion.AuditInstanceGuid,
								ParentQuestionInstanceGuid = selectedQuestion.ParentQuestionInstanceGuid,
								AnswerScores = selectedQuestion.AnswerScores
							};
							// The GUID match takes priority over the id match, the same rule as in
							// the numeric handler.
							if (selectedQuestion.QuestionInstanceGuid != null)
							{
								ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceGuid == selectedQuestion.QuestionInstanceGuid).FirstOrDefault().SelectedAnswers = selectedAnswer;
							}
							else if (selectedQuestion.QuestionInstanceId != 0)
							{
								ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.Where(x => x.QuestionInstanceId == selectedQuestion.QuestionInstanceId).FirstOrDefault().SelectedAnswers = selectedAnswer;
							}
							await GenericAuditService.Instance.SaveAnswer(question);
							if (selectedQuestion.SectionId != 0)
							{
								await ApplicationContext.GenericAuditViewModelViewModel.CheckSectionCompletion(selectedQuestion.SectionId);
							}
						}



						// Completeness is rechecked only while the device is online and the audit
						// has a non-zero AuditInstanceId.
						if (NetworkConnectionIdentifier.NetworkConnectionStatus() && selectedQuestion.AuditInstanceId != 0)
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

				// This is reached for accessible questions whether or not a blank-description
				// answer was found; inaccessible questions returned earlier.
				if (selectedQuestion != null)
				{
					ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(selectedQuestion.TextValue);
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
		/// Any edit to the comment sets the global flag; nothing here clears it.
		/// </summary>
		private async void Comment_Changed(object sender, TextChangedEventArgs e)
		{
			ApplicationContext.IsCommentChanged = true;
		}
		/// <summary>
		/// When comment editing completes, marks CancelCommentVisibility and saves the model's
		/// current comment with its existing SelectedAnswers unchanged. It then passes the comment
		/// to SaveTextCommandHandler.
		/// </summary>
		private async void OnDoneClicked(object sender, EventArgs e)
		{
			try
			{
				LoggingManager.Enter("OnDoneClicked", "AuditQuestionsControlView");
				Editor editor = (Editor)sender;
				QuestionModel selectedQuestion = editor.BindingContext as QuestionModel;
				if (selectedQuestion != null)
				{
					if (selectedQuestion.IsAccessible)
					{
						selectedQuestion.CancelCommentVisibility = true;
						var question = new QuestionInstanceDetailsDto()
						{

							Answers = selectedQuestion.Answers,
							AnswerType = selectedQuestion.AnswerType,
							AnswerTypeDescription = selectedQuestion.AnswerTypeDescription,
							AuditInstanceId = selectedQuestion.AuditInstanceId,
							DefinitionOrTerms = selectedQuestion.DefinitionOrTerms,
							Id = selectedQuestion.QuestionInstanceId,
							IsAnswerRequired = selectedQuestion.IsAnswerRequired,
							Question = selectedQuestion.Question,
							QuestionComment = selectedQuestion.QuestionComment,
							QuestionHeading = selectedQuestion.QuestionHeading,
							QuestionInstanceCustomId = selectedQuestion.QuestionInstanceCustomId,
							QuestionInstanceStatusDescription = selectedQuestion.QuestionInstanceStatusDescription,
							QuestionInstanceStatusId = selectedQuestion.QuestionInstanceStatusId,
							QuestionTypeId = selectedQuestion.QuestionTypeId,
							ParentId = selectedQuestion.ParentId,
							SelectedAnswers = selectedQuestion.SelectedAnswers,
							SubQuestions = selectedQuestion.SubQuestions,
							QuestionInstanceGuid = selectedQuestion.QuestionInstanceGuid,
							AuditInstanceGuid = selectedQuestion.AuditInstanceGuid,
							ParentQuestionInstanceGuid = selectedQuestion.ParentQuestionInstanceGuid,
							AnswerScores = selectedQuestion.AnswerScores
						};
						await GenericAuditService.Instance.SaveAnswer(question);
						// This runs after the save finishes, so it sees the comment that was just
						// persisted.
						ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(selectedQuestion.QuestionComment);
					}
					else
					{
						await Helper.InformUser("You don't have access to this question");
						return;
					}
					// Exit is logged only when the editor was bound to a QuestionModel.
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
		/// When the notes editor gets focus, it is enabled and the comment-changed flag set for
		/// accessible questions; for inaccessible questions it is disabled and the user is
		/// informed.
		/// </summary>
		private async void NotesEntry_Focused(object sender, FocusEventArgs e)
		{
			try
			{
				if (((Editor)sender).BindingContext is QuestionModel selectedQuestion)
				{
					if (selectedQuestion.IsAccessible)
					{
						ApplicationContext.IsCommentChanged = true;
						// This toggles the NotesEditor field rather than the sender; both are the
						// same only if this handler is attached to NotesEditor.
						NotesEditor.IsEnabled = true;

					}
					else
					{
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
