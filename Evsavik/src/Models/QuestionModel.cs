/*
 * Model behind one audit question card. The copied DTO fields, the answer options and the many
 * answer-type layout flags are plain properties that raise no change event, so they must be in
 * place before the card is bound. The entered values, comment state, answer colours and
 * sub-question visibility are notifying properties: each setter stores the value and calls
 * OnPropertyChanged with its own name. MandatoryQuestionIndicator is the only computed member, and
 * it is read from IsAnswerRequired.
 */
using System;
using System.Collections.Generic;
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using Xamarin.Forms;

namespace Evsavik.Models
{
    /// <summary>
    /// One audit question as shown on a question card. The DTO fields are copied in as plain
    /// properties; the answer colours, the entered values, the comment and the card's visibility
    /// raise change notifications, so a card updates when its answer is changed.
    /// </summary>
    public class QuestionModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Display id, "ID: " followed by the custom id.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// An int id, a custom id string and a Guid string each name the question instance; nothing
        /// here keeps them consistent.
        /// </summary>
        public int QuestionInstanceId { get; set; }
        public string QuestionInstanceCustomId { get; set; }
        public string QuestionInstanceGuid { get; set; }
        public int AuditInstanceId { get; set; }
        public string AuditInstanceGuid { get; set; }
        /// <summary>
        /// Nullable; the parent can also be named by ParentQuestionInstanceGuid, and the two are
        /// set independently.
        /// </summary>
        public int? ParentId { get; set; }
        public string ParentQuestionInstanceGuid { get; set; }
        /// <summary>
        /// When the question was created; sub-questions without a server id are shown in this
        /// order.
        /// </summary>
        public DateTime Date { get; set; }
        public int SectionId { get; set; }
        public int QuestionTypeId { get; set; }
        /// <summary>
        /// AnswerType is a string, not an enum; the layout flags below are not computed from it
        /// here.
        /// </summary>
        public string AnswerType { get; set; }
        public string AnswerTypeDescription { get; set; }
        public string QuestionHeading { get; set; }
        public string Question { get; set; }
        public string DefinitionOrTerms { get; set; }
        /// <summary>
        /// MandatoryQuestionIndicator reads this on every access, but neither raises a change
        /// event, so a change after binding does not recolour the asterisk.
        /// </summary>
        public bool IsAnswerRequired { get; set; }
        public int QuestionInstanceStatusId { get; set; }
        public string QuestionInstanceStatusDescription { get; set; }
        public bool IsAccessible { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so a deferred query assigned here runs again each time it is
        /// enumerated; Answers, SelectedAnswers and SubQuestions are not checked against one
        /// another.
        /// </summary>
        public IEnumerable<AnswerListDto> Answers { get; set; }
        public IEnumerable<AnswerListDto> SelectedAnswers { get; set; }
        public IEnumerable<QuestionInstanceDetailsDto> SubQuestions { get; set; }
        public List<AnswerScore> AnswerScores { get; set; }
        /// <summary>
        /// Answer descriptions offered by the pick-list answer types.
        /// </summary>
        public List<string> AbuseList { get; set; }
        public string AnsweredBy { get; set; }
        public string GuidanceText { get; set; }
        public string FileSource { get; set; }
        /// <summary>
        /// DueDays and the two colour strings are display values and are not computed here from any
        /// date.
        /// </summary>
        public string DueDays { get; set; }
        public string DueDaysColor { get; set; }
        public string PriorityLabelColor { get; set; }
        public bool IsGuidanceAdded { get; set; }
        public bool IsReferedToQuestion { get; set; }
        public bool IsLeaveTip { get; set; }
        #endregion

        #region Answer
        /// <summary>
        /// Every notifying setter in this class assigns and notifies without comparing to the old
        /// value, so assigning the same text again still refreshes bindings.
        /// </summary>
        private string _textValue;
        public string TextValue
        {
            get => _textValue;
            set
            {
                _textValue = value;
                OnPropertyChanged(nameof(TextValue));
            }
        }

        /// <summary>
        /// The number answer is stored as text; nothing here parses or range-checks it.
        /// </summary>
        private string _numberSelcted;
        public string NumberSelcted
        {
            get => _numberSelcted;
            set
            {
                _numberSelcted = value;
                OnPropertyChanged(nameof(NumberSelcted));
            }
        }

        /// <summary>
        /// A DateTime, not nullable, so an unanswered date reads DateTime.MinValue until set;
        /// TimeSelected below likewise reads TimeSpan.Zero.
        /// </summary>
        private DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        private TimeSpan _timeSelected;
        public TimeSpan TimeSelected
        {
            get => _timeSelected;
            set
            {
                _timeSelected = value;
                OnPropertyChanged(nameof(TimeSelected));
            }
        }

        /// <summary>
        /// HasComment is not derived from QuestionComment; code that sets or clears the comment has
        /// to set this flag too.
        /// </summary>
        private bool _hasComment;
        public bool HasComment
        {
            get => _hasComment;
            set
            {
                _hasComment = value;
                OnPropertyChanged(nameof(HasComment));
            }
        }

        private string _questionComment;
        public string QuestionComment
        {
            get => _questionComment;
            set
            {
                _questionComment = value;
                OnPropertyChanged(nameof(QuestionComment));
            }
        }

        /// <summary>
        /// The clear and cancel controls have separate flags; nothing here links them to
        /// QuestionComment or to each other.
        /// </summary>
        private bool _isClearCommentBtnEnable;
        public bool IsClearCommentBtnEnable
        {
            get => _isClearCommentBtnEnable;
            set
            {
                _isClearCommentBtnEnable = value;
                OnPropertyChanged(nameof(IsClearCommentBtnEnable));
            }
        }

        private bool _cancelCommentVisibility;
        public bool CancelCommentVisibility
        {
            get => _cancelCommentVisibility;
            set
            {
                _cancelCommentVisibility = value;
                OnPropertyChanged(nameof(CancelCommentVisibility));
            }
        }

        /// <summary>
        /// Not derived from FileSource; whoever adds or removes a file keeps this count.
        /// </summary>
        private int _filesCount;
        public int FilesCount
        {
            get => _filesCount;
            set
            {
                _filesCount = value;
                OnPropertyChanged(nameof(FilesCount));
            }
        }

        /// <summary>
        /// Notifies like the answer values, so toggling edit mode updates a bound card at once.
        /// </summary>
        private bool _isEditEnable;
        public bool IsEditEnable
        {
            get => _isEditEnable;
            set
            {
                _isEditEnable = value;
                OnPropertyChanged(nameof(IsEditEnable));
            }
        }

        /// <summary>
        /// Nothing here sets it back to false after a focus request; the setter only stores and
        /// notifies.
        /// </summary>
        private bool _entryFocus;
        public bool EntryFocus
        {
            get => _entryFocus;
            set
            {
                _entryFocus = value;
                OnPropertyChanged(nameof(EntryFocus));
            }
        }

        /// <summary>
        /// Holds an image file name. Unlike FilterItemsModel, which picks its tick image from
        /// isChecked in its constructor, nothing here chooses it, so the caller supplies it.
        /// </summary>
        private string _checkOrUncheckImage;
        public string CheckOrUncheckImage
        {
            get => _checkOrUncheckImage;
            set
            {
                _checkOrUncheckImage = value;
                OnPropertyChanged(nameof(CheckOrUncheckImage));
            }
        }
        #endregion

        #region Colours
        /// <summary>
        /// The four answer colours are independent; moving the highlight to another answer means
        /// assigning each colour that should change.
        /// </summary>
        private Color _answerOneColor;
        public Color AnswerOneColor
        {
            get => _answerOneColor;
            set
            {
                _answerOneColor = value;
                OnPropertyChanged(nameof(AnswerOneColor));
            }
        }

        private Color _answerTwoColor;
        public Color AnswerTwoColor
        {
            get => _answerTwoColor;
            set
            {
                _answerTwoColor = value;
                OnPropertyChanged(nameof(AnswerTwoColor));
            }
        }

        private Color _answerThreeColor;
        public Color AnswerThreeColor
        {
            get => _answerThreeColor;
            set
            {
                _answerThreeColor = value;
                OnPropertyChanged(nameof(AnswerThreeColor));
            }
        }

        private Color _answerFourColor;
        public Color AnswerFourColor
        {
            get => _answerFourColor;
            set
            {
                _answerFourColor = value;
                OnPropertyChanged(nameof(AnswerFourColor));
            }
        }

        /// <summary>
        /// Frame colour of the card; SubQuestionBackgroundFrameColor below is a separate value for
        /// the sub-question frame.
        /// </summary>
        private Color _backgroundFrameColor;
        public Color BackgroundFrameColor
        {
            get => _backgroundFrameColor;
            set
            {
                _backgroundFrameColor = value;
                OnPropertyChanged(nameof(BackgroundFrameColor));
            }
        }

        private Color _subQuestionBackgroundFrameColor;
        public Color SubQuestionBackgroundFrameColor
        {
            get => _subQuestionBackgroundFrameColor;
            set
            {
                _subQuestionBackgroundFrameColor = value;
                OnPropertyChanged(nameof(SubQuestionBackgroundFrameColor));
            }
        }

        /// <summary>
        /// Colour of the "*" beside the id: red for a question that must be answered, otherwise
        /// transparent.
        /// </summary>
        public Color MandatoryQuestionIndicator => IsAnswerRequired ? Color.Red : Color.Transparent;
        #endregion

        #region Visibility
        /// <summary>
        /// True for a question shown as a card of its own, false for a sub-question that stays
        /// hidden until its parent's answer reveals it.
        /// </summary>
        private bool _isMainQuestionquestion;
        public bool IsMainQuestionquestion
        {
            get => _isMainQuestionquestion;
            set
            {
                _isMainQuestionquestion = value;
                OnPropertyChanged(nameof(IsMainQuestionquestion));
            }
        }

        /// <summary>
        /// Not computed from SubQuestions, so whoever fills that list sets this flag too.
        /// </summary>
        private bool _areSubQuestionsAvailable;
        public bool AreSubQuestionsAvailable
        {
            get => _areSubQuestionsAvailable;
            set
            {
                _areSubQuestionsAvailable = value;
                OnPropertyChanged(nameof(AreSubQuestionsAvailable));
            }
        }

        /// <summary>
        /// A separate flag from AreSubQuestionsAvailable; the two are set independently.
        /// </summary>
        private bool _shouldSubQuestionShow;
        public bool ShouldSubQuestionShow
        {
            get => _shouldSubQuestionShow;
            set
            {
                _shouldSubQuestionShow = value;
                OnPropertyChanged(nameof(ShouldSubQuestionShow));
            }
        }

        /// <summary>
        /// The card's inputs are enabled unless this is set to false.
        /// </summary>
        private bool _canConductAudit = true;
        public bool CanConductAudit
        {
            get => _canConductAudit;
            set
            {
                _canConductAudit = value;
                OnPropertyChanged(nameof(CanConductAudit));
            }
        }

        /// <summary>
        /// Answer-type layout flags are plain auto-properties without notification. Nothing here
        /// keeps only one of them true, so the code that builds the card sets each flag for the
        /// question's answer type.
        /// </summary>
        public bool IsYesNoStackVisibility { get; set; }
        public bool IsYesNoNAStackVisibility { get; set; }
        public bool ActionLessYesNoStackVisibility { get; set; }
        public bool IsTextStackVisbility { get; set; }
        public bool IsAmberStackVisibility { get; set; }
        public bool IsMetStackVisibility { get; set; }
        public bool DateTimeQuestionVisibility { get; set; }
        public bool TimeQuestionVisibility { get; set; }
        public bool NumericQuestionStackVisibility { get; set; }
        public bool CompliantQuestionVisibility { get; set; }
        public bool AbuseTypeQuestionVisibility { get; set; }
        public bool MultiAnswerTypeQuestionVisibility { get; set; }
        /// <summary>
        /// IsNAAnswerVisible is separate from the stack flags and is not derived from AnswerType.
        /// </summary>
        public bool IsNAAnswerVisible { get; set; }
        /// <summary>
        /// Sub-question counterparts of the flags above, named with Sub; they are set separately
        /// from the main-card flags.
        /// </summary>
        public bool IsYesNoSubStackVisibility { get; set; }
        public bool IsYesNoNaSubStackvisibility { get; set; }
        public bool IsTextSubStackVisbility { get; set; }
        public bool IsAmberSubStackVisibility { get; set; }
        public bool IsMetSubStackVisibility { get; set; }
        public bool IsDatePickerSubStackVisibility { get; set; }
        public bool IsTimeQuestionSubStackVisibility { get; set; }
        public bool IsNumbericSubStackVisibility { get; set; }
        public bool IsComplaintQuestionSubStackVisibility { get; set; }
        public bool IsAbuseTimeSubStackVisibility { get; set; }
        public bool MultiAnswerTypeSubQuestionVisibility { get; set; }
        #endregion
    }
}
