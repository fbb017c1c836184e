/*
 * A Xamarin.Forms page where the user picks one question from a list and the current question gets
 * a comment that refers to it. The constructor builds an AddReferenceViewModel from the passed
 * question, question list and sections, and binds it to the page. Two selection handlers mark the
 * tapped row with a checked radio image, uncheck the other rows and store the row's custom id in
 * ReferredQuestion. The toolbar handler needs that value. It closes the page, finds the live copy
 * of the question in the audit view model that ApplicationContext marks as active, sets its
 * comment, saves it through GenericAuditService and then clears ReferredQuestion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddReferenceView : ContentPage
    {
        /// <summary>
        /// The question the reference is added to; later code reads only its QuestionInstanceGuid
        /// and QuestionInstanceId, to find the matching live question in the shared view model.
        /// </summary>
        private QuestionModel _questionEntity;
        private AddReferenceViewModel _addReferenceViewModel;
        /// <summary>
        /// When true, MenuItem_OnClicked searches the SubQuestions collections instead of the
        /// top-level question lists.
        /// </summary>
        private bool _isFromSubQuestions;
        /// <summary>
        /// The optional list and sections default to null and go unchanged into
        /// AddReferenceViewModel; only questionsEntity and the flag are kept on the page.
        /// </summary>
        public AddReferenceView(QuestionModel questionsEntity, List<QuestionModel> QuestionsList = null,List<SectionDto> sections = null,bool isFromSubQuestions=false)
        {
            // Any exception here is logged and swallowed, so the page can still be shown without a
            // binding context.
            try
            {
                LoggingManager.Enter(nameof(AddReferenceView));
                InitializeComponent();
                // Sets the label of the back button shown on pages pushed on top of this one.
                NavigationPage.SetBackButtonTitle(this, "Back");
                _questionEntity = questionsEntity;
                _isFromSubQuestions = isFromSubQuestions;
                _addReferenceViewModel = new AddReferenceViewModel(questionsEntity, QuestionsList,sections);
                BindingContext = _addReferenceViewModel;
                LoggingManager.Exit(nameof(AddReferenceView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

         /// <summary>
         /// Adds only entry and exit logging around the base call.
         /// </summary>
         protected override async void OnAppearing()
        {
            try
            {
                LoggingManager.Enter(nameof(OnAppearing));
                base.OnAppearing();
                LoggingManager.Exit(nameof(OnAppearing));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// The toolbar action that confirms the reference. A selection must have been made first
        /// through OnQuestionSelected or OnQuestionRadioSelected.
        /// </summary>
        async void MenuItem_OnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(MenuItem_OnClicked));
                // This placeholder is always replaced by one of the lookups below, which may
                // return null; on null nothing is saved.
                var questionEntity=new QuestionModel();
                // Null, empty or whitespace means no row was chosen, so the user is prompted and
                // the page stays open.
                if (string.IsNullOrWhiteSpace(_addReferenceViewModel.ReferredQuestion))
                {                    
                    await Helper.InformUser("Select Any Question");
                    return;
                }
                // The page is closed before the save, so any later failure is only logged while
                // the user is already back on the previous page.
                await Navigation.PopAsync(true);
                if(!_isFromSubQuestions)
                {
                   // A non-empty GUID takes priority; otherwise the numeric QuestionInstanceId is
                   // matched. For example, a question with no GUID and Id 42 is found by Id 42.
                   if(!string.IsNullOrEmpty(_questionEntity.QuestionInstanceGuid))
                   {
                      // The non-generic flow searches
                      // QuestionDetailWithSectionsViewModel.Questions in both branches. The
                      // generic flow searches QuestionsList when matching by GUID and
                      // AllQuestionsForthisAudit when matching by Id.
                      if (!ApplicationContext.IsGenericAuditViewModel)
                        questionEntity = ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                                .Where(x => x.QuestionInstanceGuid == _questionEntity.QuestionInstanceGuid).FirstOrDefault();
                     else        
                        questionEntity = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList
                                  .Where(x => x.QuestionInstanceGuid == _questionEntity.QuestionInstanceGuid).FirstOrDefault();

                   }
                   else{
                     if (!ApplicationContext.IsGenericAuditViewModel)
                        questionEntity = ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                                .Where(x => x.QuestionInstanceId == _questionEntity.QuestionInstanceId).FirstOrDefault(); 
                    else     
                         questionEntity = ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit
                                .Where(x => x.QuestionInstanceId == _questionEntity.QuestionInstanceId).FirstOrDefault(); 
                   }
                }
                else
                {
                    // Sub-question lookup, using the same GUID-first, Id-fallback choice against
                    // each view model's SubQuestions.
                    if(!string.IsNullOrEmpty(_questionEntity.QuestionInstanceGuid))
                    {
                        if (!ApplicationContext.IsGenericAuditViewModel)
                        questionEntity = ApplicationContext.QuestionDetailWithSectionsViewModel.SubQuestions
                                .Where(x => x.QuestionInstanceGuid == _questionEntity.QuestionInstanceGuid).FirstOrDefault();
                         else 
                          questionEntity = ApplicationContext.GenericAuditViewModelViewModel.SubQuestions
                                .Where(x => x.QuestionInstanceGuid == _questionEntity.QuestionInstanceGuid).FirstOrDefault();
                    }
                    else
                    {
                      if (!ApplicationContext.IsGenericAuditViewModel)
                        questionEntity = ApplicationContext.QuestionDetailWithSectionsViewModel.SubQuestions
                                .Where(x => x.QuestionInstanceId == _questionEntity.QuestionInstanceId).FirstOrDefault();
                     else 
                       questionEntity = ApplicationContext.GenericAuditViewModelViewModel.SubQuestions
                                .Where(x => x.QuestionInstanceId == _questionEntity.QuestionInstanceId).FirstOrDefault();
                    }

                }
                
                // Null when no list held a match; then the comment, the save and the handlers are
                // all skipped.
                if (questionEntity != null)
                {
                    // For example, when ReferredQuestion is "Q12", the comment becomes "Refer to
                    // question: Q12".
                    questionEntity.QuestionComment ="Refer to question: " +_addReferenceViewModel.ReferredQuestion;
                    questionEntity.CancelCommentVisibility = true;
                     // The DTO sent to the service copies the found question's fields, takes its
                     // Id from QuestionInstanceId and rebuilds the same comment text.
                     var _questionInstanceEntity = new QuestionInstanceDetailsDto {
                        Answers = questionEntity.Answers,
                        AnswerType = questionEntity.AnswerType,
                        AnswerTypeDescription = questionEntity.AnswerTypeDescription,
                        AuditInstanceId = questionEntity.AuditInstanceId,
                        DefinitionOrTerms = questionEntity.DefinitionOrTerms,
                        Id = questionEntity.QuestionInstanceId,
                        IsAnswerRequired = questionEntity.IsAnswerRequired,
                        Question = questionEntity.Question,
                        QuestionComment = "Refer to question: " +_addReferenceViewModel.ReferredQuestion,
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
                    // This writes the comment back into the top-level question list even when the
                    // question came from SubQuestions; if no top-level entry matches, nothing is
                    // written there and SaveAnswer still runs.
                    if(!string.IsNullOrEmpty(_questionEntity.QuestionInstanceGuid))
                    {
                      // Take(1) limits the write to the first matching top-level question, even if
                      // several share the GUID.
                      if (!ApplicationContext.IsGenericAuditViewModel)
                       ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                                .Where(x => x.QuestionInstanceGuid == _questionEntity.QuestionInstanceGuid).Take(1).ToList().ForEach(x => x.QuestionComment = questionEntity.QuestionComment);
                      else 
                        ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit
                                .Where(x => x.QuestionInstanceGuid == _questionEntity.QuestionInstanceGuid).FirstOrDefault();
                    }
                    else
                    {
                      // Id-based write-back; in both flows at most the first question with the
                      // same QuestionInstanceId gets the new comment.
                      if (!ApplicationContext.IsGenericAuditViewModel)
                       ApplicationContext.QuestionDetailWithSectionsViewModel.Questions
                                .Where(x => x.QuestionInstanceId == _questionEntity.QuestionInstanceId).Take(1).ToList().ForEach(x => x.QuestionComment = questionEntity.QuestionComment);
                       else 
                        ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit
                                .Where(x => x.QuestionInstanceId == _questionEntity.QuestionInstanceId).Take(1).ToList().ForEach(x => x.QuestionComment = questionEntity.QuestionComment);
                    }
                    // Awaited, so the view model handlers below run only after the save call
                    // returns.
                    await  Services.GenericAuditService.Instance.SaveAnswer(_questionInstanceEntity);


                    // The comment text is handed to whichever view model is active; the generic
                    // flow also resets CurrentSelectedQuestionInstanceId to 0 afterwards.
                    if (!ApplicationContext.IsGenericAuditViewModel)
                        ApplicationContext.QuestionDetailWithSectionsViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                    else{
                      ApplicationContext.GenericAuditViewModelViewModel.SaveTextCommandHandler(questionEntity.QuestionComment);
                      ApplicationContext.CurrentSelectedQuestionInstanceId = 0;
                      }

                    // Clears the selection held by this page's view model once the reference has
                    // been applied.
                    _addReferenceViewModel.ReferredQuestion = string.Empty;
                }                
                LoggingManager.Exit(nameof(MenuItem_OnClicked));
            }
            catch (Exception ex)
            {
                // Errors from the lookup, the save or the handlers are only logged; the user sees
                // no message.
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Clearing SelectedItem removes the list's own highlight, so selection is shown only by
        /// the radio images.
        /// </summary>
        void OnItemTapped(Object sender, ItemTappedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnItemTapped));
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit(nameof(OnItemTapped));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Handles a tap on a row's radio image; the logic matches OnQuestionSelected, which
        /// handles a tap on the row's layout.
        /// </summary>
        void OnQuestionRadioSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnQuestionRadioSelected));
                // Rows whose binding context is not a QuestionModel are ignored.
                var item = ((Image)sender).BindingContext as QuestionModel;
                if(item != null)
                {
                    // Marks the tapped row with the checked image name; the loop below swaps any
                    // other checked row to the unchecked name.
                    item.CheckOrUncheckImage = "checkradio.png";
                    _addReferenceViewModel.ReferredQuestion = item.QuestionInstanceCustomId;
                    // QuestionsList here is the page's list control. Rows are compared by
                    // QuestionInstanceId, so a row with the same Id as the tapped one stays as it
                    // is.
                    foreach (var items in QuestionsList.ItemsSource.Cast<QuestionModel>().ToList())
                    {
                        if (item.QuestionInstanceId != items.QuestionInstanceId)
                        {
                            if (items.CheckOrUncheckImage.Equals("checkradio.png"))
                                items.CheckOrUncheckImage = "uncheckradio.png";
                        }
                    }
                }  
                LoggingManager.Exit(nameof(OnQuestionRadioSelected));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Row-layout version of OnQuestionRadioSelected, so tapping anywhere on the row selects
        /// the question the same way.
        /// </summary>
        void OnQuestionSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnQuestionSelected));
                var item = ((StackLayout)sender).BindingContext as QuestionModel;
                if(item != null)
                {
                    item.CheckOrUncheckImage = "checkradio.png";
                    // The custom id, not the numeric Id, becomes ReferredQuestion and ends up in
                    // the comment text.
                    _addReferenceViewModel.ReferredQuestion = item.QuestionInstanceCustomId;
                    foreach (var items in QuestionsList.ItemsSource.Cast<QuestionModel>().ToList())
                    {
                        if (item.QuestionInstanceId != items.QuestionInstanceId)
                        {
                            if (items.CheckOrUncheckImage.Equals("checkradio.png"))
                                items.CheckOrUncheckImage = "uncheckradio.png";
                        }
                    }
                }              
                LoggingManager.Exit(nameof(OnQuestionSelected));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
