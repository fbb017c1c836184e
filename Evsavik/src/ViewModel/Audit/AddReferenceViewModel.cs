/*
 * Builds the list of questions the current audit question can refer to, with a section picker. The
 * constructor stores the current question, all questions and the sections, then starts
 * InitializeData on a background task without awaiting it, so the bound properties fill in after
 * construction. LoadReferralQuestions sets up the first section. Choosing a section later runs
 * LoadSelectedSectionQuestions through the SelectedSection setter. Both leave out the current
 * question, append converted sub-questions, and mark a candidate checked when the current
 * question's comment reads "Refer to question: " plus that candidate's custom id.
 */
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.ViewModel.Audit
{
    public class AddReferenceViewModel : ViewModelBase
    {
        #region Private Variables

        private string _question;
        private string _questionNumber;
        private string _referredQuestion;
        private string _selectedSection;
        private bool _sectionsVisibility;
        private List<string> _sectionsList;
        /// <summary>
        /// Backing field for QuestionsList, the candidates the view shows for the chosen section.
        /// </summary>
        private List<QuestionModel> _referQuestions;
        /// <summary>
        /// Working list of the chosen section's questions before the current question is filtered
        /// out; it starts empty so it is not null until a query replaces it.
        /// </summary>
        private List<QuestionModel> _selectedSectionQuestions = new List<QuestionModel>();

        #endregion Private Variables

        #region Public Variables

        /// <summary>
        /// Every question passed to the constructor; when it is null, the queries over it throw and
        /// the load ends in the catch block with nothing listed.
        /// </summary>
        public List<QuestionModel> _questionsList;
        public List<SectionDto> _sections;
        /// <summary>
        /// The question a reference is being added for; its QuestionComment decides which candidate
        /// starts checked.
        /// </summary>
        public QuestionModel _currentQuestion;

        #endregion Public Variables

        #region Public Properties

        public string Question
        {
            get { return _question; }
            set { _question = value; OnPropertyChanged("Question"); }
        }

        public string QuestionNumber
        {
            get { return _questionNumber; }
            set { _questionNumber = value; OnPropertyChanged("QuestionNumber"); }
        }

        public string ReferredQuestion
        {
            get { return _referredQuestion; }
            set { _referredQuestion = value; OnPropertyChanged("ReferredQuestion"); }
        }

        public string SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                _selectedSection = value;
                OnPropertyChanged("SelectedSection");
                // Any non-blank value rebuilds the candidates for that section; null or whitespace
                // leaves the current list as it is.
                if (!string.IsNullOrWhiteSpace(SelectedSection))
                {
                    LoadSelectedSectionQuestions();
                }
            }
        }

        public bool SectionsVisibility
        {
            get { return _sectionsVisibility; }
            set
            {
                _sectionsVisibility = value;
                OnPropertyChanged("SectionsVisibility");
            }
        }

        public List<string> SectionsList
        {
            get { return _sectionsList; }
            set
            {
                _sectionsList = value;
                OnPropertyChanged("SectionsList");
            }
        }

        public List<QuestionModel> QuestionsList
        {
            get { return _referQuestions; }
            set
            {
                _referQuestions = value;
                OnPropertyChanged("QuestionsList");
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// questions and sections default to null; with no sections, every question becomes a
        /// candidate and the section picker is hidden.
        /// </summary>
        public AddReferenceViewModel(QuestionModel currentQuestion, List<QuestionModel> questions = null, List<SectionDto> sections = null)
        {
            try
            {
                LoggingManager.Enter("AddReferenceViewModel-Constructor");
                _questionsList = questions;
                _currentQuestion = currentQuestion;
                _sections = sections;
                // Not awaited, so the constructor returns before loading finishes; exceptions
                // inside are logged by InitializeData and do not reach the caller.
                Task.Run(() => InitializeData());
                LoggingManager.Exit("AddReferenceViewModel-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion Constructors

        #region Public Methods

        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("AddReferenceViewModel-InitializeData");
                await LoadReferralQuestions();
                LoggingManager.Exit("AddReferenceViewModel-InitializeData");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Fills the header and the section labels, selects the first section and builds its
        /// candidate list, marking the one the current comment already refers to.
        /// </summary>
        private async Task LoadReferralQuestions()
        {
            try
            {
                LoggingManager.Enter("LoadReferralQuestions");
                // The filtering below also reads _currentQuestion without a null test, so a null
                // current question ends the load in the catch once any candidate exists.
                if (_currentQuestion != null)
                {
                    QuestionNumber = _currentQuestion.Id;
                    Question = _currentQuestion.Question;
                }
                if (_sections != null && _sections.Count > 0)
                {
                    SectionsList = new List<string>();
                    // Distinct drops sections that compare equal under SectionDto's default
                    // equality before the labels are built.
                    _sections = _sections.Distinct().ToList();
                    foreach (var section in _sections)
                    {
                        // The label falls back to Name when Description is null; a section with a
                        // null Description and Name "General" is listed as "General".
                        SectionsList.Add(section.Description ?? section.Name);
                    }
                    // This setter already runs LoadSelectedSectionQuestions; the list built below
                    // then replaces the QuestionsList it produced.
                    SelectedSection = _sections[0].Description ?? _sections[0].Name;
                    // The label is matched against Description first, then Name, mirroring how
                    // labels were made; for the "General" section above, the Description search
                    // finds nothing and the Name search returns it.
                    var selectedSectionDetails = _sections.FirstOrDefault(x => x.Description == SelectedSection) ?? _sections.FirstOrDefault(x => x.Name == SelectedSection);
                    var selectedSectionId = selectedSectionDetails?.Id;
                    _selectedSectionQuestions = _questionsList.Where(x => x.SectionId == selectedSectionId).ToList();

                    var parentQuestionsList = _questionsList.Where(x => x.SectionId == selectedSectionId).ToList();
                    // Each parent's sub-questions are converted and appended, so they come after
                    // all parents of the section.
                    foreach (var question in parentQuestionsList)
                    {
                        if(question.SubQuestions.Any())
                        {
                            foreach(var subQuestion in question.SubQuestions)
                            {
                                var questionModel = ConvertQuestionDtoToSubQuestionModel(subQuestion);
                                _selectedSectionQuestions.Add(questionModel);
                            }
                        }
                    }

                }
                else
                {
                    // Without sections, every question is a candidate, parents only, with no
                    // sub-questions added.
                    _selectedSectionQuestions = _questionsList.ToList();
                }
                SectionsVisibility = _sections?.Any() ?? false;
                // With no candidates, QuestionsList keeps whatever value it already had.
                if (_selectedSectionQuestions != null && _selectedSectionQuestions.Count > 0)
                {
                    QuestionsList = new List<QuestionModel>();
                    var addedQuestions = new List<QuestionModel>();
                    foreach (var question in _selectedSectionQuestions)
                    {
                        // Connectivity is checked for each question: when online, the current
                        // question is recognised by QuestionInstanceId, and when offline by
                        // QuestionInstanceGuid.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (question.QuestionInstanceId != _currentQuestion.QuestionInstanceId)
                            {
                                // A current comment "Refer to question: Q12" checks only the
                                // candidate whose QuestionInstanceCustomId is "Q12"; every other
                                // candidate is unchecked.
                                if (_currentQuestion.QuestionComment != null && _currentQuestion.QuestionComment == "Refer to question: " + question.QuestionInstanceCustomId)
                                {
                                    question.CheckOrUncheckImage = "checkradio.png";
                                    // Stores the candidate's text; a later match overwrites it, so
                                    // the last checked candidate wins.
                                    ReferredQuestion = question.Question;
                                }
                                else
                                {
                                    question.CheckOrUncheckImage = "uncheckradio.png";
                                }
                                // Keeps only the first candidate with a given Id; later ones with
                                // the same Id are dropped.
                                if (addedQuestions.Where(x => x.Id == question.Id).FirstOrDefault() == null)
                                {
                                    addedQuestions.Add(question);
                                }
                            }
                        }
                        else
                        {
                            if (question.QuestionInstanceGuid != _currentQuestion.QuestionInstanceGuid)
                            {
                                if (_currentQuestion.QuestionComment != null && _currentQuestion.QuestionComment == "Refer to question: " + question.QuestionInstanceCustomId)
                                {
                                    question.CheckOrUncheckImage = "checkradio.png";
                                    ReferredQuestion = question.Question;
                                }
                                else
                                {
                                    question.CheckOrUncheckImage = "uncheckradio.png";
                                }
                                if (addedQuestions.Where(x => x.Id == question.Id).FirstOrDefault() == null)
                                {
                                    addedQuestions.Add(question);
                                }
                            }
                        }
                    }
                    // Assigned in one step, so the view gets a single change notification carrying
                    // the finished list.
                    QuestionsList = addedQuestions.Distinct().ToList();
                }
                LoggingManager.Exit("LoadReferralQuestions");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the candidates for a section picked through SelectedSection. Unlike the initial
        /// load, it ignores connectivity, identifies the current question by custom id or text,
        /// keeps repeated Ids, and stores a custom id rather than question text in
        /// ReferredQuestion.
        /// </summary>
        private void LoadSelectedSectionQuestions()
        {
            try
            {
                LoggingManager.Enter("LoadSelectedSectionQuestions");
                // Reads _sections without a null test; if it is null, this throws and the catch
                // logs it, leaving the list as it was.
                var selectedSectionDetails = _sections.FirstOrDefault(x => x.Description == SelectedSection) ?? _sections.FirstOrDefault(x => x.Name == SelectedSection);
                var selectedSectionId = selectedSectionDetails?.Id;
                _selectedSectionQuestions = _questionsList.Where(x => x.SectionId == selectedSectionId).ToList();                
                // Emptied for every section, so a section without questions shows none.
                QuestionsList = new List<QuestionModel>();
                if (_selectedSectionQuestions != null && _selectedSectionQuestions.Count > 0)
                {
                    foreach (var question in _selectedSectionQuestions)
                    {
                        bool hasSubQuestions = question.SubQuestions.Any();
                        // && binds tighter than ||, so a question is kept if its custom id differs
                        // from the current one, or if the current custom id is blank and the texts
                        // differ. With the current id "Q3", a candidate "Q3" is skipped. With a
                        // blank current id, a candidate with the same blank id is skipped only
                        // when its text matches.
                        if (question.QuestionInstanceCustomId != _currentQuestion.QuestionInstanceCustomId || string.IsNullOrWhiteSpace(_currentQuestion.QuestionInstanceCustomId) && question.Question != _currentQuestion.Question) // if we are on add reference page we will not load current question in the reference list
                        {
                            if (_currentQuestion.QuestionComment != null && _currentQuestion.QuestionComment == "Refer to question: " + question.QuestionInstanceCustomId)
                            {
                                question.CheckOrUncheckImage = "checkradio.png";
                                ReferredQuestion = question.QuestionInstanceCustomId;
                            }
                            else
                            {
                                question.CheckOrUncheckImage = "uncheckradio.png";
                            }
                            QuestionsList.Add(question);
                        }
                        // Sub-questions are tested on their own, so they are listed even when
                        // their parent was skipped as the current question.
                        if (hasSubQuestions)
                        {
                            foreach (var subQuestion in question.SubQuestions)
                            {
                                if (subQuestion.QuestionInstanceCustomId != _currentQuestion.QuestionInstanceCustomId || string.IsNullOrWhiteSpace(_currentQuestion.QuestionInstanceCustomId) && subQuestion.Question != _currentQuestion.Question) // if we are on add reference page we will not load current question in the reference list
                                {
                                    var subQuestionModel = ConvertQuestionDtoToSubQuestionModel(subQuestion);
                                    QuestionsList.Add(subQuestionModel);
                                }
                            }
                        }
                    }
                }
                LoggingManager.Exit("LoadSelectedSectionQuestions");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Marks the DTO itself with the radio image, then copies its fields into a new
        /// QuestionModel whose Id is "ID: " plus the custom id ("Q7" gives "ID: Q7") and whose
        /// QuestionInstanceId is the DTO's Id. On any exception it logs and returns null.
        /// </summary>
        private QuestionModel ConvertQuestionDtoToSubQuestionModel(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            try
            {
                if (_currentQuestion.QuestionComment != null && _currentQuestion.QuestionComment == "Refer to question: " + questionInstanceDetailsDto.QuestionInstanceCustomId)
                {
                    questionInstanceDetailsDto.CheckOrUncheckImage = "checkradio.png";
                    // Here ReferredQuestion receives the custom id, not the question text.
                    ReferredQuestion = questionInstanceDetailsDto.QuestionInstanceCustomId;
                }
                else
                {
                    questionInstanceDetailsDto.CheckOrUncheckImage = "uncheckradio.png";
                }
                return new QuestionModel
                {
                    Id = "ID: " + questionInstanceDetailsDto.QuestionInstanceCustomId,
                    QuestionInstanceId = questionInstanceDetailsDto.Id,
                    AnswerTypeDescription = questionInstanceDetailsDto.AnswerTypeDescription,
                    QuestionInstanceCustomId = questionInstanceDetailsDto.QuestionInstanceCustomId,
                    AuditInstanceId = questionInstanceDetailsDto.AuditInstanceId,
                    QuestionTypeId = questionInstanceDetailsDto.QuestionTypeId,
                    AnswerType = questionInstanceDetailsDto.AnswerType,
                    QuestionHeading = questionInstanceDetailsDto.QuestionHeading,
                    DefinitionOrTerms = questionInstanceDetailsDto.DefinitionOrTerms,
                    Answers = questionInstanceDetailsDto.Answers,
                    Question = questionInstanceDetailsDto.Question,
                    IsAnswerRequired = questionInstanceDetailsDto.IsAnswerRequired,
                    QuestionInstanceStatusId = questionInstanceDetailsDto.QuestionInstanceStatusId,
                    QuestionInstanceStatusDescription = questionInstanceDetailsDto.QuestionInstanceStatusDescription,
                    ParentId = questionInstanceDetailsDto.ParentId,
                    HasComment = questionInstanceDetailsDto.HasComment,
                    QuestionComment = questionInstanceDetailsDto.QuestionComment,
                    SubQuestions = questionInstanceDetailsDto.SubQuestions,
                    SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers,
                    AuditInstanceGuid = questionInstanceDetailsDto.AuditInstanceGuid,
                    QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                    ParentQuestionInstanceGuid = questionInstanceDetailsDto.ParentQuestionInstanceGuid,
                    AnswerScores = questionInstanceDetailsDto.AnswerScores,
                    CheckOrUncheckImage = questionInstanceDetailsDto.CheckOrUncheckImage
                };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        #endregion Private Methods
    }
}
