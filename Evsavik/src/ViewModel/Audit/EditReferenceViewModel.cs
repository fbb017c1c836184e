/*
 * Prepares a reference screen for one question, taking its number and text from whichever of two
 * sources is non-null and supplying a fixed list of five reference entries. All the work happens
 * in the constructor. The three properties only store values and raise change notifications.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using System.Collections.Generic;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Edit reference view model.
    /// </summary>
    public class EditReferenceViewModel : Base.ViewModelBase
    {
        #region Instance Variables     
        private string _question;
        private string _questionNumber;
        /// <summary>
        /// Backing list for QuestionsList. Replacing the list raises a notification, but adding or
        /// removing items in place raises none, because List&lt;T&gt; does not report changes.
        /// </summary>
        private List<ReferQuestionModel> _referQuestions;
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="EditReferenceViewModel"/> class.
        /// </summary>
        public EditReferenceViewModel(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel)
        {
            // Errors are logged and swallowed, so a failure before the list is built leaves
            // QuestionsList null.
            try
            {
                LoggingManager.Enter(nameof(EditReferenceViewModel) + "-" + "Constructor");
                // questionsEntity takes precedence. If both sources are null, QuestionNumber and
                // Question stay null, but the list is still built.
                if (questionsEntity != null)
                {
                    // QuestionInstanceId is converted with ToString here, while the care plan
                    // branch assigns its QuestionInstanceId to the string property directly.
                    QuestionNumber = questionsEntity.QuestionInstanceId.ToString();
                    Question = questionsEntity.Question;
                }
                else if (careplanModel != null)
                {
                    QuestionNumber = careplanModel.QuestionInstanceId;
                    Question = careplanModel.Question;
                }

                // The list is the same whatever the input question. Each entry puts its ID label
                // in Question and its text in QuestionNumber. Only the first entry, "ID:ICQ2",
                // starts with the checked image; the other four are unchecked.
                QuestionsList = new List<ReferQuestionModel>()
                {
                     new ReferQuestionModel{Question ="ID:ICQ2", QuestionNumber ="Are MAR charts completed in black ink?" ,CheckOrUncheckImage = "checkradio.png"},
                     new ReferQuestionModel{Question ="ID:ICQ3", QuestionNumber ="Staff have access to Infection Control Policies, such as the NPHS Care Home Guidelines & the Depth of Health Infection Control Guidance for Care Homes(2006)?" ,CheckOrUncheckImage = "uncheckradio.png" },
                     new ReferQuestionModel{Question ="ID:ICQ4", QuestionNumber ="A lead for Infection Prevention and Control has been identified within the care Home?" ,CheckOrUncheckImage = "uncheckradio.png" },
                     new ReferQuestionModel{Question ="ID:ICQ5", QuestionNumber ="Depth of Health Infection Control Guidance for Care Homes(2006)?" ,CheckOrUncheckImage = "uncheckradio.png" },
                      new ReferQuestionModel{Question ="ID:ICQ6", QuestionNumber ="When an unknown printer took a galley of type and scrambled it to make a type specimen book." ,CheckOrUncheckImage = "uncheckradio.png" }
                };

                LoggingManager.Exit(nameof(EditReferenceViewModel) + "-" + "Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the question.
        /// </summary>
        /// <value>The question.</value>
        public string Question
        {
            get
            {
                return _question;
            }
            set
            {
                _question = value;
                OnPropertyChanged(nameof(Question));
            }
        }
        /// <summary>
        /// Gets or sets the question number.
        /// </summary>
        /// <value>The question number.</value>
        public string QuestionNumber
        {
            get
            {
                return _questionNumber;
            }
            // Each set raises a notification even when the value is unchanged.
            set
            {
                _questionNumber = value;
                OnPropertyChanged(nameof(QuestionNumber));
            }
        }
        /// <summary>
        /// Gets or sets the questions list.
        /// </summary>
        /// <value>The questions list.</value>
        public List<ReferQuestionModel> QuestionsList
        {
            get
            {
                return _referQuestions;
            }
            set
            {
                _referQuestions = value;
                OnPropertyChanged(nameof(QuestionsList));
            }
        }
    }
}
