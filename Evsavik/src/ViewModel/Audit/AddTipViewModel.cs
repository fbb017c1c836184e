/*
 * Prepares the tip page's question text and answerer labels from either an audit question or a
 * care-plan question, preferring the audit question when both are given.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Base;
using System;

namespace Evsavik.ViewModel.Audit
{
    public class AddTipViewModel : ViewModelBase
    {
        #region Private Variables

        private string _answeredBy;
        private string _privateTip;
        private string _privateTipForUser;
        private string _question;

        #endregion Private Variables

        #region Public Properties

        public string AnsweredBy
        {
            get { return _answeredBy; }
            set { _answeredBy = value; OnPropertyChanged("AnsweredBy"); }
        }

        /// <summary>
        /// The constructor leaves this null.
        /// </summary>
        public string PrivateTip
        {
            get { return _privateTip; }
            set { _privateTip = value; OnPropertyChanged("PrivateTip"); }
        }

        public string PrivateTipForUser
        {
            get { return _privateTipForUser; }
            set { _privateTipForUser = value; OnPropertyChanged("PrivateTipForUser"); }
        }

        public string Question
        {
            get { return _question; }
            set { _question = value; OnPropertyChanged("Question"); }
        }

        #endregion Public Properties

        #region constructors

        /// <summary>
        /// If both arguments are null, every property stays null.
        /// </summary>
        public AddTipViewModel(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel)
        {
            try
            {
                LoggingManager.Enter("AddTipViewModel-Constructor");
                if (questionsEntity != null)
                {
                    Question = questionsEntity.Question;
                    // AnsweredBy "Auditor" gives "Auditor answered:" here and "Private Tip for
                    // Auditor" below; a null AnsweredBy yields " answered:" because concatenation
                    // treats null as empty.
                    AnsweredBy = questionsEntity.AnsweredBy + " answered:";
                    PrivateTipForUser = "Private Tip for " + questionsEntity.AnsweredBy;
                }
                else if (careplanModel != null)
                {
                    Question = careplanModel.Question;
                    AnsweredBy = careplanModel.AnsweredBy + " answered:";
                    PrivateTipForUser = "Private Tip for " + careplanModel.AnsweredBy;
                }
                LoggingManager.Exit("AddTipViewModel-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion constructors
    }
}
