using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Controls.GenericAuditControls;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    /// <summary>
    /// The questions tab of an audit (CustomTabbedPageView): the selected folder and section, and
    /// one answer control per question of the section. It registers itself in ApplicationContext,
    /// where the audit's view model and the answer controls reach it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditQuestionsView : ContentView
    {
        #region Fields

        private readonly INavigation _navigation;
        private string _selectedSectionName;
        private string _selectedFolder;
        private readonly Dictionary<QuestionModel, View> _questionControls = new Dictionary<QuestionModel, View>();

        #endregion

        #region Constructor

        /// <summary>
        /// The view model is the one the tabbed page built for this audit (held in
        /// ApplicationContext); title, auditInstance, genericAuditsModel, homeId and
        /// residentButtonVisibility are the ones it was built with.
        /// </summary>
        public AuditQuestionsView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter(nameof(AuditQuestionsView) + "-Constructor", nameof(AuditQuestionsView));
                InitializeComponent();
                _navigation = navigation;
                ApplicationContext.AuditQuestionsView = this;
                BindingContext = ApplicationContext.GenericAuditViewModelViewModel;

                // The view model starts loading in its constructor, so the questions may already
                // be there when this view is built.
                var viewModel = ApplicationContext.GenericAuditViewModelViewModel;
                if (viewModel != null)
                {
                    // The view model fills and opens the time period pop-up of this tab.
                    viewModel.EditTimePeriodPopupControl = TimePeriodPopup;
                    SelectedFolder = viewModel.SelectedFolderName;
                    SelectedSectionName = viewModel.SelectedSection;
                    if (viewModel.QuestionsList != null && viewModel.QuestionsList.Count > 0)
                    {
                        LoadAllQuestionsToUIFromViewModel(viewModel.QuestionsList, false, false);
                    }
                }
                LoggingManager.Exit(nameof(AuditQuestionsView) + "-Constructor", nameof(AuditQuestionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Name of the section whose questions are shown.
        /// </summary>
        public string SelectedSectionName
        {
            get
            {
                return _selectedSectionName;
            }
            set
            {
                _selectedSectionName = value;
                OnPropertyChanged(nameof(SelectedSectionName));
                Device.BeginInvokeOnMainThread(() => SelectedSectionLabel.Text = value);
            }
        }

        /// <summary>
        /// Name of the folder whose sections are listed.
        /// </summary>
        public string SelectedFolder
        {
            get
            {
                return _selectedFolder;
            }
            set
            {
                _selectedFolder = value;
                OnPropertyChanged(nameof(SelectedFolder));
                Device.BeginInvokeOnMainThread(() => SelectedFolderLabel.Text = value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the given questions, one answer control each, in list order. With isEmptySection
        /// the section has no questions and the list is cleared. A sub-question shows when it is
        /// marked as shown (IsMainQuestionquestion), or always with showAllSubQuestions.
        /// </summary>
        public void LoadAllQuestionsToUIFromViewModel(List<QuestionModel> questions, bool isEmptySection, bool showAllSubQuestions)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    LoggingManager.Enter(nameof(LoadAllQuestionsToUIFromViewModel), nameof(AuditQuestionsView));
                    QuestionsStack.Children.Clear();
                    _questionControls.Clear();
                    if (!isEmptySection && questions != null)
                    {
                        foreach (var question in questions)
                        {
                            var control = CreateQuestionControl(question, _navigation);
                            if (control == null)
                            {
                                continue;
                            }
                            // The sub-questions of a multi-answer question are its answers, so
                            // they always show; others show once the parent's stored answer asks
                            // for them.
                            if (question.ParentId.HasValue && (showAllSubQuestions || questions.Any(x => x.QuestionInstanceId == question.ParentId.Value && (x.MultiAnswerTypeQuestionVisibility || x.ShouldSubQuestionShow))))
                            {
                                question.IsMainQuestionquestion = true;
                            }
                            _questionControls[question] = control;
                            QuestionsStack.Children.Add(control);
                        }
                    }
                    NoQuestionsStack.IsVisible = QuestionsStack.Children.Count == 0;
                    QuestionsScrollView.ScrollToAsync(0, 0, false);
                    LoggingManager.Exit(nameof(LoadAllQuestionsToUIFromViewModel), nameof(AuditQuestionsView));
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            });
        }

        /// <summary>
        /// Shows (isVisible) or hides the controls of the given sub-questions. A shown
        /// sub-question that has no control yet gets one after its parent's last shown child.
        /// </summary>
        public void ModifyUI(List<QuestionModel> subQuestions, bool isVisible)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    LoggingManager.Enter(nameof(ModifyUI), nameof(AuditQuestionsView));
                    if (subQuestions == null)
                    {
                        return;
                    }
                    foreach (var subQuestion in subQuestions)
                    {
                        subQuestion.IsMainQuestionquestion = isVisible;
                        if (_questionControls.TryGetValue(subQuestion, out var existingControl))
                        {
                            existingControl.IsVisible = isVisible;
                        }
                        else if (isVisible)
                        {
                            var control = CreateQuestionControl(subQuestion, _navigation);
                            if (control == null)
                            {
                                continue;
                            }
                            var parent = _questionControls.Keys.FirstOrDefault(x =>
                                (subQuestion.ParentId.HasValue && x.QuestionInstanceId == subQuestion.ParentId.Value)
                                || (!string.IsNullOrWhiteSpace(subQuestion.ParentQuestionInstanceGuid) && x.QuestionInstanceGuid == subQuestion.ParentQuestionInstanceGuid));
                            var index = QuestionsStack.Children.Count;
                            if (parent != null)
                            {
                                index = QuestionsStack.Children.IndexOf(_questionControls[parent]) + 1;
                                while (index < QuestionsStack.Children.Count
                                    && _questionControls.Any(x => x.Value == QuestionsStack.Children[index] && x.Key != parent
                                        && (x.Key.ParentId == subQuestion.ParentId && subQuestion.ParentId.HasValue
                                            || x.Key.ParentQuestionInstanceGuid == subQuestion.ParentQuestionInstanceGuid && !string.IsNullOrWhiteSpace(subQuestion.ParentQuestionInstanceGuid))))
                                {
                                    index++;
                                }
                            }
                            _questionControls[subQuestion] = control;
                            QuestionsStack.Children.Insert(index, control);
                        }
                    }
                    NoQuestionsStack.IsVisible = QuestionsStack.Children.Count == 0;
                    LoggingManager.Exit(nameof(ModifyUI), nameof(AuditQuestionsView));
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            });
        }

        /// <summary>
        /// The answer control for a question's answer type; null for a type that has none.
        /// </summary>
        public static View CreateQuestionControl(QuestionModel question, INavigation navigation)
        {
            var answerType = (question?.AnswerType ?? string.Empty).ToLower();
            if (answerType == "Compliant".ToLower())
            {
                return new CompliantTypeControl(question, navigation);
            }
            if (answerType == "pcCompliance".ToLower())
            {
                return new MetTypeControl(question, navigation);
            }
            if (answerType == "RadioRAG".ToLower())
            {
                return new AmberTypeControl(question, navigation);
            }
            if (answerType == "MultiAnswer".ToLower())
            {
                return new MultiAnswerTypeControl(question, navigation);
            }
            if (answerType == "numericInput".ToLower())
            {
                return new NumerictypeControl(question, navigation);
            }
            if (answerType == "Text".ToLower() || answerType == "TextEditor".ToLower())
            {
                return new TextTypeControl(question, navigation);
            }
            if (answerType == "DateTime".ToLower() || answerType == "Date".ToLower())
            {
                return new DateTimeTypeControl(question, navigation);
            }
            if (answerType == "timePicker".ToLower())
            {
                return new TimeTypeControl(question, navigation);
            }
            if (answerType == "AbuseSuspects".ToLower()
                || answerType == "AbuseCategory".ToLower()
                || answerType == "LocalAuthority".ToLower()
                || answerType == "Dropdown".ToLower())
            {
                return new AbuseTypeControl(question, navigation);
            }
            LoggingManager.Debug("No answer control for answer type " + question?.AnswerType);
            return null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Opens the chosen section's questions and remembers the section for the next visit.
        /// </summary>
        private async void OnSectionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModel = ApplicationContext.GenericAuditViewModelViewModel;
            try
            {
                LoggingManager.Enter(nameof(OnSectionSelected), nameof(AuditQuestionsView));
                if (((ListView)sender).SelectedItem is GenericAuditSectionModel selectedSection && viewModel != null)
                {
                    viewModel.BusyCounter = 1;
                    ApplicationContext.selectedSection = selectedSection;
                    await viewModel.LoadAllSectionQuestions(selectedSection.Id, selectedSection);
                    ((ListView)sender).SelectedItem = null;
                }
                LoggingManager.Exit(nameof(OnSectionSelected), nameof(AuditQuestionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                if (viewModel != null)
                {
                    viewModel.BusyCounter = 0;
                }
            }
        }

        /// <summary>
        /// Lets the user pick another folder (the view model's folder list) and loads its
        /// sections.
        /// </summary>
        private async void OnChangeFolderClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnChangeFolderClicked), nameof(AuditQuestionsView));
                var viewModel = ApplicationContext.GenericAuditViewModelViewModel;
                if (viewModel != null && viewModel.FilterFoldersCommand != null)
                {
                    var previousFolder = viewModel.SelectedAuditSectionFolder;
                    await viewModel.FilterFoldersCommand.ExecuteAsync();
                    if (viewModel.SelectedAuditSectionFolder != null && viewModel.SelectedAuditSectionFolder != previousFolder)
                    {
                        ApplicationContext.SelectedAuditSectionFolder = viewModel.SelectedAuditSectionFolder;
                        viewModel.LoadSelectedFolderDetailsToUI(true);
                    }
                }
                LoggingManager.Exit(nameof(OnChangeFolderClicked), nameof(AuditQuestionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
