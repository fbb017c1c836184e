/*
 * Drives the incident-type step of the incident form. The constructor seeds a grade placeholder,
 * creates the one command and starts InitializeData. InitializeData fills seven picker lists from
 * IncidentFormBaseData and selects the ids the form model already holds. Setting
 * SelectedIncidentType recomputes six visibility flags through SetSubTypeVisibilities. Those flags
 * decide both which sub-type the continue handler demands and which sub-type ids it writes back.
 * The handler validates, writes the ids onto the same form model, saves it and navigates only
 * after the save returns.
 */
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Helpers.Enums;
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
    /// Second step of the incident form: the type of incident and, for the types that have one,
    /// its sub-type (grade of a pressure sore, medication, financial, environmental, fall or abuse
    /// type). The step saves the form and opens the people involved.
    /// </summary>
    public class IncidentTypeViewModel : ValvodexIncidentFormViewModelBase
    {
        #region Member variables
        /// <summary>
        /// Navigation stack of the hosting page; the continue handler pushes the people involved
        /// page onto it.
        /// </summary>
        private readonly INavigation _navigation;
        /// <summary>
        /// Tag passed with the Enter and Exit log calls of this class.
        /// </summary>
        private readonly string _currentPage = "IncidentTypeViewModel";
        /// <summary>
        /// Each list feeds a picker and each Selected field holds that picker's choice; in this
        /// class the lists are replaced as whole objects in InitializeData, never edited in place.
        /// </summary>
        private List<IncidentTypesModel> _incidentTypesList;
        private IncidentTypesModel _selectedIncidentType;
        private List<PressureSourceModel> _gradesList;
        private PressureSourceModel _selectedPressureSourceType;
        private List<MedicationModel> _medicationTypesList;
        private MedicationModel _selectedMedicationType;
        private List<AbuseTypeDto> _abuseTypesList;
        private AbuseTypeDto _selectedAbuseType;
        private List<FinancialIncidentTypeDto> _financialTypesList;
        private FinancialIncidentTypeDto _selectedFinancialType;
        private List<EnvironmentalIncidentTypeDto> _environmentalTypesList;
        private EnvironmentalIncidentTypeDto _selectedEnvironmentalType;
        private List<FallTypeDto> _fallTypesList;
        private FallTypeDto _selectedFallType;
        /// <summary>
        /// Visibility flags, one per sub-type picker; in this class only SetSubTypeVisibilities
        /// writes them, and the handler reads them to decide what to check and what to keep.
        /// </summary>
        private bool _gradeVisibility;
        private bool _medicationTypeVisibility;
        private bool _abuseTypeVisibility;
        private bool _financialTypeVisibility;
        private bool _environmentalTypeVisibility;
        private bool _fallTypeVisibility;
        #endregion Member variables

        #region Constructor
        /// <summary>
        /// Takes the form model that moves from step to step; this step writes its chosen ids back
        /// onto that same object and hands it on.
        /// </summary>
        public IncidentTypeViewModel(INavigation navigation, ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            // A failure here is logged and swallowed, so the view model can end up without its
            // command or without a started data load.
            try
            {
                LoggingManager.Enter("IncidentTypeViewModel-Constructor", _currentPage);
                _navigation = navigation;
                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;
                // The page reads the grade's Id as soon as the view model is built, before the
                // lists are loaded, so it starts as the grade stored on the form (0 for none).
                SelectedPressureSourceType = new PressureSourceModel() { Id = valvodexIncidentAccidentModel?.Grade ?? 0 };
                // Created before the data load starts, so the button already works while the lists
                // are empty; the handler then refuses to go on until a type is picked.
                GoToPeopleInvolvedCommand = new RelayCommand(GoToPeopleInvolvedCommandHandler);
                // Started on the page's (main) thread, so the lists and the selections that the
                // pickers bind two ways are set there, not while the page applies its bindings.
                _ = InitializeData();
                LoggingManager.Exit("IncidentTypeViewModel-Constructor", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Active incident types only, sorted by their TypeOfIncident text.
        /// </summary>
        public List<IncidentTypesModel> IncidentTypesList
        {
            get { return _incidentTypesList; }
            set
            {
                _incidentTypesList = value;
                OnPropertyChanged(nameof(IncidentTypesList));
            }
        }

        /// <summary>
        /// Setting the type, including to null, re-evaluates at once which sub-type picker is
        /// shown; earlier sub-type choices stay in their fields but are not saved once their picker
        /// is hidden.
        /// </summary>
        public IncidentTypesModel SelectedIncidentType
        {
            get { return _selectedIncidentType; }
            set
            {
                _selectedIncidentType = value;
                OnPropertyChanged(nameof(SelectedIncidentType));
                // Kept in the setter because InitializeData restores the stored type through this
                // property, which is how a reopened form gets its sub-type picker back.
                SetSubTypeVisibilities();
            }
        }

        public List<PressureSourceModel> GradesList
        {
            get { return _gradesList; }
            set
            {
                _gradesList = value;
                OnPropertyChanged(nameof(GradesList));
            }
        }

        /// <summary>
        /// Starts as the constructor's placeholder that carries the stored grade id, until
        /// InitializeData swaps in the matching GradesList item.
        /// </summary>
        public PressureSourceModel SelectedPressureSourceType
        {
            get { return _selectedPressureSourceType; }
            set
            {
                _selectedPressureSourceType = value;
                OnPropertyChanged(nameof(SelectedPressureSourceType));
            }
        }

        public List<MedicationModel> MedicationTypesList
        {
            get { return _medicationTypesList; }
            set
            {
                _medicationTypesList = value;
                OnPropertyChanged(nameof(MedicationTypesList));
            }
        }

        public MedicationModel SelectedMedicationType
        {
            get { return _selectedMedicationType; }
            set
            {
                _selectedMedicationType = value;
                OnPropertyChanged(nameof(SelectedMedicationType));
            }
        }

        public List<AbuseTypeDto> AbuseTypesList
        {
            get { return _abuseTypesList; }
            set
            {
                _abuseTypesList = value;
                OnPropertyChanged(nameof(AbuseTypesList));
            }
        }

        public AbuseTypeDto SelectedAbuseType
        {
            get { return _selectedAbuseType; }
            set
            {
                _selectedAbuseType = value;
                OnPropertyChanged(nameof(SelectedAbuseType));
            }
        }

        public List<FinancialIncidentTypeDto> FinancialTypesList
        {
            get { return _financialTypesList; }
            set
            {
                _financialTypesList = value;
                OnPropertyChanged(nameof(FinancialTypesList));
            }
        }

        public FinancialIncidentTypeDto SelectedFinancialType
        {
            get { return _selectedFinancialType; }
            set
            {
                _selectedFinancialType = value;
                OnPropertyChanged(nameof(SelectedFinancialType));
            }
        }

        public List<EnvironmentalIncidentTypeDto> EnvironmentalTypesList
        {
            get { return _environmentalTypesList; }
            set
            {
                _environmentalTypesList = value;
                OnPropertyChanged(nameof(EnvironmentalTypesList));
            }
        }

        public EnvironmentalIncidentTypeDto SelectedEnvironmentalType
        {
            get { return _selectedEnvironmentalType; }
            set
            {
                _selectedEnvironmentalType = value;
                OnPropertyChanged(nameof(SelectedEnvironmentalType));
            }
        }

        public List<FallTypeDto> FallTypesList
        {
            get { return _fallTypesList; }
            set
            {
                _fallTypesList = value;
                OnPropertyChanged(nameof(FallTypesList));
            }
        }

        public FallTypeDto SelectedFallType
        {
            get { return _selectedFallType; }
            set
            {
                _selectedFallType = value;
                OnPropertyChanged(nameof(SelectedFallType));
            }
        }

        /// <summary>
        /// True for the two pressure types; both the grade check and the grade id written back
        /// depend on it.
        /// </summary>
        public bool GradeVisibility
        {
            get { return _gradeVisibility; }
            set
            {
                _gradeVisibility = value;
                OnPropertyChanged(nameof(GradeVisibility));
            }
        }

        public bool MedicationTypeVisibility
        {
            get { return _medicationTypeVisibility; }
            set
            {
                _medicationTypeVisibility = value;
                OnPropertyChanged(nameof(MedicationTypeVisibility));
            }
        }

        public bool AbuseTypeVisibility
        {
            get { return _abuseTypeVisibility; }
            set
            {
                _abuseTypeVisibility = value;
                OnPropertyChanged(nameof(AbuseTypeVisibility));
            }
        }

        public bool FinancialTypeVisibility
        {
            get { return _financialTypeVisibility; }
            set
            {
                _financialTypeVisibility = value;
                OnPropertyChanged(nameof(FinancialTypeVisibility));
            }
        }

        public bool EnvironmentalTypeVisibility
        {
            get { return _environmentalTypeVisibility; }
            set
            {
                _environmentalTypeVisibility = value;
                OnPropertyChanged(nameof(EnvironmentalTypeVisibility));
            }
        }

        public bool FallTypeVisibility
        {
            get { return _fallTypeVisibility; }
            set
            {
                _fallTypeVisibility = value;
                OnPropertyChanged(nameof(FallTypeVisibility));
            }
        }

        public RelayCommand GoToPeopleInvolvedCommand { get; set; }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Fills the lists from the stored base data (the details step has refreshed it) and
        /// selects what the form already holds.
        /// </summary>
        public override async Task InitializeData()
        {
            // BusyCounter goes to 1 for the whole load and back to 0 on success or in the catch,
            // so a failed load does not leave the page busy.
            try
            {
                LoggingManager.Enter("IncidentTypeViewModel-InitializeData", _currentPage);
                BusyCounter = 1;
                // Fills IncidentFormBaseData; when it stays null the lists keep their earlier
                // values (null on first load) and the selections below resolve to null through the
                // ?. lookups.
                await LoadValvodexBaseDataFromLocal();
                if (IncidentFormBaseData != null)
                {
                    // A null source collection becomes an empty list, so a missing section gives
                    // an empty picker rather than an exception; e.g. types B (active), C
                    // (inactive), A (active) give the list A, B.
                    IncidentTypesList = (IncidentFormBaseData.incidentTypes ?? new List<IncidentTypeDto>())
                        .Where(x => x.Active)
                        .Select(x => new IncidentTypesModel() { Id = x.Id, TypeOfIncident = x.TypeOfIncident, Active = x.Active, LookupKey = x.LookupKey })
                        .OrderBy(x => x.TypeOfIncident).ToList();
                    // Name repeats the grade text here and the medication text below, so both
                    // models carry their label under Name as well.
                    GradesList = (IncidentFormBaseData.gradeTypes ?? new List<GradeTypeDto>())
                        .Select(x => new PressureSourceModel() { Id = x.Id, Grade = x.Grade, LookupKey = x.LookupKey, Name = x.Grade }).ToList();
                    MedicationTypesList = (IncidentFormBaseData.medicationIncidentType ?? new List<MedicationIncidentTypeDto>())
                        .Select(x => new MedicationModel() { Id = x.Id, MedicationType = x.MedicationType, LookupKey = x.LookupKey, Name = x.MedicationType }).ToList();
                    AbuseTypesList = IncidentFormBaseData.abuseTypes ?? new List<AbuseTypeDto>();
                    FinancialTypesList = IncidentFormBaseData.financialIncidentType ?? new List<FinancialIncidentTypeDto>();
                    EnvironmentalTypesList = IncidentFormBaseData.environmentalIncidentType ?? new List<EnvironmentalIncidentTypeDto>();
                    // Fall types are filtered on Active like the incident types; the abuse,
                    // financial and environmental lists above are taken whole.
                    FallTypesList = (IncidentFormBaseData.FallTypes ?? new List<FallTypeDto>()).Where(x => x.Active).ToList();
                }

                // Selections are matched by id against the freshly built lists, so a stored id
                // that is inactive or absent leaves its picker empty; e.g. a form whose incident
                // type has since become inactive reopens with no type and the handler asks for one
                // again.
                if (ValvodexIncidentAccidentModel != null)
                {
                    // Assigned first, since its setter turns on the matching sub-type picker
                    // before the sub-type values are restored.
                    SelectedIncidentType = IncidentTypesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.TypeOfIncident);
                    // Replaced only when found: a stored grade id missing from GradesList stays in
                    // the placeholder, whose non-zero Id then passes the grade check and is
                    // written back unchanged.
                    var grade = GradesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.Grade);
                    if (grade != null)
                    {
                        SelectedPressureSourceType = grade;
                    }
                    SelectedMedicationType = MedicationTypesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.MedicationTypeOfIncident);
                    SelectedAbuseType = AbuseTypesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.TypeOfAbuse);
                    SelectedFinancialType = FinancialTypesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.FinancialIncidentType);
                    SelectedEnvironmentalType = EnvironmentalTypesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.EnvironmentalIncidentType);
                    SelectedFallType = FallTypesList?.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.TypeOfFall);
                }
                BusyCounter = 0;
                LoggingManager.Exit("IncidentTypeViewModel-InitializeData", _currentPage);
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
        /// Shows the sub-type picker that belongs to the chosen type; the type ids are those of
        /// Enumerators.IncidentTypesEnum.
        /// </summary>
        private void SetSubTypeVisibilities()
        {
            // A null type is treated as id 0, e.g. after the picker is cleared, so the comparisons
            // never dereference null.
            int typeId = SelectedIncidentType?.Id ?? 0;
            // Two type ids share the grade picker; each of the other flags answers to a single
            // type id.
            GradeVisibility = typeId == (int)Enumerators.IncidentTypesEnum.PressureSore || typeId == (int)Enumerators.IncidentTypesEnum.PressureUlcer;
            MedicationTypeVisibility = typeId == (int)Enumerators.IncidentTypesEnum.Medication;
            AbuseTypeVisibility = typeId == (int)Enumerators.IncidentTypesEnum.AltercationOrAbuse;
            FinancialTypeVisibility = typeId == (int)Enumerators.IncidentTypesEnum.Financial;
            EnvironmentalTypeVisibility = typeId == (int)Enumerators.IncidentTypesEnum.Environmental;
            FallTypeVisibility = typeId == (int)Enumerators.IncidentTypesEnum.Fall;
        }

        /// <summary>
        /// Nothing awaits this handler, so its try block is the only place its errors are caught
        /// and logged.
        /// </summary>
        private async void GoToPeopleInvolvedCommandHandler()
        {
            try
            {
                LoggingManager.Enter("GoToPeopleInvolvedCommandHandler", _currentPage);
                // Checks run in a fixed order and stop at the first failure with a single message;
                // only the visible sub-type is checked, and nothing is written or saved until
                // every check passes.
                if (SelectedIncidentType == null)
                {
                    await Helper.InformUser("Select type of incident");
                    return;
                }
                else if (GradeVisibility && (SelectedPressureSourceType == null || SelectedPressureSourceType.Id == 0))
                {
                    // Id 0 is refused as well as null because the constructor's placeholder
                    // carries Id 0 when the form had no grade.
                    await Helper.InformUser("Select a grade");
                    return;
                }
                else if (MedicationTypeVisibility && SelectedMedicationType == null)
                {
                    await Helper.InformUser("Select type of medication incident");
                    return;
                }
                else if (AbuseTypeVisibility && SelectedAbuseType == null)
                {
                    await Helper.InformUser("Select type of abuse");
                    return;
                }
                else if (FinancialTypeVisibility && SelectedFinancialType == null)
                {
                    await Helper.InformUser("Select type of financial incident");
                    return;
                }
                else if (EnvironmentalTypeVisibility && SelectedEnvironmentalType == null)
                {
                    await Helper.InformUser("Select type of environmental incident");
                    return;
                }
                else if (FallTypeVisibility && SelectedFallType == null)
                {
                    await Helper.InformUser("Select type of fall");
                    return;
                }

                // Stays busy until navigation returns; the catch clears it if the save or the
                // navigation throws.
                BusyCounter = 1;
                // Only the sub-type of the chosen type is kept; the others are cleared.
                ValvodexIncidentAccidentModel.TypeOfIncident = SelectedIncidentType.Id;
                // Example: changing a saved form from Fall to Medication writes
                // MedicationTypeOfIncident and sets TypeOfFall to null, so the old fall type is
                // not saved.
                ValvodexIncidentAccidentModel.Grade = GradeVisibility ? SelectedPressureSourceType?.Id : null;
                ValvodexIncidentAccidentModel.MedicationTypeOfIncident = MedicationTypeVisibility ? SelectedMedicationType?.Id : null;
                ValvodexIncidentAccidentModel.TypeOfAbuse = AbuseTypeVisibility ? SelectedAbuseType?.Id : null;
                ValvodexIncidentAccidentModel.FinancialIncidentType = FinancialTypeVisibility ? SelectedFinancialType?.Id : null;
                ValvodexIncidentAccidentModel.EnvironmentalIncidentType = EnvironmentalTypeVisibility ? SelectedEnvironmentalType?.Id : null;
                ValvodexIncidentAccidentModel.TypeOfFall = FallTypeVisibility ? SelectedFallType?.Id : null;

                // Awaited before navigating, so a failing save throws into the catch and the user
                // stays on this step, with the new ids already written to the model.
                await SaveValvodexIncidentAccident(false);

                // The same model object is handed on, so the next step sees the ids just written.
                await Helper.NavigateToAsync(new PeopleInvolvedView(ValvodexIncidentAccidentModel), _navigation);
                BusyCounter = 0;
                LoggingManager.Exit("GoToPeopleInvolvedCommandHandler", _currentPage);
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
