/*
 * Exposes one mock inspection question tag for binding. The identifying and status members are
 * plain auto-properties that raise no change notice. The answer text, the three answer strings and
 * the two warning flags are backed by private fields, and each of their setters calls
 * OnPropertyChanged from ViewModelBase.
 */
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    /// <summary>
    /// One question (tag) of a mock inspection section with its answer status. The answer images and
    /// warnings change while the tag is on screen, so they raise PropertyChanged.
    /// </summary>
    public class AuditTag : ViewModelBase
    {
        public int Id { get; set; }
        public int QuestionId { get; set; }
        public string TagQuestion { get; set; }
        public int StatusId { get; set; }
        public string StatusDescription { get; set; }
        public int StatusWeight { get; set; }
        public int AuditId { get; set; }
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        public int KLOEId { get; set; }
        /// <summary>
        /// PossibleAnswers raises no notification, so replacing the list or editing it does not
        /// refresh a bound view.
        /// </summary>
        public List<AuditTagAnswer> PossibleAnswers { get; set; }

        /// <summary>
        /// These backing fields serve the notifying properties below. Assign through the
        /// properties, because writing a field directly skips OnPropertyChanged.
        /// </summary>
        private string _answerDescription;
        private string _thumbsUp;
        private string _thumbsDown;
        private string _notApplicable;
        private bool _questionWarningVisibility;
        private bool _warningVisibility;

        public string AnswerDescription
        {
            get { return _answerDescription; }
            // The setter has no equality check, so every assignment calls OnPropertyChanged, even
            // one that repeats the current value.
            set
            {
                _answerDescription = value;
                // The name passed must match the property name exactly, or bindings on it will not
                // update.
                OnPropertyChanged("AnswerDescription");
            }
        }

        /// <summary>
        /// ThumbsUp, ThumbsDown and NotApplicable each hold a string for one answer choice, and
        /// each notifies on its own.
        /// </summary>
        public string ThumbsUp
        {
            get { return _thumbsUp; }
            set
            {
                _thumbsUp = value;
                OnPropertyChanged("ThumbsUp");
            }
        }

        public string ThumbsDown
        {
            get { return _thumbsDown; }
            set
            {
                _thumbsDown = value;
                OnPropertyChanged("ThumbsDown");
            }
        }

        public string NotApplicable
        {
            get { return _notApplicable; }
            set
            {
                _notApplicable = value;
                OnPropertyChanged("NotApplicable");
            }
        }

        /// <summary>
        /// QuestionWarningVisibility and WarningVisibility are independent flags; setting one
        /// leaves the other unchanged.
        /// </summary>
        public bool QuestionWarningVisibility
        {
            get { return _questionWarningVisibility; }
            set
            {
                _questionWarningVisibility = value;
                OnPropertyChanged("QuestionWarningVisibility");
            }
        }

        public bool WarningVisibility
        {
            get { return _warningVisibility; }
            set
            {
                _warningVisibility = value;
                OnPropertyChanged("WarningVisibility");
            }
        }
    }
}
