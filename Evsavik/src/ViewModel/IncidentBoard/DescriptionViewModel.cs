using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Helpers.Enums;
using Evsavik.Models;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Views.Audit;
using Evsavik.Views.IncidentBoard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// View model for the incident description step. It holds the yes/no answers, the description
    /// text, and the injured-people, body-map and medical-attention pop-ups. It saves to the server
    /// or to local storage depending on connectivity.
    /// </summary>
    public class DescriptionViewModel : ValvodexIncidentFormViewModelBase
    {
        #region ***********-----BindablePoperty-----***********
        private bool _restriantVisibility;
        private bool _prnDetailsVisibility;
        private bool _otherPrnVisibility;
        private bool _damageDetailsVisibility;
        private bool _equipmentTakenQuestionVisibility;
        private bool _equipemntDescriptionVisibility;
        private bool _bedRailsQuestionVisibility;
        private bool _bedRailDetailsVisibility;
        private bool _selfProtestionDetailsVisibility;
        private bool _isInjuryDetailsVisible;
        private bool _selectInjuredEmployeeVisibility;
        private bool _injuredPeoplePopUpVisibility;
        private bool _bodyMapPopUpVisibility;
        private bool _medicationVisibility;
        private bool _medicationDetailsVisibility;
        /// <summary>
        /// The "answered" flags are kept apart from the yes/no values. A bool cannot tell "No" from
        /// "not answered yet", and GoToSeverityCommandHandler needs that difference.
        /// </summary>
        private bool _isRpiAnswered = false;
        private bool _isPNRAnswered = false;
        private bool _isInjurySustainedAnswered = false;
        private bool _isPropertDamagedAnswered = false;
        private bool _isFaultyEquipmentAnswered = false;
        private bool _isEquipmentAnswered = false;
        private bool _isSelfProtectionAnswered = false;
        private bool _isRpiRequired;
        private bool _isPNRYesSelected;
        private bool _isInjurySustainRequired;
        private bool _isPropertyDamageYesSelected;
        private bool _isFaultyEquipmentinvolvedYesSelected;
        private bool _isEquipmentbeenUsed;
        private bool _bedRailRequied;
        private bool _isSelfProtectionSkillRequired;
        private bool _manageActionVisibility;
        private bool _bedRailAnswered;
        private bool _restraintDescriptionVisible;
        private bool _characterCountVisibility;
        private bool _charactersAlertVisibility;
        private bool _minimumCharactersAlertVisibility;

        private string _selectedInjuredEmployeesString;
        private string _selectedBodyMapEmployee;
        private string _selectedMedicationLevelString;
        private string _description;
        private string _peopleSelectedSting;
        private string _peopleInvolvedSearchString;
        private string _medicationinvolvedSearchString;
        private string _selectedMedicationLevelIdsString;
        private string _manageActionTex;
        private string _svgFileName;
        private RestraintTypeDto _selectedRestraint;
        private PrnTypeDto _selectedPrn;
        private SelfProtectionTypeDto _selectedSkill;
        private PeopleInvolvedInModel _selectedEmployee;
        private List<RestraintTypeDto> _restriantsList;
        private List<PrnTypeDto> _prnList;
        private List<SelfProtectionTypeDto> _selfProtectionSkillsList;
        private List<PeopleInvolvedInModel> _selectedInjuredEmployeesList;
        private List<PeopleInvolvedInModel> _selectedInvolvedPeopleList;
        private List<ServiceUserModel> _bodyMapList;
        private List<PeopleInvolvedInModel> _medicationList;
        public string _bodyMapDetailsDescription;
        public string _activityDetails;
        string _prnDescription;
        string _equipmentHavebeenTakenDescription;
        private string _bedRailDetails;
        /// <summary>
        /// Values of the body map entries ticked in the last Done, sent as BodyMapPoints.
        /// </summary>
        private List<int> selectedBodyMapArray;
        private string _toolBarIcon;
        private INavigation _navigation;
        /// <summary>
        /// Unfiltered copies of the pop-up lists. The search setters filter from these, so clearing
        /// the search text brings every entry back.
        /// </summary>
        List<PeopleInvolvedInModel> _selectedInvolvedPeopleListCopy = new List<PeopleInvolvedInModel>();
        List<PeopleInvolvedInModel> _medicationListCopy = new List<PeopleInvolvedInModel>();
        private string _selectedMedicalLevelString;
        /// <summary>
        /// Working map of SVG fill attribute to replacement fill. Regions are added and removed
        /// here, then it is re-published through BodyMapreplceStrings.
        /// </summary>
        Dictionary<string, string> RepalceStringMapForBodyMap = new Dictionary<string, string>();
        Dictionary<string, string> _bodyMapreplaceString;
        private string _restaintsdescription;
        private string _charactersEnteredForDescription;

        #endregion


        #region ***********-----Constructor-----***********
        string _currentpage = "DescriptionViewModel";
        public DescriptionViewModel(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel, INavigation navigation) {
            try {
                LoggingManager.Enter("DescriptionViewModel", _currentpage);
                _navigation = navigation;
                // Queued on the main thread, so it runs after the constructor has set the model
                // and the view has set DescriptionView. InitializeData raises and lowers
                // BusyCounter itself.
                Device.BeginInvokeOnMainThread(async () => await InitializeData());
                // Each platform uses its own body map SVG file name. The same choice is repeated
                // wherever the map is redrawn.
                if (Device.RuntimePlatform == "iOS")
                {
                    SvgFileName = "Cat.svg";
                
                
                }
                else
                {
                    SvgFileName = "bodymap.svg";

                
                }

                // Starts empty so the view has a non-null replacement map before any region is
                // coloured.
                BodyMapreplceStrings = new Dictionary<string, string>();

                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;
                InjuredPeoplePopUpVisibility = false;
                GoToSeverityCommand = new RelayCommand(GoToSeverityCommandHandler);
                SelectedAllEmployeesCommand = new RelayCommand(SelectedAllEmployeesCommandHandler);
                UnSelectAllEmployeesCommand = new RelayCommand(UnSelectAllEmployeesCommandHandler);
                EmployeesSelectedDoneCommand = new RelayCommand(EmployeesSelectedDoneCommandHandler);
                EmployeesPopUpCloseCommand = new RelayCommand(EmployeesPopUpCloseCommandHandler);
                BodyMapSelectedDoneCommand = new RelayCommand(BodyMapSelectedDoneCommandHandler);
                BodyMapPopUpCloseCommand = new RelayCommand(BodyMapPopUpCloseCommandHandler);
                SelectedAllMedicationCommand = new RelayCommand(SelectedAllMedicationCommandHandler);
                UnSelectAllMedicationCommand = new RelayCommand(UnSelectAllMedicationCommandHandler);
                MedicationSelectedDoneCommand = new RelayCommand(MedicationSelectedDoneCommandHandler);
                MedicationPopUpCloseCommand = new RelayCommand(MedicationPopUpCloseCommandHandler);
                RPIYesCommand = new RelayCommand(RPIYesCommandHandler);
                RPINoCommand = new RelayCommand(RPINoCommandHandler);
                PrnYesCommand = new RelayCommand(PrnYesCommandHandler);
                PrnNoCommand = new RelayCommand(PrnNoCommandHandler);
                SustainInjuryNoCommand = new RelayCommand(OnSustainedInjuryNoCommandHandler);
                SustainInjuryYesCommand = new RelayCommand(SustainInjuryYesCommandHandler);
                PropertyDamageYesCommand = new RelayCommand(PropertyDamageYesCommandHandler);
                PropertyDamageNoCommand = new RelayCommand(PropertyDamageNoCommandHandler);
                FaultyEquipmentYesCommand = new RelayCommand(FaultyEquipmentYesCommandHandler);
                FaultyEquipmentNoCommand = new RelayCommand(FaultyEquipmentNoCommandHandler);
                OnEquipmentTakenYesCommand = new RelayCommand(OnEquipmentTakenYesCommandHandler);
                OnEquipmentTakenNoCommand = new RelayCommand(OnEquipmentTakenNoCommandHandler);
                BedRailYesCommand = new RelayCommand(BedRailYesCommandHandler);
                BedRailNoCommand = new RelayCommand(BedRailNoCommandHandler);
                SelfProtectionYesCommand = new RelayCommand(SelfProtectionYesCommandHandler);
                SelfProtectionNoCommand = new RelayCommand(SelfProtectionNoCommandHandler);
                ManageActionCommand = new RelayCommand(ManageActionCommadHandler);
                LoggingManager.Exit("DescriptionViewModel", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
                
            }
        }
        #endregion
        #region ***********-----Properties----***********
        /// <summary>
        /// Length of Description as text. It is set only while the description has non-blank
        /// content.
        /// </summary>
        public string CharactersCount {
            get {
                return _charactersEnteredForDescription;
            }

            set {
                _charactersEnteredForDescription = value;
                OnPropertyChanged("CharactersCount");
            }
        }
        /// <summary>
        /// Bound replacement map for the SVG image. A new assignment raises PropertyChanged, which
        /// lets the image pick up changed fills.
        /// </summary>
        public Dictionary<string, string> BodyMapreplceStrings
        {
            get { return _bodyMapreplaceString; }
            set
            {
                _bodyMapreplaceString = value;
                OnPropertyChanged(nameof(BodyMapreplceStrings));
            }
        }
        /// <summary>
        /// Setting this raises PropertyChanged even when the name is unchanged. The body map code
        /// relies on that to make the image reload after the fills change.
        /// </summary>
        public string SvgFileName {
            get {
                return _svgFileName;
            }
            set {
                _svgFileName = value;
                OnPropertyChanged("SvgFileName");
            }
        }
        public bool MinimumCharactersAlertVisibility {
            get {
                return _minimumCharactersAlertVisibility;
            }
            set {
                _minimumCharactersAlertVisibility = value;
                OnPropertyChanged("MinimumCharactersAlertVisibility");
            }
        }
        public bool ManageActionVisibility {
            get {
                return _manageActionVisibility;
            }
            set
            {
                _manageActionVisibility = value;
                OnPropertyChanged("ManageActionVisibility");
            }
        }
        public bool RestriantVisibility {
            get {
                return _restriantVisibility;
            }
            set {
                _restriantVisibility = value;
                OnPropertyChanged("RestriantVisibility");
            }
        }
        public bool CharactersCountAlertVisibility {
            get
            {
                return _charactersAlertVisibility;
            }
            set
            {
                _charactersAlertVisibility = value;
                OnPropertyChanged("CharactersCountAlertVisibility");
            }
        }
        public bool PrnDetailsVisibility {
            get {
                return _prnDetailsVisibility;
            }
            set {
                _prnDetailsVisibility = value;
                OnPropertyChanged("PrnDetailsVisibility");
            }
        }
        public bool OtherPrnVisibility {
            get {
                return _otherPrnVisibility;
            }
            set {
                _otherPrnVisibility = value;
                OnPropertyChanged("OtherPrnVisibility");
            }
        }
        public bool DamageDetailsVisibility {
            get {
                return _damageDetailsVisibility;
            }
            set {
                _damageDetailsVisibility = value;
                OnPropertyChanged("DamageDetailsVisibility");
            }
        }
        public bool EquipmentTakenQuestionVisibility {
            get {
                return _equipmentTakenQuestionVisibility;
            }
            set {
                _equipmentTakenQuestionVisibility = value;
                OnPropertyChanged("EquipmentTakenQuestionVisibility");
            }
        }
        public bool EquipemntDescriptionVisibility {
            get {
                return _equipemntDescriptionVisibility;
            }
            set {
                _equipemntDescriptionVisibility = value;
                OnPropertyChanged("EquipemntDescriptionVisibility");
            }
        }
        public bool BedRailsQuestionVisibility {
            get {
                return _bedRailsQuestionVisibility;
            }
            set
            {
                _bedRailsQuestionVisibility = value;
                OnPropertyChanged("BedRailsQuestionVisibility");
            }
        }
        public bool BedRailDetailsVisibility {
            get {
                return _bedRailDetailsVisibility;
            }
            set {
                _bedRailDetailsVisibility = value;
                OnPropertyChanged("BedRailDetailsVisibility");
            }
        }
        public bool SelfProtestionDetailsVisibility {
            get {
                return _selfProtestionDetailsVisibility;
            }
            set {
                _selfProtestionDetailsVisibility = value;
                OnPropertyChanged("SelfProtestionDetailsVisibility");
            }
        }
        public bool IsInjuryDetailsVisible {
            get {
                return _isInjuryDetailsVisible;
            }
            set {
                _isInjuryDetailsVisible = value;
                OnPropertyChanged("IsInjuryDetailsVisible");
            }
        }
        public bool SelectInjuredEmployeeVisibility {
            get {
                return _selectInjuredEmployeeVisibility;
            }
            set {
                _selectInjuredEmployeeVisibility = value;
                OnPropertyChanged("SelectInjuredEmployeeVisibility");
            }
        }
        public bool InjuredPeoplePopUpVisibility {
            get {
                return _injuredPeoplePopUpVisibility;
            }
            set
            {
                _injuredPeoplePopUpVisibility = value;
                OnPropertyChanged("InjuredPeoplePopUpVisibility");
            }
        }
        public bool BodyMapPopUpVisibility {
            get {
                return _bodyMapPopUpVisibility;
            }
            set
            {
                _bodyMapPopUpVisibility = value;
                OnPropertyChanged("BodyMapPopUpVisibility");
            }
        } 
        public bool MedicationVisibility {
            get {
                return _medicationVisibility;
            }
            set {
                _medicationVisibility = value;
                OnPropertyChanged("MedicationVisibility");
            }
        }
        public bool MedicationDetailsVisibility {
            get
            {
                return _medicationDetailsVisibility;
            }
            set
            {
                _medicationDetailsVisibility = value;
                OnPropertyChanged("MedicationDetailsVisibility");
            }
        }
        /// <summary>
        /// Setting this drives the view directly, so DescriptionView must be assigned before the
        /// value changes. Otherwise the call throws and the surrounding handler only logs it.
        /// </summary>
        public bool IsRpiRequired {
            get
            {
                return _isRpiRequired;
            }
            set
            {
                _isRpiRequired = value;
                OnPropertyChanged("IsRpiRequired");
                // Yes shows the restraint section and the manage-action button.
                if (IsRpiRequired) {
                    DescriptionView.OnRipYesClicked();
                    ManageActionVisibility = true;
                }
                else
                {
                    ManageActionVisibility = false;
                    IsRestaintTypeDescriptionVisible = false;
                    RestarintOtherDescription = string.Empty;
                    DescriptionView.OnRpiNoClicked();
                }
            }
        }
        public bool CharactersCountVisibility {
            get {
                return _characterCountVisibility;

            }
            set {
                _characterCountVisibility = value;
                OnPropertyChanged("CharactersCountVisibility");
            }
        }
        public bool IsRestaintTypeDescriptionVisible {
            get
            {
                return _restraintDescriptionVisible;

            }
            set
            {
                _restraintDescriptionVisible = value;
                OnPropertyChanged("IsRestaintTypeDescriptionVisible");
            }
        }

        public bool PropertyDamageYesSelected {
            get
            {
                return _isPropertyDamageYesSelected;
            }
            set
            {
                _isPropertyDamageYesSelected = value;
                OnPropertyChanged("PropertyDamageYesSelected");
                if (PropertyDamageYesSelected) {
                    DescriptionView.OnPropertyDamageYesClicked();
                }
                else
                {
                    DescriptionView.OnPropertyDamageNoClicked();
                }
            }
        }
        public bool InjurySustainerequiredd {
            get
            {
                return _isInjurySustainRequired;
            }
            set
            {
                _isInjurySustainRequired = value;
                OnPropertyChanged("InjurySustainerequiredd");
                if (InjurySustainerequiredd) {
                    DescriptionView.OnSustainedInjuryYesClicked();
                }
                else
                {
                    // false is passed here. The No command handler calls the same view method
                    // again with true, so that path runs both variants.
                    DescriptionView.OnSustainedInjuryNoClicked(false);
                }
            }
        }
        public bool IsPnrYesSelected {
            get
            {
                return _isPNRYesSelected;
            }
            set
            {
                _isPNRYesSelected = value;
                OnPropertyChanged("IsPnrYesSelected");
                if (IsPnrYesSelected)
                {
                    DescriptionView.OnPrnYesClicked();
                }
                else
                {
                    // Replaces the selection with an empty PrnTypeDto rather than null. Its null
                    // PrnType and LookupKey would fail validation if Yes were chosen again without
                    // a new pick.
                    DescriptionView.OnPrnNoClicked();
                    SelectedPrn = new PrnTypeDto();
                }
            }
        }
        public bool FaultEquipmentInvolved {
            get
            {
                return _isFaultyEquipmentinvolvedYesSelected;
            }
            set
            {
                _isFaultyEquipmentinvolvedYesSelected = value;
                OnPropertyChanged("FaultEquipmentInvolved");
                if (FaultEquipmentInvolved) {
                    DescriptionView.OnFaultyEquipmentYesClicked();
                }
                else
                {
                    DescriptionView.OnFaultyEquipmentNoClicked();
                }
                
            }
        }
        public bool EquipmenUsedRequired {
            get
            {
                return _isEquipmentbeenUsed;
            }
            set
            {
                _isEquipmentbeenUsed = value;
                OnPropertyChanged("EquipmenUsedRequired");
                if (EquipmenUsedRequired) {
                    DescriptionView.OnEquipmentTakenYesClicked();
                }
                else
                {
                    DescriptionView.OnEquipmentTakenNoClicked();
                }
            }
        }
        public bool BedRailRequired {
            get
            {
                return _bedRailRequied;
            }
            set
            {
                _bedRailRequied = value;
                OnPropertyChanged("BedRailRequired");
                if (BedRailRequired) {
                    DescriptionView.OnBedRailYesClicked();
                }
                else
                {
                    DescriptionView.OnBedRailNoClicked();
                }
                
            }
        }
        public bool SelfProtectionSkillRequired {
            get
            {
                return _isSelfProtectionSkillRequired;
            }
            set
            {
                _isSelfProtectionSkillRequired = value;
                OnPropertyChanged("SelfProtectionSkillRequired");
                if (SelfProtectionSkillRequired) {
                    DescriptionView.SelfProtectionYesClicked();
                }
                else
                {
                    // Reset to an empty DTO for the same reason as the PRN reset: a null LookupKey
                    // counts as "not selected".
                    DescriptionView.SelfProtectionNoClicked();
                    SelectedSkill = new SelfProtectionTypeDto();
                }
            }
        }
        public string PeopleInvolvedSearchText {
            get
            {
                return _peopleInvolvedSearchString;
            }
            set
            {
                _peopleInvolvedSearchString = value;
                OnPropertyChanged("PeopleInvolvedSearchText");
                // Filters by case-insensitive prefix of FirstName. Blank or whitespace text
                // restores the full copy. The value must not be null, because Trim is called on
                // it.
                if (!string.IsNullOrWhiteSpace(PeopleInvolvedSearchText.Trim()))
                {
                    SelectedInvolvedPeopleList = _selectedInvolvedPeopleListCopy.
                        Where(x => x.FirstName.ToLower().StartsWith(PeopleInvolvedSearchText.ToLower().Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                }
                else
                {
                    SelectedInvolvedPeopleList = _selectedInvolvedPeopleListCopy;
                }
            }
        }
        public string MedicationSearchText {
            get
            {
                return _medicationinvolvedSearchString;
            }
            set
            {
                _medicationinvolvedSearchString = value;
                OnPropertyChanged("MedicationSearchText");
                // Filters by case-insensitive prefix of the attention level name. The result is
                // always re-sorted by level name, including when the full list is restored.
                if (!string.IsNullOrWhiteSpace(MedicationSearchText))
                {
                    MedicationList = _medicationListCopy.Where(x => x.MedicalAttentionLevel
                    .ToLower().StartsWith(MedicationSearchText.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                }
                else
                {
                    MedicationList = _medicationListCopy;
                }
                MedicationList = MedicationList.OrderBy(x => x.MedicalAttentionLevel).ToList();
            }
        }
        public string PRNDescription {
            get
            {
                return _prnDescription;
            }
            set
            {
                _prnDescription = value;
                OnPropertyChanged("PRNDescription");
            }
        }
        public string EquipemntDescription {
            get
            {
                return _equipmentHavebeenTakenDescription;
            }
            set
            {
                _equipmentHavebeenTakenDescription = value;
                OnPropertyChanged("EquipemntDescription");
            }
        }
        public string BedRailDetails {
            get
            {
                return _bedRailDetails;

            }
            set
            {
                _bedRailDetails = value;
                OnPropertyChanged("BedRailDetails");
            }
        }
        public string ActivityDetails {
            get
            {
                return _activityDetails;
            }
            set
            {
                _activityDetails = value;
                OnPropertyChanged("ActivityDetails");
            }
        }
        public string BodyMapDetailsDescription {
            get
            {
                return _bodyMapDetailsDescription;
            }
            set
            {
                _bodyMapDetailsDescription = value;
                OnPropertyChanged("BodyMapDetailsDescription");
            }
        }
        public string ToolBarIcon {
            get
            {
                return _toolBarIcon;
            }
            set
            {
                _toolBarIcon = value;
                OnPropertyChanged("ToolBarIcon");
            }
        }
        public string SelectedInjuredEmployeesString
        {
            get
            {
                return _selectedInjuredEmployeesString;
            }
            set
            {
                _selectedInjuredEmployeesString = value;
                OnPropertyChanged("SelectedInjuredEmployeesString");
            }
        }
        public string SelectedBodyMapEmployee
        {
            get
            {
                return _selectedBodyMapEmployee;
            }
            set
            {
                _selectedBodyMapEmployee = value;
                OnPropertyChanged("SelectedBodyMapEmployee");
            }
        }
        public string SelectedMedicationLevelString
        {
            get
            {
                return _selectedMedicationLevelString;
            }
            set
            {
                _selectedMedicationLevelString = value;
                OnPropertyChanged("SelectedMedicationLevelString");
            }
        }

        public string SelectedMedicationLevelIdsString
        {
            get
            {
                return _selectedMedicationLevelIdsString;
            }
            set
            {
                _selectedMedicationLevelIdsString = value;
                OnPropertyChanged("SelectedMedicationLevelIdsString");
            }
        }

        public string ManageActionText
        {
            get
            {
                return _manageActionTex;
            }
            set
            {
                _manageActionTex = value;
                OnPropertyChanged("ManageActionText");
            }
        }
        public string Description {
            get {
                return _description;
            }
            set {
                _description = value;
                OnPropertyChanged("Description");
                // The counter shows only for non-blank text. The limits are 50 to 2000 characters,
                // the same bounds GoToSeverityCommandHandler enforces.
                if (!string.IsNullOrEmpty(Description) && !string.IsNullOrWhiteSpace(Description))
                {
                    CharactersCount = Description.Length.ToString();
                    // Over 2000 characters shows the maximum alert. The minimum alert flag is not
                    // touched in this branch.
                    if (Description.Length > 2000)
                    {
                        CharactersCountAlertVisibility = true;
                    }
                    else if (Description.Length < 50) {
                        MinimumCharactersAlertVisibility = true;
                    }
                  else
                    {
                        MinimumCharactersAlertVisibility = false;
                        CharactersCountAlertVisibility = false;
                   }
                    CharactersCountVisibility = true;
                }
                else
                {
                    CharactersCountVisibility = false;
                }
            }
        }
        public RestraintTypeDto SelectedRestraint
        {
            get
            {
                return _selectedRestraint;
            }
            set
            {
                _selectedRestraint = value;
                OnPropertyChanged("SelectedRestraint");
                if (SelectedRestraint != null) {
                    // The free-text box appears only for this exact label. Validation checks Id 7
                    // separately, so both must refer to the same entry.
                    if (SelectedRestraint.RestriantType == "Other (Please describe fully)") {
                        IsRestaintTypeDescriptionVisible = true;
                    }
                    else
                    {
                        // Choosing any other restraint hides the box and drops its text.
                        IsRestaintTypeDescriptionVisible = false;
                        RestarintOtherDescription = string.Empty;
                    }
                }
            }
        }
        public string RestarintOtherDescription
        {
            get
            {
                return _restaintsdescription;
            }
            set
            {
                _restaintsdescription = value;
                OnPropertyChanged("RestarintOtherDescription");
            }
        }
        public PrnTypeDto SelectedPrn
        {
            get
            {
                return _selectedPrn;

            }
            set
            {
                _selectedPrn = value;
                OnPropertyChanged("SelectedPrn");
                if (SelectedPrn != null)
                {
                    // "Other" is matched exactly, including case. It is the same literal the
                    // validation and InitializeData test.
                    if (SelectedPrn.PrnType == "Other")
                    {
                        OtherPrnVisibility = true;
                    }
                    else
                    {
                        OtherPrnVisibility = false;
                        PRNDescription = string.Empty;
                    }
                }
            }
        }
        public SelfProtectionTypeDto SelectedSkill
        {
            get
            {
                return _selectedSkill;
            }
            set
            {
                _selectedSkill = value;
                OnPropertyChanged("SelectedSkill");
            }
        }
        public PeopleInvolvedInModel SelectedEmployee {
            get
            {
                return _selectedEmployee;
            }
            set
            {
                _selectedEmployee = value;
                OnPropertyChanged("SelectedEmployee");
            }
        }
        public List<RestraintTypeDto> RestriantsList {
            get
            {
                return _restriantsList;
            }
            set
            {
                _restriantsList = value;
                OnPropertyChanged(nameof(RestriantsList));
            }
        }
        public List<PrnTypeDto> PrnList {
            get
            {
                return _prnList;

            }
            set
            {
                _prnList = value;
                OnPropertyChanged(nameof(PrnList));
            }
        }
        public List<SelfProtectionTypeDto> SelfProtectionSkillsList {
            get
            {
                return _selfProtectionSkillsList;
            }
            set
            {
                _selfProtectionSkillsList = value;
                OnPropertyChanged(nameof(SelfProtectionSkillsList));
            }
        }
        public List<PeopleInvolvedInModel> SelectedInjuredEmployeesList
        {
            get
            {
                return _selectedInjuredEmployeesList;
            }
            set
            {
                _selectedInjuredEmployeesList = value;
                OnPropertyChanged("SelectedInjuredEmployeesList");
                // Assigning null here throws on Count. Callers always pass a list.
                if (SelectedInjuredEmployeesList.Count > 0) {
                    SelectInjuredEmployeeVisibility = true;
                }
                else
                {
                    SelectInjuredEmployeeVisibility = false;
                }
            }
        }
        public List<PeopleInvolvedInModel> SelectedInvolvedPeopleList
        {
            get
            {
                return _selectedInvolvedPeopleList;
            }
            set
            {
                _selectedInvolvedPeopleList = value;
                OnPropertyChanged("SelectedInvolvedPeopleList");


            }
        }
        public List<ServiceUserModel> BodyMapList
        {
            get
            {
                return _bodyMapList;
            }
            set
            {
                _bodyMapList = value;
                OnPropertyChanged("BodyMapList");
            }
        }
        public List<PeopleInvolvedInModel> MedicationList {
            get
            {
                return _medicationList;
            }
            set
            {
                _medicationList = value;
                OnPropertyChanged("MedicationList");
            }
        }
        #endregion
        #region ***********-----Commands-----***********
        public RelayCommand GoToSeverityCommand { get; set; }
        public RelayCommand SelectedAllEmployeesCommand { get; set; }
        public RelayCommand UnSelectAllEmployeesCommand { get; set; }
        public RelayCommand EmployeesSelectedDoneCommand { get; set; }
        public RelayCommand EmployeesPopUpCloseCommand { get; set; }
        public RelayCommand BodyMapSelectedDoneCommand { get; set; }
        public RelayCommand BodyMapPopUpCloseCommand { get; set; }
        public RelayCommand SelectedAllMedicationCommand { get; set; }
        public RelayCommand UnSelectAllMedicationCommand { get; set; }
        public RelayCommand MedicationSelectedDoneCommand { get; set; }
        public RelayCommand MedicationPopUpCloseCommand { get; set; }
        public RelayCommand RPIYesCommand { get; set; }
        public RelayCommand RPINoCommand { get; set; }
        public RelayCommand PrnYesCommand { get; set; }
        public RelayCommand PrnNoCommand { get; set; }
        public RelayCommand SustainInjuryYesCommand { get; set; }
        public RelayCommand SustainInjuryNoCommand { get; set; }
        public RelayCommand PropertyDamageYesCommand { get; set; }
        public RelayCommand PropertyDamageNoCommand { get; set; }
        public RelayCommand FaultyEquipmentYesCommand { get; set; }
        public RelayCommand FaultyEquipmentNoCommand { get; set; }
        public RelayCommand OnEquipmentTakenYesCommand { get; set; }
        public RelayCommand OnEquipmentTakenNoCommand { get; set; }
        public RelayCommand BedRailYesCommand { get; set; }
        public RelayCommand BedRailNoCommand { get; set; }
        public RelayCommand SelfProtectionYesCommand { get; set; }
        public RelayCommand SelfProtectionNoCommand { get; set; }
        public RelayCommand ManageActionCommand { get; set; }
        #endregion
        /// <summary>
        /// Set by the view. The yes/no setters call into it, so it must be set before any answer is
        /// applied.
        /// </summary>
        public DescriptionView DescriptionView { get; set; }
        #region ***********-----CommandsHandlers----***********
        /// <summary>
        /// Each yes/no handler marks its question answered before setting the value. The validation
        /// reads the flag and the value separately.
        /// </summary>
        private void RPIYesCommandHandler() {
            try {
                _isRpiAnswered = true;
                IsRpiRequired = true;
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void RPINoCommandHandler() {
            try {
                _isRpiAnswered = true;
                IsRpiRequired = false;

            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void PrnNoCommandHandler() {
            try {
                _isPNRAnswered = true;
                IsPnrYesSelected = false;
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void PrnYesCommandHandler() {
            try {
                _isPNRAnswered = true;
                IsPnrYesSelected = true;
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void SustainInjuryYesCommandHandler() {
            try {
                _isInjurySustainedAnswered = true;
                InjurySustainerequiredd = true;
                // The view's yes handler runs twice here: once from the InjurySustainerequiredd
                // setter and once from this call.
                DescriptionView.OnSustainedInjuryYesClicked();
                
            }catch(Exception ex){
                LoggingManager.Error(ex);
            }
        }
        private void OnSustainedInjuryNoCommandHandler() {
            try {
                _isInjurySustainedAnswered = true;
                InjurySustainerequiredd = false;
                DescriptionView.OnSustainedInjuryNoClicked(true);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void PropertyDamageNoCommandHandler() {
            try {
                _isPropertDamagedAnswered = true;
                PropertyDamageYesSelected = false;
                // Answering No clears the damage details so they are not kept for a later Yes.
                ActivityDetails = string.Empty;
                
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void PropertyDamageYesCommandHandler() {
            try {
                _isPropertDamagedAnswered = true;
                PropertyDamageYesSelected = true;
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void FaultyEquipmentNoCommandHandler() {
            try {
                _isFaultyEquipmentAnswered = true;
                FaultEquipmentInvolved = false;
                
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void FaultyEquipmentYesCommandHandler() {
            try {
                _isFaultyEquipmentAnswered = true;
                FaultEquipmentInvolved = true;
          }
            catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void OnEquipmentTakenNoCommandHandler() {
            try {
                _isEquipmentAnswered = true;
                EquipmenUsedRequired = false;
                // No clears the equipment text and resets the bed rail answer. A later Yes then
                // requires the bed rail question to be answered again.
                EquipemntDescription = string.Empty;
                _bedRailAnswered = false;
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void OnEquipmentTakenYesCommandHandler() {
            try {
                _isEquipmentAnswered = true;
                EquipmenUsedRequired = true;
                DescriptionView.OnEquipmentTakenYesClicked();
            }
            catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Bed rail has no separate "answered" pair with the value; _bedRailAnswered alone records
        /// that a choice was made.
        /// </summary>
        private void BedRailNoCommandHandler() {
            try {
                BedRailRequired = false;
                _bedRailAnswered = true;
                BedRailDetails = string.Empty;
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void BedRailYesCommandHandler() {
            try {
                BedRailRequired = true;
                _bedRailAnswered = true;
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void SelfProtectionNoCommandHandler() {
            try {
                _isSelfProtectionAnswered = true;
                SelfProtectionSkillRequired = false;
                
            }catch(Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the follow-up action linked to this incident. An existing ActionId opens edit;
        /// otherwise create. Each path is gated by its own permission.
        /// </summary>
        private async void ManageActionCommadHandler() {
            try
            {
                LoggingManager.Enter("ManageActionCommadHandler", _currentpage);
                BusyCounter = 1;
                ActionOverviewDto actionOverview = new ActionOverviewDto();
                if (ValvodexIncidentAccidentModel.ActionId != null)
                {
                    // Online use needs both a connection and a server Id. A form without an Id, or
                    // with Id 0, has not reached the server, so its action is read from local
                    // storage.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0)
                    {
                        actionOverview = await IncidentBoardService.Instance.GetActionDetailsfromServer(ValvodexIncidentAccidentModel.ActionId.Value);
                    }
                    else
                    {
                        actionOverview = await GenericAuditLocalServices.Instance.GetActionDetailsFromLocal(ValvodexIncidentAccidentModel.ActionId.Value);
                    }
                    var actionDetails = ConvertActionsDtoToModel(actionOverview);
                    if (await PermissionsService.Instance.IsUserAccessableToTheFeature("EditAnAction"))
                    {
                        await Helper.NavigateToAsync(new EditActionView(actionDetails, true, false), _navigation);
                    }
                    else
                    {
                        await Helper.InformUser("You do not have permissions to edit the action");
                    }
                }
                else
                {
                    if (await PermissionsService.Instance.IsUserAccessableToTheFeature("CreateNewAction")) {
                        
                        await Helper.NavigateToAsync(new RequiredActionView(null, null, true, true, null), _navigation);
                    }
                    else
                    {
                        // BusyCounter is also cleared after the branch. Clearing it first here
                        // hides the busy state before the message is shown.
                        BusyCounter = 0;
                        await Helper.InformUser("You do not have permissions to create new action");
                    }
                    
                }
                BusyCounter = 0;
                LoggingManager.Exit("ManageActionCommadHandler", _currentpage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private void SelfProtectionYesCommandHandler() {
            try {
                LoggingManager.Enter("SelfProtectionYesCommandHandler", _currentpage);
                _isSelfProtectionAnswered = true;
                SelfProtectionSkillRequired = true;
                LoggingManager.Exit("SelfProtectionYesCommandHandler", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Copies the DTO field by field and adds display-only values derived from priority, due
        /// date and flag.
        /// </summary>
        private ActionOverviewModel ConvertActionsDtoToModel(ActionOverviewDto actionOverview)
        {
            return new ActionOverviewModel()
            {
                ActionDescription = actionOverview.ActionDescription,
                ActionId = actionOverview.ActionId,
                ActionIdView = actionOverview.ActionIdView,
                ActionOwnerFullName = actionOverview.ActionOwnerFullName,
                ActionOwnerGradeId = actionOverview.ActionOwnerGradeId,
                ActionOwnerGradeName = actionOverview.ActionOwnerGradeName,
                ActionResponsibleEmpFullName = actionOverview.ActionResponsibleEmpFullName,
                ActionResponsibleEmpGradeId = actionOverview.ActionResponsibleEmpGradeId,
                ActionResponsibleEmpGradeName = actionOverview.ActionResponsibleEmpGradeName,
                ActionTipComment = actionOverview.ActionTipComment,
                ActionTitle = actionOverview.ActionTitle,
                Activities = actionOverview.Activities,
                AdditionalManagerEmails = actionOverview.AdditionalManagerEmails,
                ArchivedDate = actionOverview.ArchivedDate,
                AreaManagerEmail = actionOverview.AreaManagerEmail,
                AreaManagerFullName = actionOverview.AreaManagerFullName,
                AuditInstanceId = actionOverview.AuditInstanceId,
                CategoryDesc = actionOverview.CategoryDesc,
                CategoryFk = actionOverview.CategoryFk,
                CategoryIconPath = actionOverview.CategoryIconPath,
                CategoryShort = actionOverview.CategoryShort,
                CompletitionPercentage = actionOverview.CompletitionPercentage,
                ConnectedPrompts = actionOverview.ConnectedPrompts,
                CreatedByFk = actionOverview.CreatedByFk,
                CreatedByFullName = actionOverview.CreatedByFullName,
                DateDue = actionOverview.DateDue,
                EmployeeFk = actionOverview.EmployeeFk,
                EndDate = actionOverview.EndDate,
                ExternalReport = actionOverview.ExternalReport,
                ExternalReportId = actionOverview.ExternalReportId,
                FirstUpdateRequest = actionOverview.FirstUpdateRequest,
                FlagClearedDate = actionOverview.FlagClearedDate,
                Flagged = actionOverview.Flagged,
                FlagSetDate = actionOverview.FlagSetDate,
                HomeId = actionOverview.HomeId,
                HomeManagerEmail = actionOverview.HomeManagerEmail,
                HomeName = actionOverview.HomeName,
                IsArchived = actionOverview.IsArchived,
                KLOEDesc = actionOverview.KLOEDesc,
                KLOEIconPath = actionOverview.KLOEIconPath,
                KLOEId = actionOverview.KLOEId,
                LastUpdateRequest = actionOverview.LastUpdateRequest,
                LoggedUserEmail = actionOverview.LoggedUserEmail,
                LoggedUserFullName = actionOverview.LoggedUserFullName,
                ManagerRoleName = actionOverview.ManagerRoleName,
                OwnerFk = actionOverview.OwnerFk,
                OwnerString = actionOverview.OwnerString,
                PriorityDesc = actionOverview.PriorityDesc,
                PriorityFK = actionOverview.PriorityFK,
                PriorityShort = actionOverview.PriorityShort,
                QuestionInstanceId = actionOverview.QuestionInstanceId,
                RegionName = actionOverview.RegionName,
                RelatedKloes = actionOverview.RelatedKloes,
                ResponsibleString = actionOverview.ResponsibleString,
                SecondUpdateRequest = actionOverview.SecondUpdateRequest,
                StartDate = actionOverview.StartDate,
                StateDescription = actionOverview.StateDescription,
                StateDescriptionShort = actionOverview.StateDescriptionShort,
                StateFk = actionOverview.StateFk,
                StatusDescription = actionOverview.StatusDescription,
                StatusDescriptionShort = actionOverview.StatusDescriptionShort,
                StatusFk = actionOverview.StatusFk,
                ThirdUpdateRequest = actionOverview.ThirdUpdateRequest,
                TipAddedByEmployeeId = actionOverview.TipAddedByEmployeeId,
                TipAddedByEmployeeName = actionOverview.TipAddedByEmployeeName,
                TipAddedDate = actionOverview.TipAddedDate,
                PriorityLabelColor = Helper.GetPriorityLabelColor(actionOverview.PriorityDesc),
                PriorityLabel = Helper.GetPriorityLabel(actionOverview.PriorityDesc),
                DueDaysColor = Helper.GetDueDaysColor(Convert.ToDateTime(actionOverview.DateDue)),
                DueDays = Helper.GetDueDays(Convert.ToDateTime(actionOverview.DateDue)),
                FlagImage = Convert.ToBoolean(actionOverview.Flagged) ? "redflag.png" : "flag.png",
                ActionGuid = actionOverview.ActionGuid,
                LevelId = actionOverview.LevelId,
            };
        }
        private async void SelectedAllMedicationCommandHandler() {
            try {
                LoggingManager.Enter("SelectedAllMedicationCommandHandler", _currentpage);
                // Ticks only the entries currently shown. With a search active, hidden levels keep
                // their state.
                MedicationList.ForEach(x => x.IsSelected = true);
                LoggingManager.Exit("SelectedAllMedicationCommandHandler", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private async void UnSelectAllMedicationCommandHandler() {
            try {
                LoggingManager.Enter("UnSelectAllMedicationCommandHandler", _currentpage);
                MedicationList.ForEach(x => x.IsSelected = false);
                LoggingManager.Exit("UnSelectAllMedicationCommandHandler", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Builds the display and id strings from the ticked levels and saves them for
        /// SelectedEmployee. SelectedEmployee must be set, or the DTO build throws and the save is
        /// skipped.
        /// </summary>
        private async void MedicationSelectedDoneCommandHandler() {
            try {
                LoggingManager.Enter("MedicationSelectedDoneCommandHandler", _currentpage);
                var medicationLevels = MedicationList?.Where(x => x.IsSelected)?.ToList();
                SelectedMedicationLevelIdsString = string.Empty;
                SelectedMedicationLevelString = string.Empty;
                _selectedMedicalLevelString = string.Empty;
                // A null list from a null MedicationList becomes empty, so the "None selected"
                // path still runs and still saves.
                medicationLevels = medicationLevels ?? new List<PeopleInvolvedInModel>();
                if (medicationLevels.Count > 0) {
                    BusyCounter = 1;
                    foreach (var medicationLevel in medicationLevels) {
                        // Each name is followed by ", " and each id by ",". The trailing
                        // separators are cut below, e.g. levels A (id 3) and B (id 5) give "A, B"
                        // and "3,5".
                        SelectedMedicationLevelString += medicationLevel.MedicalAttentionLevel + ", ";
                        SelectedMedicationLevelIdsString = SelectedMedicationLevelIdsString + medicationLevel.Id.ToString() + ",";
                    }
                }
                if (!string.IsNullOrEmpty(SelectedMedicationLevelIdsString) && !string.IsNullOrWhiteSpace(SelectedMedicationLevelIdsString)) {
                    // Removes the single trailing comma from the id list.
                    SelectedMedicationLevelIdsString = SelectedMedicationLevelIdsString.Remove(SelectedMedicationLevelIdsString.Length - 1);
                }
                if (!string.IsNullOrWhiteSpace(SelectedMedicationLevelString) && !string.IsNullOrWhiteSpace(SelectedMedicationLevelString)) {
                    // Removes the two-character ", " after the last name. The result is kept in
                    // _selectedMedicalLevelString so closing the pop-up later restores it.
                    SelectedMedicationLevelString = SelectedMedicationLevelString.Remove(SelectedMedicationLevelString.Length - 2);

                    _selectedMedicalLevelString = SelectedMedicationLevelString;
                }
                else {
                    SelectedMedicationLevelString = "None selected";
                }
                var dto = new ValvodexPeopleInvolvedInAccidentDto {
                    Id = SelectedEmployee.Id,
                    Ids = SelectedMedicationLevelIdsString,
                    ValvodexIncidentFormId = ValvodexIncidentAccidentModel.Id ?? 0,
                    PeopleInvolvedType = SelectedEmployee.PeopleInvolvedType,
                    TypeOfPeople = SelectedEmployee.TypeOfPeople
                };
                // Same online rule as elsewhere: a connection and a non-zero server Id, otherwise
                // save locally under the form Guid.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {
                  await  IncidentBoardService.Instance.SaveLevelOfMedialAttentionToServer(dto);
                }
                else {
                    await IncidentManagementLocalService.Instance.SaveLevelOfMedicationForPeoplenvolvedToLocal(dto,ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid);
                }
                BusyCounter = 0;
                MedicationVisibility = false;
                LoggingManager.Exit("MedicationSelectedDoneCommandHandler", _currentpage);
            } catch (Exception ex) {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private async void MedicationPopUpCloseCommandHandler() {
            try {
                LoggingManager.Enter("MedicationPopUpCloseCommandHandler", _currentpage);
                MedicationVisibility = false;
                // Closing without Done restores the text from the last Done or load. Null shows
                // "Select".
                SelectedMedicationLevelString = _selectedMedicalLevelString ?? "Select";
                LoggingManager.Exit("MedicationPopUpCloseCommandHandler", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Saves the ticked body areas for SelectedEmployee. An empty list is still sent, which
        /// stores "no areas".
        /// </summary>
        private async void BodyMapSelectedDoneCommandHandler() {
            try {
                LoggingManager.Enter("BodyMapSelectedDoneCommandHandler", _currentpage);

                BusyCounter = 1;
                var bodyMaps = BodyMapList.ToList().Where(x => x.IsSelected).ToList();
                selectedBodyMapArray = new List<int>();
                if (bodyMaps.Count > 0) {
                    foreach (var bodyMap in bodyMaps) {
                        selectedBodyMapArray.Add(bodyMap.Value);

                    }
                }
                // selectedBodyMapArray is created just above, so this branch only guards against
                // later changes.
                if (selectedBodyMapArray == null) {
                    selectedBodyMapArray = new List<int>();
                }

                var dto = new ValvodexPeopleInvolvedInAccidentDto {
                    BodyMapPoints = selectedBodyMapArray,
                    Id = SelectedEmployee.Id,
                    ValvodexIncidentFormId = ValvodexIncidentAccidentModel.Id.GetValueOrDefault(),
                    PeopleInvolvedType = SelectedEmployee.PeopleInvolvedType,
                    TypeOfPeople = SelectedEmployee.TypeOfPeople
                };
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {
                    await IncidentBoardService.Instance.SaveBodyMapPointsToServer(dto);
                }
                else {
                    await IncidentManagementLocalService.Instance.SaveBodymapPointsToLocal(dto, ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid);
                }
                BusyCounter = 0;
                BodyMapPopUpVisibility = false;
                LoggingManager.Exit("BodyMapSelectedDoneCommandHandler", _currentpage);
            } catch (Exception ex) {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private async void BodyMapPopUpCloseCommandHandler() {
            try {
                BodyMapPopUpVisibility = false;
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Validates the step in display order and stops at the first failure with a message. If
        /// all checks pass, it copies the answers into the model, saves, and opens the severity
        /// step.
        /// </summary>
        private async void GoToSeverityCommandHandler()
        {
            try
            {
                LoggingManager.Enter("GoToSeverityCommandHandler", _currentpage);
                // Whitespace-only text counts as empty, so it gets this message rather than the
                // length message.
                if (string.IsNullOrWhiteSpace(Description)) {
                    await Helper.InformUser("Please fill the description.");
                    return;
                }
                if (Description.Length < 50 || Description.Length > 2000) {
                    await Helper.InformUser("The description must be minimum of 50 characters and maximum of 2000 characters.");
                    return;
                }
                // All six main questions must have an explicit Yes or No. The faulty-equipment
                // follow-ups are checked further down.
                if (!_isRpiAnswered || !_isPNRAnswered || !_isInjurySustainedAnswered || !_isPropertDamagedAnswered
                    || !_isFaultyEquipmentAnswered || !_isSelfProtectionAnswered)
                {
                    await Helper.InformUser("Please fill all the mandatory details.");
                    return;
                }
                if (IsRpiRequired) {
                    // A selection with a null LookupKey or type counts as no choice. This covers
                    // the empty DTOs used as resets.
                    if (SelectedRestraint == null || SelectedRestraint.LookupKey == null || SelectedRestraint.RestriantType == null) {
                        await Helper.InformUser("Please select Restraint.");
                        return;
                    }
                    if (SelectedRestraint.Id == 7 && string.IsNullOrWhiteSpace(RestarintOtherDescription)) {
                        await Helper.InformUser("Please provide the Rpi used description.");
                        return;
                    }
                }
                if (_isPNRYesSelected)
                {
                    if (SelectedPrn == null || SelectedPrn.PrnType == null || SelectedPrn.LookupKey == null)
                    {
                        await Helper.InformUser("Please select PRN.");
                        return;
                    }
                    if (SelectedPrn.PrnType == "Other") {
                        if (string.IsNullOrWhiteSpace(PRNDescription) || string.IsNullOrEmpty(PRNDescription)) {
                            await Helper.InformUser("Please fill the description.");
                            return;
                        }
                    }
                }
                if (_isPropertyDamageYesSelected)
                {
                    if (string.IsNullOrWhiteSpace(ActivityDetails))
                    {
                        await Helper.InformUser("Please fill the property damaged details.");
                        return;
                    }
                }
                // Faulty equipment Yes needs one of two things. If taken out of use, the bed rail
                // question must be answered, with details when bed rails were involved. If not
                // taken out of use, a description is required.
                if (_isFaultyEquipmentinvolvedYesSelected) {
                    if (_isEquipmentbeenUsed) {
                        if (_bedRailAnswered) {
                            if (_bedRailRequied && string.IsNullOrWhiteSpace(BedRailDetails)) {
                                await Helper.InformUser("Please fill the bedrail details.");
                                return;
                            }
                        }
                        else {
                            await Helper.InformUser("Please select bedrail.");
                            return;
                        }
                    }
                    else if (string.IsNullOrWhiteSpace(EquipemntDescription)) {
                        await Helper.InformUser("Please fill the equipment details.");
                        return;
                    }
                }
                if (_isSelfProtectionSkillRequired) {
                    if (SelectedSkill == null || SelectedSkill.LookupKey == null) {
                        await Helper.InformUser("Please select skill details.");
                        return;
                    }
                }
                BusyCounter = 1;
                // An action created in this session is stored as a string in ApplicationContext.
                // It is copied as an int id onto the model before saving.
                if (!string.IsNullOrWhiteSpace(ApplicationContext.ValvodexInsidentActionId)) {
                    ValvodexIncidentAccidentModel.ActionId = Convert.ToInt32(ApplicationContext.ValvodexInsidentActionId ?? "0");
                }
                ValvodexIncidentAccidentModel.DescriptionOfIncident = Description;
                ValvodexIncidentAccidentModel.WasRpiUsed = IsRpiRequired;
                if (IsRpiRequired) {
                    ValvodexIncidentAccidentModel.TypeOfRestraint = SelectedRestraint.Id;
                }
                // Always written, even for No. The No path has already cleared this text to empty.
                ValvodexIncidentAccidentModel.RpiUsedDescription = RestarintOtherDescription ?? "";
                ValvodexIncidentAccidentModel.WasPrnGiven = _isPNRYesSelected;
                if (IsPnrYesSelected) {
                    ValvodexIncidentAccidentModel.TypeOfPrn = SelectedPrn.Id;
                    ValvodexIncidentAccidentModel.PrnOtherTypeDetail = PRNDescription ?? string.Empty;
                }
                
                ValvodexIncidentAccidentModel.WereAnyInjuriesSustained = _isInjurySustainRequired;
                ValvodexIncidentAccidentModel.WasAnyPropertyDamage = _isPropertyDamageYesSelected;
                if (_isPropertyDamageYesSelected) {
                    ValvodexIncidentAccidentModel.PropertyDamageDetails = ActivityDetails ?? string.Empty;
                }
                ValvodexIncidentAccidentModel.WasFaultyEquipmentInvolved = _isFaultyEquipmentinvolvedYesSelected;
                ValvodexIncidentAccidentModel.HasEquipmentTakenOutOfUse = _isEquipmentbeenUsed;
                // Bed rails and "taken out of use" are written even when faulty equipment is No,
                // using whatever values the fields last held.
                ValvodexIncidentAccidentModel.WasBedRailsInvolved = _bedRailRequied;
                if (_isFaultyEquipmentinvolvedYesSelected) {
                    if (_isEquipmentbeenUsed) {
                        if (_bedRailRequied) {
                            ValvodexIncidentAccidentModel.BedRailsDetails = BedRailDetails;
                        }
                    }
                    else {
                        ValvodexIncidentAccidentModel.HasEquipmentNotTakenOutOfUseDetails = EquipemntDescription ?? string.Empty;
                    }
                }
                ValvodexIncidentAccidentModel.WereSelfProtectionSkillsUsed = _isSelfProtectionSkillRequired;
                if (_isSelfProtectionSkillRequired) {
                    ValvodexIncidentAccidentModel.TypeOfSelfProtections = SelectedSkill.Id;
                }
                // The save is awaited before navigation, so the next step receives the updated
                // model.
                await SaveValvodexIncidentAccident(false);
                await Helper.NavigateToAsync(new LevelView(ValvodexIncidentAccidentModel), _navigation);
                BusyCounter = 0;
                LoggingManager.Exit("GoToSeverityCommandHandler", _currentpage);
            }
            catch(Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        private async void SelectedAllEmployeesCommandHandler() {
            try {
                LoggingManager.Enter("SelectedAllEmployeesCommandHandler", _currentpage);
                SelectedInvolvedPeopleList.ForEach(x => x.IsSelected = true);
                LoggingManager.Exit("SelectedAllEmployeesCommandHandler", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private async void UnSelectAllEmployeesCommandHandler() {
            try {
                LoggingManager.Enter("UnSelectAllEmployeesCommandHandler", _currentpage);
                SelectedInvolvedPeopleList.ForEach(x => x.IsSelected = false);
                LoggingManager.Exit("UnSelectAllEmployeesCommandHandler", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Saves the ticked people as the injured list, as a comma-separated id string. Offline,
        /// the chosen person objects are also passed for local storage.
        /// </summary>
        private async void EmployeesSelectedDoneCommandHandler() {
            try {
                LoggingManager.Enter("EmployeesSelectedDoneCommandHandler", _currentpage);
                BusyCounter = 1;
                SelectedInjuredEmployeesList = new List<PeopleInvolvedInModel>();
                var persons = _selectedInvolvedPeopleListCopy?.Where(x => x.IsSelected).ToList();
                persons = persons ?? new List<PeopleInvolvedInModel>();
                SelectedInjuredEmployeesString = string.Empty;
                _peopleSelectedSting = string.Empty;
                if (persons.Count > 0) {
                    foreach (var personList in persons) {
                        // The string starts empty here, so every name takes the else branch with a
                        // trailing ", ". For example, Ann and Bob give "Ann, Bob, " before the
                        // trim.
                        if (SelectedInjuredEmployeesString.Contains("Select")) {
                            SelectedInjuredEmployeesString += personList.FirstName;
                        }
                        else {
                            SelectedInjuredEmployeesString = SelectedInjuredEmployeesString + personList.FirstName + ", ";
                            _peopleSelectedSting += personList.Id.ToString() + ",";
                        }
                        SelectedInjuredEmployeesList.Add(personList);
                    }
                    // A new list, so that the injury picker bound to it shows the people added above.
                    SelectedInjuredEmployeesList = new List<PeopleInvolvedInModel>(SelectedInjuredEmployeesList);
                    // Removes the last ", ". This runs only when at least one person was ticked.
                    SelectedInjuredEmployeesString = SelectedInjuredEmployeesString.Remove(SelectedInjuredEmployeesString.Length - 2);
                    SelectInjuredEmployeeVisibility = true;
                }
                else
                {
                    // Nobody ticked: the medication section is hidden and an empty id string is
                    // still saved, which clears the list.
                    SelectedInjuredEmployeesString = "Selectd None  ";
                    MedicationDetailsVisibility = false;
                }
                if (!string.IsNullOrWhiteSpace(_peopleSelectedSting))
                {
                    // Removes the trailing comma from the id list, e.g. "4,9," becomes "4,9".
                    _peopleSelectedSting = _peopleSelectedSting.Remove(_peopleSelectedSting.Length - 1);
                }
                var dto = new ValvodexPeopleInvolvedInAccidentDto {
                    Ids = _peopleSelectedSting,
                    ValvodexIncidentFormId = ValvodexIncidentAccidentModel.Id ?? 0
                };
                
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {
                    
                    await IncidentBoardService.Instance.SaveValvodexPeopleInvolvedInServer(dto);
                }
                else {
                    await IncidentManagementLocalService.Instance.SaveSelectedPeopleInvolvedInjuryToLocal(dto, ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid, persons);
                }
                InjuredPeoplePopUpVisibility = false;
                BusyCounter = 0;
                LoggingManager.Exit("EmployeesSelectedDoneCommandHandler", _currentpage);
            } catch (Exception ex) {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Runs on a background task and returns at once. The save inside is not awaited, so its
        /// failures do not reach this catch.
        /// </summary>
        public void SaveInjuryDetailsToserver(bool isInjurySustained)
        {
            Task.Run(async () => {
                try
                {
                    LoggingManager.Enter("SaveInjuryDetailsToserver", _currentpage);
                    ValvodexIncidentAccidentModel.WereAnyInjuriesSustained = isInjurySustained;
                    SaveValvodexIncidentAccident(false);
                    LoggingManager.Exit("SaveInjuryDetailsToserver", _currentpage);
                }
                catch(Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            });
        }
        private async void EmployeesPopUpCloseCommandHandler() {
            try {
                InjuredPeoplePopUpVisibility = false;
                // Reloads from storage, which discards ticks made in the pop-up without pressing
                // Done.
                LoadPeopleInvolvedList();
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Updates the SVG fill replacements for one body area and redraws the image.
        /// Dictionary.Add throws on a duplicate key, so each region removes its key before adding
        /// it again.
        /// </summary>
        public async Task GetSelectedBodyMapColor(int bodyMapId,bool isSelected)
        {
            try
            {
                LoggingManager.Enter("GetSelectedBodyMapColor", _currentpage);

                // Area 2 is "Other injuries". Selecting it re-applies every other area as
                // selected. Deselecting it re-applies each area's own tick state. The nested calls
                // are not awaited.
                if (bodyMapId == (int)Enumerators.BodyMapPoint.OtherInjuries) // Other Injuries
                {
                    // Resets the published map; the nested calls publish
                    // RepalceStringMapForBodyMap again.
                    BodyMapreplceStrings = new Dictionary<string, string>();
                    if (isSelected)
                    {
                        foreach (var x in BodyMapList)
                        {
                            if (x.Value != (int)Enumerators.BodyMapPoint.OtherInjuries)
                            {
                                GetSelectedBodyMapColor(x.Value,true);
                            }
                        }
                    }
                    else
                    {

                        foreach (var x in BodyMapList)
                        {
                            if (x.Value != (int)Enumerators.BodyMapPoint.OtherInjuries)
                            {
                                GetSelectedBodyMapColor(x.Value, x.IsSelected);
                            }
                        }
                    }

                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.HeadBrainAndSenses) // Head, brains and senses
                {
                    if (isSelected)
                    {
                        // "#5d9cec" is the highlight fill. The key is the placeholder fill
                        // attribute in the SVG that it replaces.
                        RepalceStringMapForBodyMap.Add("fill=\"head_brain_sencesfill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        // While "Other injuries" is ticked, no area loses its highlight. The
                        // deselect returns early and leaves the map unchanged.
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;

                        }
                        else
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"head_brain_sencesfill\"");
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.ArmsAndHands)//Left Arms/hands
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"leftShoulders_fill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"leftShoulders_fill\"");
                        }
                        // The arm highlight also covers the shoulder. Its key was removed just
                        // above so this Add does not throw.
                        RepalceStringMapForBodyMap.Add("fill=\"leftShoulders_fill\"", "fill=\"#5d9cec\"");
                        RepalceStringMapForBodyMap.Add("fill=\"leftArm_hands\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;

                        }
                        else
                        {
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"leftArm_hands\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"leftArm_hands\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"leftShoulders_fill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"leftShoulders_fill\"");
                            }
                            // When the arm is cleared, the shoulder highlight is put back if the
                            // shoulder area (6) is still ticked.
                            var leftShoulderSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.Shoulders).FirstOrDefault();
                            if (leftShoulderSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"leftShoulders_fill\"", "fill=\"#5d9cec\"");
                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.Shoulders) // Left Shoulder
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"leftShoulders_fill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"leftShoulders_fill\"");
                        }
                        RepalceStringMapForBodyMap.Add("fill=\"leftShoulders_fill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }

                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            var leftArmSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.ArmsAndHands).FirstOrDefault();
                            // The shoulder shares its fill key with the left arm. If the arm (4)
                            // is still ticked, the key is kept but set to the colour from
                            // GetHexString(Color.Transparent).
                            if (leftArmSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"leftShoulders_fill\"");
                                String hexColor = GetHexString(Color.Transparent);
                                RepalceStringMapForBodyMap.Add("fill=\"leftShoulders_fill\"", $"fill=\"{hexColor}\"");
                            }
                            else
                            {
                                if (RepalceStringMapForBodyMap.ContainsKey("fill=\"leftShoulders_fill\""))
                                {
                                    RepalceStringMapForBodyMap.Remove("fill=\"leftShoulders_fill\"");
                                }
                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.NeckAndBack) // Neck and back
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"internalorgan_fill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"internalorgan_fill\"");
                        }
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"neck_backfill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"neck_backfill\"");
                        }
                        // Neck and back also sets the internal organ fill: highlight if area 7 is
                        // ticked, otherwise the transparent colour.
                        var internalorgansSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.InternalOrgans).FirstOrDefault();
                        if (internalorgansSelected.IsSelected)
                        {
                            RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", "fill=\"#5d9cec\"");
                        }
                        else
                        {
                            String hexColor = GetHexString(Color.Transparent);
                            RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", $"fill=\"{hexColor}\"");
                        }
                        RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"internalorgan_fill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"internalorgan_fill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"neck_backfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"neck_backfill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"neck_backfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"neck_backfill\"");
                            }
                            var internalorgansSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.InternalOrgans).FirstOrDefault();
                            if (internalorgansSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", "fill=\"#5d9cec\"");
                            }
                            else
                            {

                                RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", $"fill=\"\"");
                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.InternalOrgans) // Internal Organs
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"pelvis_hipsfill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"pelvis_hipsfill\"");
                        }
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"internalorgan_fill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"internalorgan_fill\"");
                        }
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"neck_backfill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"neck_backfill\"");
                        }
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"other_injuriesfill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"other_injuriesfill\"");
                        }
                        // Internal organs also decides the neck/back and pelvis/hips fills from
                        // the tick state of areas 5, 2 and 8. All four keys are cleared first so
                        // every Add below finds its key free.
                        var neckAndBackSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.NeckAndBack).FirstOrDefault();
                        var OtherInjuriesSelcted = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (neckAndBackSelected.IsSelected || OtherInjuriesSelcted.IsSelected)
                        {
                            RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", "fill=\"#5d9cec\"");
                        }
                        else
                        {
                            String hexColor = GetHexString(Color.Transparent);
                            RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", $"fill=\"{hexColor}\"");
                        }
                        var pelvisAndhipsSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.PelvisAndHips).FirstOrDefault();
                        if (pelvisAndhipsSelected.IsSelected)
                        {
                            RepalceStringMapForBodyMap.Add("fill=\"pelvis_hipsfill\"", "fill=\"#5d9cec\"");
                        }
                        else
                        {
                            String hexColor = GetHexString(Color.Transparent);
                            RepalceStringMapForBodyMap.Add("fill=\"pelvis_hipsfill\"", $"fill=\"{hexColor}\"");
                        }
                        
                        RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherInjuriesSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherInjuriesSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"pelvis_hipsfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"pelvis_hipsfill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"internalorgan_fill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"internalorgan_fill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"neck_backfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"neck_backfill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"other_injuriesfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"other_injuriesfill\"");
                            }
                            var neckAndBackSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.NeckAndBack).FirstOrDefault();
                            if (neckAndBackSelected.IsSelected || otherInjuriesSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", "fill=\"#5d9cec\"");

                            }
                            else
                            {
                                String hexColor = GetHexString(Color.Transparent);
                                RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", $"fill=\"{hexColor}\"");
                            }
                            // The fills just set are cleared again and rebuilt from the neck/back
                            // (5) and pelvis/hips (8) ticks. An empty fill value is used when
                            // those are not ticked.
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"internalorgan_fill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"internalorgan_fill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"neck_backfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"neck_backfill\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"pelvis_hipsfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"pelvis_hipsfill\"");
                            }
                            if (neckAndBackSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", "fill=\"#5d9cec\"");
                                RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", "fill=\"#5d9cec\"");

                            }
                            else
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"neck_backfill\"", $"fill=\"\"");
                                RepalceStringMapForBodyMap.Add("fill=\"internalorgan_fill\"", $"fill=\"\"");
                            }
                            var pelvisAndsHipsSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.PelvisAndHips).FirstOrDefault();
                            if (pelvisAndsHipsSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"pelvis_hipsfill\"", "fill=\"#5d9cec\"");
                            }
                            else
                            {
                                RepalceStringMapForBodyMap.Add("fill=\"pelvis_hipsfill\"", $"fill=\"\"");
                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.PelvisAndHips) // Pelvis and hips
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"pelvis_hipsfill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"pelvis_hipsfill\"");
                        }
                        RepalceStringMapForBodyMap.Add("fill=\"pelvis_hipsfill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"pelvis_hipsfill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"pelvis_hipsfill\"");
                            }
                            // If internal organs (7) is still ticked, the pelvis key is kept with
                            // the transparent colour; otherwise the key is removed.
                            var internalOrgansSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.InternalOrgans).FirstOrDefault();
                            if (internalOrgansSelected.IsSelected)
                            {
                                String hexColor = GetHexString(Color.Transparent);
                                RepalceStringMapForBodyMap.Add("fill=\"pelvis_hipsfill\"", $"fill=\"{hexColor}\"");
                            }
                            else
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"pelvis_hipsfill\"");
                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.LegsAndFeet) // Left Legs/Feet
                {
                    if (isSelected)
                    {
                        RepalceStringMapForBodyMap.Add("fill=\"leftLeg_feetfill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"leftLeg_feetfill\"");
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.RightArmsAndHands) // Arms/Hands Right
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"rightshoulder_fill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"rightshoulder_fill\"");
                        }
                        RepalceStringMapForBodyMap.Add("fill=\"rightshoulder_fill\"", "fill=\"#5d9cec\"");
                        RepalceStringMapForBodyMap.Add("fill=\"rightArm_hands\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"rightArm_hands\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"rightArm_hands\"");
                            }
                            if (RepalceStringMapForBodyMap.ContainsKey("fill=\"rightshoulder_fill\""))
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"rightshoulder_fill\"");
                            }
                            // When the right arm is cleared, the shoulder highlight is restored if
                            // the right shoulder (12) is still ticked.
                            var rightShoulderSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.RightShoulders).FirstOrDefault();
                            if (rightShoulderSelected.IsSelected)
                            {
                                String hexColor = GetHexString(Color.Transparent);
                                RepalceStringMapForBodyMap.Add("fill=\"rightshoulder_fill\"", "fill=\"#5d9cec\"");
                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.RightShoulders) // Right Shoulder
                {
                    if (isSelected)
                    {
                        if (RepalceStringMapForBodyMap.ContainsKey("fill=\"rightshoulder_fill\""))
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"rightshoulder_fill\"");
                        }
                        RepalceStringMapForBodyMap.Add("fill=\"rightshoulder_fill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }

                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {

                            var armandhandsSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.RightArmsAndHands).FirstOrDefault();
                            // Same shared key rule as the left side: if the right arm (10) is
                            // still ticked, the shoulder key takes the transparent colour.
                            if (armandhandsSelected.IsSelected)
                            {
                                RepalceStringMapForBodyMap.Remove("fill=\"rightshoulder_fill\"");
                                String hexColor = GetHexString(Color.Transparent);
                                RepalceStringMapForBodyMap.Add("fill=\"rightshoulder_fill\"", $"fill=\"{hexColor}\"");
                            }
                            else
                            {
                                if (RepalceStringMapForBodyMap.ContainsKey("fill=\"rightshoulder_fill\""))
                                {
                                    RepalceStringMapForBodyMap.Remove("fill=\"rightshoulder_fill\"");
                                }

                            }
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }
                else if (bodyMapId == (int)Enumerators.BodyMapPoint.RightLegsAndFeet) // Legs/Feet Right
                {
                    if (isSelected)
                    {
                        RepalceStringMapForBodyMap.Add("fill=\"rightleg_feetfill\"", "fill=\"#5d9cec\"");
                        BodyMapreplceStrings = RepalceStringMapForBodyMap;
                        if (Device.RuntimePlatform == "iOS") {
                            SvgFileName = "Cat.svg";
                        }
                        else {
                            SvgFileName = "bodymap.svg";
                        }
                    }
                    else
                    {
                        var otherSelected = BodyMapList.Where(x => x.Value == (int)Enumerators.BodyMapPoint.OtherInjuries).FirstOrDefault();
                        if (otherSelected.IsSelected)
                        {
                            return;
                        }
                        else
                        {
                            RepalceStringMapForBodyMap.Remove("fill=\"rightleg_feetfill\"");
                            BodyMapreplceStrings = RepalceStringMapForBodyMap;
                            if (Device.RuntimePlatform == "iOS") {
                                SvgFileName = "Cat.svg";
                            }
                            else {
                                SvgFileName = "bodymap.svg";
                            }
                        }
                    }
                }


                LoggingManager.Exit("GetSelectedBodyMapColor", _currentpage);
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Builds an "#AARRGGBB" string from 0–1 colour parts, truncated to 0–255. For example,
        /// R=1, G=0.5, B=0, A=1 gives 255, 127, 0, 255, which is "#FFFF7F00".
        /// </summary>
        public string GetHexString(Color color)
        {
            int red = (int)(color.R * 255);
            int green = (int)(color.G * 255);
            int blue = (int)(color.B * 255);
            int alpha = (int)(color.A * 255);
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);
        }
        #endregion
        #region ***********-----Functions-----***********
        /// <summary>
        /// TO initialize the datas
        /// </summary>
        /// <returns></returns>
        public override async Task InitializeData() {
            try {
                LoggingManager.Enter("InitializeData", _currentpage);
                // Lookups and base data must load before the restraint, PRN and skill lists are
                // built, and those lists before the saved answers are matched against them.
                BusyCounter = BusyCounter + 1;
                await LoadConfiguredSoftLabels();
                await LoadValvodexBaseData();
                LoadRestraints();
                LoadPrns();
                LoadSelfProtectionSkills();
                LoadPeopleInvolvedList();
                await LoadBodyMapDetails();
                if (ValvodexIncidentAccidentModel != null) {
                    if (ValvodexIncidentAccidentModel.ActionId != null) {
                        ManageActionText = "Edit action";
                    }
                    else {
                        ManageActionText = "Add action";
                    }
                    // The Description setter runs here, so the counter and alerts show for a
                    // restored text.
                    Description = ValvodexIncidentAccidentModel?.DescriptionOfIncident == null ? "" : ValvodexIncidentAccidentModel.DescriptionOfIncident;
                    if (ValvodexIncidentAccidentModel.WasRpiUsed != null) {
                        IsRpiRequired = Convert.ToBoolean(ValvodexIncidentAccidentModel.WasRpiUsed);
                    }
                    // Reads IsRpiRequired after the setter above has updated the view.
                    RestriantVisibility = IsRpiRequired;
                    if (IsRpiRequired) {
                        if (ValvodexIncidentAccidentModel.TypeOfRestraint != null) {
                            SelectedRestraint = RestriantsList.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.TypeOfRestraint);
                        }
                        if (!string.IsNullOrWhiteSpace(ValvodexIncidentAccidentModel.RpiUsedDescription)) {
                            RestarintOtherDescription = ValvodexIncidentAccidentModel.RpiUsedDescription;
                        }
                    }
                    if (ValvodexIncidentAccidentModel.WasPrnGiven != null) {
                        IsPnrYesSelected = Convert.ToBoolean(ValvodexIncidentAccidentModel.WasPrnGiven);
                    }
                    if (IsPnrYesSelected) {
                        if (ValvodexIncidentAccidentModel.TypeOfPrn != null) {
                            SelectedPrn = PrnList.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.TypeOfPrn);

                        }
                        // A saved PRN id that is missing from PrnList leaves no selection, and
                        // the rest of the restore continues.
                        if (SelectedPrn?.PrnType == "Other") {
                            PRNDescription = ValvodexIncidentAccidentModel.PrnOtherTypeDetail;
                        }
                    }
                    if (ValvodexIncidentAccidentModel.WereAnyInjuriesSustained != null) {
                        InjurySustainerequiredd = Convert.ToBoolean(ValvodexIncidentAccidentModel.WereAnyInjuriesSustained);
                    }
                    if (ValvodexIncidentAccidentModel.WasAnyPropertyDamage != null) {
                        PropertyDamageYesSelected = Convert.ToBoolean(ValvodexIncidentAccidentModel.WasAnyPropertyDamage);
                    }
                    if (PropertyDamageYesSelected) {
                        ActivityDetails = ValvodexIncidentAccidentModel?.PropertyDamageDetails;
                    }
                    if (ValvodexIncidentAccidentModel.WasFaultyEquipmentInvolved != null) {
                        FaultEquipmentInvolved = Convert.ToBoolean(ValvodexIncidentAccidentModel.WasFaultyEquipmentInvolved);
                    }
                    // Saved forms without a bed rail answer restore only the "taken out of use"
                    // answer. When bed rails were answered, the answered flag is set and the
                    // details are restored as well.
                    if (FaultEquipmentInvolved) {
                        if (ValvodexIncidentAccidentModel.WasBedRailsInvolved == null) {
                            if (ValvodexIncidentAccidentModel.HasEquipmentTakenOutOfUse != null) {
                                if (Convert.ToBoolean(ValvodexIncidentAccidentModel.HasEquipmentTakenOutOfUse)) {
                                    // WasFaultyEquipmentInvolved is true in this branch, so this
                                    // sets "taken out of use" to Yes.
                                    EquipmenUsedRequired = Convert.ToBoolean(ValvodexIncidentAccidentModel.WasFaultyEquipmentInvolved);
                                }
                                else {
                                    EquipmenUsedRequired = false;
                                    EquipemntDescription = ValvodexIncidentAccidentModel.HasEquipmentNotTakenOutOfUseDetails == null ? string.Empty : ValvodexIncidentAccidentModel.HasEquipmentNotTakenOutOfUseDetails;
                                }
                            }
                        }
                        else {
                            _bedRailAnswered = true;
                            if (Convert.ToBoolean(ValvodexIncidentAccidentModel.WasBedRailsInvolved)) {
                                EquipmenUsedRequired = true;
                                BedRailRequired = true;
                                BedRailDetails = ValvodexIncidentAccidentModel.BedRailsDetails == null ? string.Empty : ValvodexIncidentAccidentModel.BedRailsDetails;
                            }
                            else {
                                BedRailRequired = false;
                            }
                            if (ValvodexIncidentAccidentModel.HasEquipmentTakenOutOfUse != null) {
                                _isEquipmentbeenUsed = true;
                                if (Convert.ToBoolean(ValvodexIncidentAccidentModel.HasEquipmentTakenOutOfUse)) {
                                    EquipmenUsedRequired = Convert.ToBoolean(ValvodexIncidentAccidentModel.WasFaultyEquipmentInvolved);
                                }
                                else {
                                    EquipmenUsedRequired = false;
                                    EquipemntDescription = ValvodexIncidentAccidentModel.HasEquipmentNotTakenOutOfUseDetails == null ? string.Empty : ValvodexIncidentAccidentModel.HasEquipmentNotTakenOutOfUseDetails;
                                }
                            }
                        }

                    }
                    if (ValvodexIncidentAccidentModel.WereSelfProtectionSkillsUsed != null) {
                        SelfProtectionSkillRequired = Convert.ToBoolean(ValvodexIncidentAccidentModel.WereSelfProtectionSkillsUsed);
                    }
                    if (SelfProtectionSkillRequired) {
                        if (ValvodexIncidentAccidentModel.TypeOfSelfProtections != null) {
                            SelectedSkill = SelfProtectionSkillsList.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.TypeOfSelfProtections);
                        }
                    }
                    // Sets the answered flags from which model values are non-null, so a reopened
                    // form passes the mandatory check only for questions saved earlier.
                    EditValues();
                }
                BusyCounter = BusyCounter - 1;
                LoggingManager.Exit("InitializeData", _currentpage);
            } catch (Exception ex) {
                BusyCounter = BusyCounter - 1;
                LoggingManager.Error(ex);
            }
        }
        public void LoadRestraints() {
            try {
                LoggingManager.Enter("LoadRestraints", _currentpage);
                RestriantsList = new List<RestraintTypeDto>();
                if (IncidentFormBaseData != null && IncidentFormBaseData.restraintTypes != null && IncidentFormBaseData.restraintTypes.Count > 0) {
                    RestriantsList = IncidentFormBaseData.restraintTypes.OrderBy(x => x.RestriantType).ToList();
                    // Entries whose type contains "other" (case-sensitive) sort last; the rest
                    // stay alphabetical.
                    RestriantsList = RestriantsList.OrderByDescending((x => !x.RestriantType.Contains("Other".ToLower()))).ThenBy((i => i.RestriantType)).ToList();
                }
                LoggingManager.Exit("LoadRestraints", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void LoadPrns() {
            try {
                LoggingManager.Enter("LoadPrns", _currentpage);
                PrnList = new List<PrnTypeDto>();
                if (IncidentFormBaseData != null && IncidentFormBaseData.prnTypes != null && IncidentFormBaseData.prnTypes.Count > 0) {
                    // PRN types are listed in reverse alphabetical order.
                    PrnList = IncidentFormBaseData.prnTypes.OrderByDescending(x => x.PrnType).ToList();
                }
                LoggingManager.Exit("LoadPrns", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        private void LoadSelfProtectionSkills() {
            try {
                LoggingManager.Enter("LoadSelfProtectionSkills", _currentpage);
                SelfProtectionSkillsList = new List<SelfProtectionTypeDto>();
                if (IncidentFormBaseData != null && IncidentFormBaseData.selfProtectionTypes != null && IncidentFormBaseData.selfProtectionTypes.Count > 0) {
                    SelfProtectionSkillsList = IncidentFormBaseData.selfProtectionTypes.OrderBy(x => x.SelfProtectionType).ToList();
                }
                LoggingManager.Exit("LoadSelfProtectionSkills", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Loads every person involved with the form and marks those already saved as injured.
        /// Offline, the saved ids come from local storage and are ticked on the full local list.
        /// Each saved id must be in that list, or the lookup gives null and the tick throws.
        /// </summary>
        public async void LoadPeopleInvolvedList() {
            try {
                LoggingManager.Exit("LoadPeopleInvolvedList", _currentpage);
                BusyCounter = 1;
                SelectedInjuredEmployeesString = "Select  ";
                // The "Select  " value is overwritten at once, so the loop below starts from an
                // empty string.
                SelectedInjuredEmployeesString = string.Empty;
                SelectedInjuredEmployeesList = new List<PeopleInvolvedInModel>();
                var selectedPeopleList = new List<PeopleInvolvedInModel>();
                List<PeopleInvolvedInModel> peopleInvolevd = new List<PeopleInvolvedInModel>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {
                    peopleInvolevd = await IncidentBoardService.Instance.GetPeopleInvolvedfromServer(Convert.ToInt32(ValvodexIncidentAccidentModel.Id));
                }
                else {
                    var selectedPeople = await IncidentManagementLocalService.Instance.GetPeopleInvolevdForAccidentForFormFromLocal(ValvodexIncidentAccidentModel);
                    peopleInvolevd = await IncidentManagementLocalService.Instance.GetAllSelectedPeopleFromLocal(ValvodexIncidentAccidentModel);
                    
                    foreach (var persons in selectedPeople) {
                        var person = peopleInvolevd.FirstOrDefault(x => x.Id == persons.Id);
                        person.IsSelected = true;
                        var index = peopleInvolevd.IndexOf(person);
                        peopleInvolevd[index] = person;
                    }
                }
                if (peopleInvolevd.Count > 0) {
                    if (!peopleInvolevd.Any(x => x.IsSelected)) {
                        SelectedInjuredEmployeesString = "Select  ";
                    }
                    else {
                        foreach (var personList in peopleInvolevd) {
                            if (personList.IsSelected) {
                                if (SelectedInjuredEmployeesString.Contains("Select")) {
                                    SelectedInjuredEmployeesString = personList.FirstName + " ";
                                }
                                else {
                                    SelectedInjuredEmployeesString = SelectedInjuredEmployeesString + ", " + personList.FirstName;
                                }
                                selectedPeopleList.Add(personList);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(SelectedInjuredEmployeesString)) {
                        // Strips a leading comma, then the last character. With one name, "Ann "
                        // becomes "Ann".
                        if (SelectedInjuredEmployeesString[0].Equals(',')) {
                            SelectedInjuredEmployeesString = SelectedInjuredEmployeesString.Substring(1);
                        }
                        SelectedInjuredEmployeesString = SelectedInjuredEmployeesString.Remove(SelectedInjuredEmployeesString.Length - 1);
                    }
                    SelectedInjuredEmployeesList = selectedPeopleList;
                    SelectedInjuredEmployeesList = SelectedInjuredEmployeesList.OrderBy(x => x.FirstName).ToList();
                    SelectInjuredEmployeeVisibility = SelectedInjuredEmployeesList.Count > 0;
                    peopleInvolevd = peopleInvolevd.OrderBy(x => x.FirstName).ToList();
                    // Names are sorted before being changed to sentence case, so the order follows
                    // the stored spelling.
                    peopleInvolevd.ForEach(x => x.FirstName = Helper.ConvertStringToSentanceCase(x.FirstName));
                    SelectedInvolvedPeopleList = peopleInvolevd;
                    // The copy shares the same list instance. Tick changes made while searching
                    // are kept when the filter is cleared.
                    _selectedInvolvedPeopleListCopy = SelectedInvolvedPeopleList;
                }
                else {
                    SelectedInjuredEmployeesString = "None Selected";
                    SelectInjuredEmployeeVisibility = false;
                }
                BusyCounter = 0;

                LoggingManager.Exit("LoadPeopleInvolvedList", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }
        private async Task<List<PeopleInvolvedInModel>> GetAllPeopleInvolved() {
            LoggingManager.Enter("GetAllPeopleInvolved", _currentpage);
            var peopleInvolved = new List<PeopleInvolvedInModel>();
            var employees = await IncidentManagemenetBaseService.Instance.GetAllEmployeesForHome(ValvodexIncidentAccidentModel.HomeId);

            if (employees.Count > 0) {
                peopleInvolved.AddRange(employees);
            }
            var serviceUsers = await IncidentManagemenetBaseService.Instance.GetAllServiceUsersFromHome(ValvodexIncidentAccidentModel.HomeId);
            if (serviceUsers.Count > 0) {
                peopleInvolved.AddRange(serviceUsers);
            }
            var otherPeople = await IncidentManagemenetBaseService.Instance.GetAllOtherPeopleListForHome(ValvodexIncidentAccidentModel.HomeId);
            if (otherPeople.Count > 0) {
                peopleInvolved.AddRange(otherPeople);
            }
            var familyOrFriend = await IncidentManagemenetBaseService.Instance.GetFamilyOrFriendListForHome(ValvodexIncidentAccidentModel.HomeId);
            if (familyOrFriend.Count > 0) {
                peopleInvolved.AddRange(familyOrFriend);
            }
            var visitors = await IncidentManagemenetBaseService.Instance.GetVisitorsListForHome(ValvodexIncidentAccidentModel.HomeId);
            if (visitors.Count > 0) {
                peopleInvolved.AddRange(visitors);
            }
            LoggingManager.Exit("GetAllPeopleInvolved", _currentpage);
            return peopleInvolved;
        }
        /// <summary>
        /// Builds the fixed list of body areas and ticks those saved for SelectedEmployee. With no
        /// employee selected, nothing is fetched and all areas start unticked.
        /// </summary>
        public async Task LoadBodyMapDetails() {

            try {
                LoggingManager.Enter("LoadBodyMapDetails", _currentpage);
                BusyCounter = 1;
                string bodyMaps = string.Empty;
                var pointsList = new List<int>();
                if (SelectedEmployee != null) {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {
                        bodyMaps = await IncidentBoardService.Instance.GetBodyMapPointsFromServer(ValvodexIncidentAccidentModel.Id.Value, SelectedEmployee.Id);
                    }
                    else {
                        bodyMaps = await IncidentManagementLocalService.Instance.GetSelctedBodyMapPointsFromLocal(ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid, SelectedEmployee);
                    }
                    if (!string.IsNullOrWhiteSpace(bodyMaps)) {
                        // Saved points are comma-separated ints, e.g. "3,9" ticks head and left
                        // legs. A non-numeric part throws and the load stops in the catch.
                        foreach (var x in bodyMaps.Split(',').ToList()) {
                            pointsList.Add(Convert.ToInt32(x));
                        }
                    }
                }
                // Values, not list positions, identify the areas. GetSelectedBodyMapColor and the
                // saved points both use these numbers.
                BodyMapList = new List<ServiceUserModel>();
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Head, brain and senses", Value = 3
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Left Arms/hands",
                    Value = 4
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Right Arms/hands",
                    Value = 10
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Neck and back",
                    Value = 5
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Left Shoulders",
                    Value = 6
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Right Shoulders",
                    Value = 12
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Internal organs",
                    Value = 7
                });

                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Pelvis and hips",
                    Value = 8
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Left Legs/feet",
                    Value = 9
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Right Legs/feet",
                    Value = 11
                });
                BodyMapList.Add(new ServiceUserModel() {
                    ServiceUserName = "Other injuries",
                    Value = 2
                });
                // Every area is re-applied in list order. "Other injuries" is last, so its
                // selection state is applied after the others.
                if (pointsList.Count > 0) {
                    foreach (var bodyPoint in BodyMapList) {
                        if (pointsList.Any(x => x.Equals(bodyPoint.Value))) {
                            bodyPoint.IsSelected = true;
                        }
                        else {
                            bodyPoint.IsSelected = false;
                        }
                        await GetSelectedBodyMapColor(bodyPoint.Value, bodyPoint.IsSelected);
                    }
                }
                else
                {
                    // Nothing saved means a fresh map with no fills replaced.
                    RepalceStringMapForBodyMap = new Dictionary<string, string>();
                    BodyMapreplceStrings = RepalceStringMapForBodyMap;
                    if (Device.RuntimePlatform == "iOS") {
                        SvgFileName = "Cat.svg";
                    }
                    else {
                        SvgFileName = "bodymap.svg";
                    }
                }
                LoggingManager.Exit("LoadBodyMapDetails", _currentpage);
                BusyCounter = 0;
            } catch (Exception ex) {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Loads the medical attention levels for SelectedEmployee with their saved ticks, then
        /// that person's body map description. Offline, every saved level id must exist in the base
        /// data list.
        /// </summary>
        public async void LoadMedicationList() {
            try {
                LoggingManager.Enter("LoadMedicationList", _currentpage);
                BusyCounter = 1;
                _medicationListCopy = new List<PeopleInvolvedInModel>();
                SelectedMedicationLevelString = string.Empty;
                _selectedMedicalLevelString = string.Empty;
                var medicationListFromServer = new List<PeopleInvolvedInModel>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {
                    medicationListFromServer = await IncidentBoardService.Instance.GetMedicalAttentionsfromServer(Convert.ToInt32(ValvodexIncidentAccidentModel.Id), SelectedEmployee.Id);
                }
                else {
                    var medicationLevelsfromLocal = await GetIncidentAccidentBaseData();

                    var selectedLocal = await IncidentManagementLocalService.Instance.GetLevelOfMedicationFromLocal(ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid, SelectedEmployee);
                    if (medicationLevelsfromLocal.levelOfMedicalAttention.Count > 0) {
                        if (selectedLocal?.Count > 0 && selectedLocal != null) {
                            var localMedictionLevel = medicationLevelsfromLocal.levelOfMedicalAttention.Select(ConvertMedicationLevelToPeopleInvolvedModel).ToList();
                            foreach (var levels in selectedLocal) {
                                var selectedLocals = localMedictionLevel.Where(x => x.Id == levels).FirstOrDefault();
                                selectedLocals.IsSelected = true;
                                var index = localMedictionLevel.IndexOf(selectedLocals);
                                localMedictionLevel[index] = selectedLocals;
                            }
                            medicationListFromServer.AddRange(localMedictionLevel);
                        }
                        else {
                            var localMedictionLevel = medicationLevelsfromLocal.levelOfMedicalAttention.Select(ConvertMedicationLevelToPeopleInvolvedModel).ToList();
                            medicationListFromServer.AddRange(localMedictionLevel);
                        }
                    }
                }
                if (medicationListFromServer.Count > 0) {
                    medicationListFromServer = medicationListFromServer.OrderBy(x => x.MedicalAttentionLevel).ToList();

                    medicationListFromServer.ForEach(x => x.MedicalAttentionLevel = Helper.ConvertStringToSentanceCase(x.MedicalAttentionLevel));
                    MedicationList = medicationListFromServer;
                    _medicationListCopy = MedicationList;
                    // Names are joined with a leading ",", which the Substring below drops, e.g.
                    // ",Minor,Hospital" becomes "Minor,Hospital". With nothing ticked, the text is
                    // " None Selected" and the first character is dropped too.
                    foreach (var medications in _medicationListCopy) {
                        if (_medicationListCopy.Any(x => x.IsSelected)) {
                            if (medications.IsSelected) {
                                SelectedMedicationLevelString = SelectedMedicationLevelString + "," + medications.MedicalAttentionLevel;
                            }
                        }
                        else {
                            SelectedMedicationLevelString = " None Selected";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(SelectedMedicationLevelString)) {
                    SelectedMedicationLevelString = SelectedMedicationLevelString.Substring(1);
                }
                _selectedMedicalLevelString = SelectedMedicationLevelString;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0) {

                    var dto = await IncidentBoardService.Instance.GetBodyMapDescriptionFromServer(ValvodexIncidentAccidentModel.Id.Value, SelectedEmployee.Id);
                    if (string.IsNullOrWhiteSpace(dto)) {
                        BodyMapDetailsDescription = string.Empty;
                    }
                    else {
                        BodyMapDetailsDescription = dto;
                    }
                }
                else {
                    var localBodyMaps = await IncidentManagementLocalService.Instance.GetBodyMapDescriptionFromoLocal(ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid, SelectedEmployee.Id);
                    if (string.IsNullOrWhiteSpace(localBodyMaps)) {
                        BodyMapDetailsDescription = string.Empty;
                    }
                    else {
                        BodyMapDetailsDescription = localBodyMaps;
                    }
                }
                BusyCounter = 0;
                LoggingManager.Exit("LoadMedicationList", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }
        /// <summary>
        /// Maps the DTO onto the model through a JSON round trip, so only properties with matching
        /// names carry over. Returns null if serialisation fails.
        /// </summary>
        private PeopleInvolvedInModel ConvertMedicationLevelToPeopleInvolvedModel(LevelOfMedicalAttentionDto levelOfMedicalAttention) {
            try {
                return JsonConvert.DeserializeObject<PeopleInvolvedInModel>(JsonConvert.SerializeObject(levelOfMedicalAttention));
            } catch (Exception ex) {
                LoggingManager.Error(ex);
                return null;
            }
        }
        void EditValues() {
            try {
                LoggingManager.Enter("LoadMedicationList", _currentpage);
                if (ValvodexIncidentAccidentModel.WasRpiUsed != null) {
                    _isRpiAnswered = true;
                }
                else {
                    _isRpiAnswered = false;
                }
                if (ValvodexIncidentAccidentModel.WasPrnGiven != null) {
                    _isPNRAnswered = true;
                }
                else {
                    _isPNRAnswered = false;
                }
                if (ValvodexIncidentAccidentModel.WereAnyInjuriesSustained != null) {
                    _isInjurySustainedAnswered = true;
                }
                else {
                    _isInjurySustainedAnswered = false;
                }
                if (ValvodexIncidentAccidentModel.WasAnyPropertyDamage != null) {
                    _isPropertDamagedAnswered = true;
                }
                else {
                    _isPropertDamagedAnswered = false;
                }
                if (ValvodexIncidentAccidentModel.WasFaultyEquipmentInvolved != null) {
                    _isFaultyEquipmentAnswered = true;
                }
                else {
                    _isFaultyEquipmentAnswered = false;
                }
                if (ValvodexIncidentAccidentModel.WereSelfProtectionSkillsUsed != null) {
                    _isSelfProtectionAnswered = true;
                }
                else {
                    _isSelfProtectionAnswered = false;
                }
                LoggingManager.Exit("LoadMedicationList", _currentpage);
            } catch (Exception ex) {
                LoggingManager.Error(ex);
            }

        }
        #endregion
    }
}
