/*
 * Drives the severity step of the incident form. InitializeData groups the level descriptions from
 * the base data into High, Medium and Low. When a LevelView is already attached, InitializeData
 * also asks it to mark the level stored on the form, passing false. The three level commands
 * forward to that view with true. SaveLevelSeverityToServer writes the chosen level as text and
 * saves the form, while the submit handler only checks that a level is stored and moves on without
 * saving.
 */
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Views.IncidentBoard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// Level step of the incident form: the severity (3 high, 2 medium, 1 low, as LevelView passes
    /// them) with the descriptions of each level. The step saves the form and opens the submit
    /// step.
    /// </summary>
    public class LevelViewModel : ValvodexIncidentFormViewModelBase
    {
        #region Member variables
        /// <summary>
        /// Navigation of the hosting page; the submit page is pushed onto it.
        /// </summary>
        private readonly INavigation _navigation;
        private readonly string _currentPage = "LevelViewModel";
        private bool _instructionsVisibility;
        private List<LevelOfIncidentDescriptionModel> _levelDescriptionsList;
        #endregion Member variables

        #region Constructor
        /// <summary>
        /// Parameters come form model first and navigation second, the reverse of
        /// IncidentTypeViewModel's constructor.
        /// </summary>
        public LevelViewModel(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("LevelViewModel-Constructor", _currentPage);
                _navigation = navigation;
                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;
                HighLevelCommand = new RelayCommand(HighLevelCommandHandler);
                MediumLevelCommand = new RelayCommand(MediumLevelCommandHandler);
                LowLevelCommand = new RelayCommand(LowLevelCommandHandler);
                GoToSubmitCommand = new RelayCommand(GoToSubmitCommandHandler);
                // Runs on a thread-pool thread and is not awaited, so the constructor returns at
                // once; levelView, which the view assigns afterwards, may still be null when
                // InitializeData reaches the stored level.
                Task.Run(InitializeData);
                LoggingManager.Exit("LevelViewModel-Constructor", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Set by LevelView after the view model is built; the level buttons are coloured through
        /// it.
        /// </summary>
        public LevelView levelView { get; set; }

        public bool InstructionsVisibility
        {
            get { return _instructionsVisibility; }
            set
            {
                _instructionsVisibility = value;
                OnPropertyChanged(nameof(InstructionsVisibility));
            }
        }

        /// <summary>
        /// One group a level, holding the descriptions whose TypeOfSeverity is the level's code.
        /// </summary>
        public List<LevelOfIncidentDescriptionModel> LevelDescriptionsList
        {
            get { return _levelDescriptionsList; }
            set
            {
                _levelDescriptionsList = value;
                OnPropertyChanged(nameof(LevelDescriptionsList));
            }
        }

        public RelayCommand HighLevelCommand { get; set; }
        public RelayCommand MediumLevelCommand { get; set; }
        public RelayCommand LowLevelCommand { get; set; }
        public RelayCommand GoToSubmitCommand { get; set; }
        #endregion Public Properties

        #region Public Methods
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("LevelViewModel-InitializeData", _currentPage);
                BusyCounter = 1;
                // Fills IncidentFormBaseData; with no base data the descriptions fall back to an
                // empty list, which still yields three empty groups.
                await LoadValvodexBaseDataFromLocal();
                var descriptions = IncidentFormBaseData?.levelOfIncidentDescription ?? new List<LevelOfIncidentDescriptionDto>();
                var levels = new List<LevelOfIncidentDescriptionModel>();
                // High, Medium, Low is the order the groups are listed in; the codes 3, 2 and 1
                // are the TypeOfSeverity values each group collects.
                levels.Add(CreateLevelGroup(3, "High", descriptions));
                levels.Add(CreateLevelGroup(2, "Medium", descriptions));
                levels.Add(CreateLevelGroup(1, "Low", descriptions));
                LevelDescriptionsList = levels;

                // The level already stored on the form is shown without saving it again.
                if (ValvodexIncidentAccidentModel != null && levelView != null)
                {
                    // Compares the stored text, so only "3", "2" or "1" mark a level; any other
                    // value, null included, leaves no level marked.
                    switch (ValvodexIncidentAccidentModel.LevelOfIncident)
                    {
                        case "3":
                            levelView.OnHighClicked(false);
                            break;
                        case "2":
                            levelView.OnMediumLevelClicked(false);
                            break;
                        case "1":
                            levelView.OnLowLevelClicked(false);
                            break;
                    }
                }
                BusyCounter = 0;
                LoggingManager.Exit("LevelViewModel-InitializeData", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the chosen severity on the form and saves the form (to the server when online,
        /// and locally).
        /// </summary>
        public async void SaveLevelSeverityToServer(int severity)
        {
            try
            {
                LoggingManager.Enter("SaveLevelSeverityToServer", _currentPage);
                BusyCounter = 1;
                // Stored as text: severity 2 becomes "2", the form that InitializeData's switch
                // and the submit check read back.
                ValvodexIncidentAccidentModel.LevelOfIncident = severity.ToString();
                await SaveValvodexIncidentAccident(false);
                BusyCounter = 0;
                LoggingManager.Exit("SaveLevelSeverityToServer", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Keeps the descriptions whose TypeOfSeverity equals the level code and that are not
        /// deleted, with a null IsDeleted counting as not deleted. Example: severities 3, 3 (one
        /// deleted) and 1 give High one item, Medium none and Low one. The same filtered list is
        /// both added to the group and kept in LevelOfIncidentDescriptionDtos.
        /// </summary>
        private LevelOfIncidentDescriptionModel CreateLevelGroup(int levelId, string levelName, List<LevelOfIncidentDescriptionDto> descriptions)
        {
            var levelGroup = new LevelOfIncidentDescriptionModel() { LevelId = levelId, LevelName = levelName };
            var levelDescriptions = descriptions.Where(x => x.TypeOfSeverity == levelId && x.IsDeleted != true).ToList();
            levelGroup.AddRange(levelDescriptions);
            levelGroup.LevelOfIncidentDescriptionDtos = levelDescriptions;
            return levelGroup;
        }

        /// <summary>
        /// The three level handlers do nothing while levelView is null, and pass true where
        /// InitializeData passes false for the stored level.
        /// </summary>
        private void HighLevelCommandHandler()
        {
            try
            {
                levelView?.OnHighClicked(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void MediumLevelCommandHandler()
        {
            try
            {
                levelView?.OnMediumLevelClicked(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void LowLevelCommandHandler()
        {
            try
            {
                levelView?.OnLowLevelClicked(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// No save happens on this tap; the submit page receives the model as it stands.
        /// </summary>
        private async void GoToSubmitCommandHandler()
        {
            try
            {
                LoggingManager.Enter("GoToSubmitCommandHandler", _currentPage);
                // A null model, or blank or whitespace level text, counts as no level chosen.
                if (string.IsNullOrWhiteSpace(ValvodexIncidentAccidentModel?.LevelOfIncident))
                {
                    await Helper.InformUser("Select level of incident");
                    return;
                }
                BusyCounter = 1;
                await Helper.NavigateToAsync(new SubmitIncidentFormView(ValvodexIncidentAccidentModel), _navigation);
                BusyCounter = 0;
                LoggingManager.Exit("GoToSubmitCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        #endregion Private Methods
    }
}
