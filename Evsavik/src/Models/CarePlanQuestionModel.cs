/*
 * Describes one care-plan question for binding: its text, heading, guidance, answer lists, images,
 * due and priority labels, and flags that select which answer layout shows. Three answer colours
 * and four option image sources are backed by private fields and raise change notifications
 * through the inherited OnPropertyChanged, so a bound view updates when they are reassigned. All
 * other properties are plain auto-properties that notify nothing.
 */
using System.Collections.Generic;
using Evsavik.Common.Enum;
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using Xamarin.Forms;

namespace Evsavik.Models
{
    public class CarePlanQuestionModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Backing fields for the notifying properties. The three answer fields map to
        /// AnswerOneColor through AnswerThreeColor, and the four option fields map to
        /// OptionOneImageSource through OptionFourImageSource.
        /// </summary>
        private Color _answerOne;

        private Color _answerTwo;
        private Color _answerThree;
        private string _optionOne;
        private string _optionTwo;

        private string _optionThree;
        private string _optionFour;
        public string AnsweredBy { get; set; }
        public string AnsweredPersonImage { get; set; }

        public Color AnswerOneColor
        {
            get => _answerOne;
            set
            {
                _answerOne = value;
                // Notifies on every assignment, even when the new colour equals the old one,
                // because the setter does no comparison.
                OnPropertyChanged(nameof(AnswerOneColor));
            }
        }

        public IEnumerable<AnswerListDto> Answers { get; set; }

        public Color AnswerThreeColor
        {
            get => _answerThree;
            set
            {
                _answerThree = value;
                OnPropertyChanged(nameof(AnswerThreeColor));
            }
        }

        public Color AnswerTwoColor
        {
            get => _answerTwo;
            set
            {
                _answerTwo = value;
                OnPropertyChanged(nameof(AnswerTwoColor));
            }
        }

        public string AnswerTypeDescription { get; set; }

        public int AuditInstanceId { get; set; }
        public string Date { get; set; }
        public string DueDays { get; set; }

        public string DueDaysColor { get; set; }

        public string FileSource { get; set; }

        public string GuidanceText { get; set; }

        public bool HasComment { get; set; }

        /// <summary>
        /// Id and QuestionInstanceId are strings here, while AuditInstanceId and QuestionTypeId are
        /// ints.
        /// </summary>
        public string Id { get; set; }
        public string ImageOne { get; set; }

        public string ImageTwo { get; set; }

        public bool IsAnswerRequired { get; set; }
        public bool IsGuidanceAdded { get; set; }

        public bool IsLeaveTip { get; set; }

        public string OptionFourImageSource
        {
            get => _optionFour;
            set
            {
                _optionFour = value;
                // Like the colour setters, each option image setter stores the value and raises a
                // notification unconditionally.
                OnPropertyChanged(nameof(OptionFourImageSource));
            }
        }

        public string OptionOneImageSource
        {
            get => _optionOne;
            set
            {
                _optionOne = value;
                OnPropertyChanged(nameof(OptionOneImageSource));
            }
        }

        public string OptionThreeImageSource
        {
            get => _optionThree;
            set
            {
                _optionThree = value;
                OnPropertyChanged(nameof(OptionThreeImageSource));
            }
        }

        public string OptionTwoImageSource
        {
            get => _optionTwo;
            set
            {
                _optionTwo = value;
                OnPropertyChanged(nameof(OptionTwoImageSource));
            }
        }
        public int? ParentId { get; set; }
        public System.Collections.Generic.List<string> Persons { get; set; }

        public string PriorityLabel { get; set; }
        public string PriorityLabelColor { get; set; }
        public string Question { get; set; }
        public string QuestionComment { get; set; }

        public string QuestionHeading { get; set; }

        public string QuestionInstanceId { get; set; }

        public string QuestionInstanceStatusDescription { get; set; }
        public int QuestionInstanceStatusId { get; set; }

        /// <summary>
        /// QuestionType and QuestionTypeId are separately settable; nothing in this class keeps the
        /// enum in step with the id.
        /// </summary>
        public QuestionTypeEnum QuestionType { get; set; }
        public int QuestionTypeId { get; set; }

        public string RemainingImagesCount { get; set; }

        public IEnumerable<AnswerListDto> SelectedAnswers { get; set; }

        /// <summary>
        /// Sub-questions are held as DTOs rather than as further instances of this model.
        /// </summary>
        public IEnumerable<QuestionInstanceDetailsDto> SubQuestions { get; set; }
        #endregion

        #region Visbility
        /// <summary>
        /// The four layout flags are independent bools, so more than one can be true at once unless
        /// the code that sets them prevents it.
        /// </summary>
        public bool IsMultipleChoiceStackVisibility { get; set; }
        public bool IsNAAnswerVisible { get; set; }
        public bool IsReferedToQuestion { get; set; }

        public bool IsTextStackVisbility { get; set; }

        public bool IsYesNoNAStackVisibility { get; set; }

        public bool IsYesNoStackVisibility { get; set; }
        #endregion
    }
}
