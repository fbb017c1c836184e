/*
 * Builds display strings for a tip screen from whichever of two question sources is non-null. The
 * constructor copies the question text, derives two labels from AnsweredBy and assigns a fixed
 * PrivateTip text. The four properties only store values and raise change notifications.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Edit tip view model.
    /// </summary>
    public class EditTipViewModel : Base.ViewModelBase
    {
        #region Instance Variables      
        /// <summary>
        /// Holds the derived label, not the raw name: an AnsweredBy of "Nurse" is stored as "Nurse
        /// answered:".
        /// </summary>
        private string _answeredBy;
        private string _privateTip;
        /// <summary>
        /// Derived label, for example "Private Tip for Nurse".
        /// </summary>
        private string _privateTipForUser;
        private string _question;
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="EditTipViewModel"/> class.
        /// </summary>
        public EditTipViewModel(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel)
        {
            // Exceptions are logged and swallowed, leaving any property not yet assigned null.
            try
            {
                LoggingManager.Enter(nameof(EditTipViewModel) + "-" + "Constructor");
                // questionsEntity takes precedence. With both sources null, all four properties
                // stay null.
                if (questionsEntity != null)
                {
                    Question = questionsEntity.Question;
                    // String concatenation treats a null AnsweredBy as empty, giving " answered:"
                    // and "Private Tip for " rather than throwing.
                    AnsweredBy = questionsEntity.AnsweredBy + " answered:";
                    PrivateTipForUser = "Private Tip for " + questionsEntity.AnsweredBy;
                    // PrivateTip gets the same fixed text in both branches and does not depend on
                    // the source.
                    PrivateTip = "There are many variations of passages of Lorem Ipsum available, but the majority have suffered alteration in some form, by injected humour, or randomised words which don't look even slightly believable. If you are going to use a passage of Lorem Ipsum";

                }

                else if (careplanModel != null)
                {
                    // This branch mirrors the first one, with the care plan model as the source.
                    Question = careplanModel.Question;
                    AnsweredBy = careplanModel.AnsweredBy + " answered:";
                    PrivateTipForUser = "Private Tip for " + careplanModel.AnsweredBy;
                    PrivateTip = "There are many variations of passages of Lorem Ipsum available, but the majority have suffered alteration in some form, by injected humour, or randomised words which don't look even slightly believable. If you are going to use a passage of Lorem Ipsum";

                }

                LoggingManager.Exit(nameof(EditTipViewModel) + "-" + "Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the name of the answered by.
        /// </summary>
        /// <value>The name of the answered by.</value>
        public string AnsweredBy
        {
            get
            {
                return _answeredBy;
            }
            // Assigning any of these properties raises a notification, even when the value is
            // unchanged.
            set
            {
                _answeredBy = value;
                OnPropertyChanged(nameof(AnsweredBy));
            }
        }
        /// <summary>
        /// Gets or sets the private tip.
        /// </summary>
        /// <value>The private tip.</value>
        public string PrivateTip
        {
            get
            {
                return _privateTip;
            }
            set
            {
                _privateTip = value;
                OnPropertyChanged(nameof(PrivateTip));
            }
        }
        /// <summary>
        /// Gets or sets the private tip for user.
        /// </summary>
        /// <value>The private tip for user.</value>
        public string PrivateTipForUser
        {
            get
            {
                return _privateTipForUser;
            }
            set
            {
                _privateTipForUser = value;
                OnPropertyChanged(nameof(PrivateTipForUser));
            }
        }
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
    }
}
