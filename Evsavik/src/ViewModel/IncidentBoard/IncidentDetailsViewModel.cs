/*
 * Backs an incident form step that captures the date, time, on- or off-site location, location
 * type, near-miss flag and activity details, then writes them into a shared incident model before
 * moving to the incident type step. The constructor starts InitializeData in the background.
 * InitializeData loads base data, builds the two-entry location list and copies any saved values
 * from the model back into bindable properties. Choosing a location rebuilds the location-type
 * list from the base data, and choosing a type decides whether activity details are shown and
 * required. The command handler checks the inputs in a fixed order, copies them into the model,
 * saves it and navigates on with the same model instance.
 */
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Helpers.Enums;
using Evsavik.Models.IncidentBoard;
using Evsavik.ViewModel;
using Evsavik.Views.IncidentBoard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// Each property setter raises a change notification by name so bound controls refresh. Some
    /// setters also cascade into other properties, so one assignment to SelectedLocation can
    /// rebuild LocationTypesList and change SelectedLocationType and ActivityDetailsVisibility.
    /// </summary>
    public class IncidentDetailsViewModel : ValvodexIncidentFormViewModelBase
    {
        #region Member variables
        private bool _locationTypeVisibility;
        private bool _activityDetailsVisibility;
        /// <summary>
        /// DateTimeControVisibilities keeps these two flags opposite, so the picker and the entry
        /// are never shown together.
        /// </summary>
        private bool _datePickerEntryVisibility, _datePickerVisibility;
        /// <summary>
        /// _isANearMiss holds an image file name rather than a bool; "check.png" counts as a near
        /// miss when saving, and any other value counts as not.
        /// </summary>
        private string _activityDetails, _isANearMiss, _dateOfInsidentString;
        private DateTime _dateOfIncident;
        private TimeSpan _timeOfIncident;
        private List<LocationModel> _locationsList;
        private List<LocationTypeModel> _locationTypesList;
        private LocationModel _selectedLocation;
        private LocationTypeModel _selectedLocationType;
        /// <summary>
        /// Navigation stack that the command handler uses to push the next step.
        /// </summary>
        private INavigation _navigation;
        #endregion Member variables

        #region Constructor
        public IncidentDetailsViewModel(INavigation navigation, ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                LoggingManager.Enter("IncidentDetailsViewModel-Constructor", "IncidentDetailsViewModel");
                _navigation = navigation;
                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;
                // InitializeData is started without being awaited, so the constructor returns
                // before base data and saved values are loaded, and the command below can exist
                // while loading is still running.
                Task.Run(InitializeData);
                GoToIncidentTypeCommand = new RelayCommand(GoToIncidentTypeCommandHandler);
                LoggingManager.Exit("IncidentDetailsViewModel-Constructor", "IncidentDetailsViewModel");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        #endregion Constructor

        #region Public Properties
        public bool DatePickerEntryVisibility
        {
            get { return _datePickerEntryVisibility; }
            set
            {
                _datePickerEntryVisibility = value;
                OnPropertyChanged(nameof(DatePickerEntryVisibility));
            }
        }

        public bool DatePickerVisibility
        {
            get { return _datePickerVisibility; }
            set
            {
                _datePickerVisibility = value;
                OnPropertyChanged(nameof(DatePickerVisibility));
            }
        }

        public bool LocationTypeVisibility
        {
            get { return _locationTypeVisibility; }
            set
            {
                _locationTypeVisibility = value;
                OnPropertyChanged(nameof(LocationTypeVisibility));
            }
        }

        public string ActivityDetails
        {
            get { return _activityDetails; }
            set
            {
                _activityDetails = value;
                OnPropertyChanged(nameof(ActivityDetails));
            }
        }

        public string IsANearMiss
        {
            get { return _isANearMiss; }
            set
            {
                _isANearMiss = value;
                OnPropertyChanged(nameof(IsANearMiss));
            }
        }

        public DateTime DateOfIncident
        {
            get { return _dateOfIncident; }
            set
            {
                _dateOfIncident = value;
                OnPropertyChanged(nameof(DateOfIncident));
            }
        }
        public string DateOfIncidentString
        {
            get { return _dateOfInsidentString; }
            set
            {
                _dateOfInsidentString = value;
                OnPropertyChanged(nameof(DateOfIncidentString));
            }
        }

        public TimeSpan TimeOfIncident
        {
            get { return _timeOfIncident; }
            set
            {
                _timeOfIncident = value;
                OnPropertyChanged(nameof(TimeOfIncident));
            }
        }

        public bool ActivityDetailsVisibility
        {
            get { return _activityDetailsVisibility; }
            set
            {
                _activityDetailsVisibility = value;
                OnPropertyChanged(nameof(ActivityDetailsVisibility));
            }
        }

        public List<LocationModel> LocationsList
        {
            get { return _locationsList; }
            set
            {
                _locationsList = value;
                OnPropertyChanged(nameof(LocationsList));
            }
        }

        public List<LocationTypeModel> LocationTypesList
        {
            get { return _locationTypesList; }
            set
            {
                _locationTypesList = value;
                OnPropertyChanged(nameof(LocationTypesList));
            }
        }

        /// <summary>
        /// A non-null location rebuilds the type list for that group, which can also reselect the
        /// saved type. Null only hides the type picker and leaves LocationTypesList and
        /// SelectedLocationType as they were.
        /// </summary>
        public LocationModel SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                _selectedLocation = value;
                OnPropertyChanged(nameof(SelectedLocation));
                if (SelectedLocation != null)
                {
                    LoadLocationTypes(SelectedLocation);
                }
                else
                {
                    LocationTypeVisibility = false;
                }
            }
        }

        public LocationTypeModel SelectedLocationType
        {
            get { return _selectedLocationType; }
            set
            {
                _selectedLocationType = value;
                OnPropertyChanged(nameof(SelectedLocationType));
                // Activity details are shown only for these two exact, case-sensitive names; any
                // other type, or none, hides the field, and the handler then does not require the
                // text.
                if (SelectedLocationType != null && (SelectedLocationType.LocationTypeName == "Indoor activity" || SelectedLocationType.LocationTypeName == "Outdoor activity"))
                {
                    ActivityDetailsVisibility = true;
                }
                else
                {
                    ActivityDetailsVisibility = false; 
                }
            }
        }

        /// <summary>
        /// InitializeData uses this only to pass the restored date to the view.
        /// </summary>
        public IncidentDetailsView IncidentDetailsView { get; set; }
        public RelayCommand GoToIncidentTypeCommand { get; set; }
        #endregion Public Properties

        #region Public Methods
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("IncidentDetailsViewModel-InitializeData", "IncidentDetailsViewModel");
                // BusyCounter is set to 1 here and back to 0 on both the normal path and the
                // exception path.
                BusyCounter = 1;
                // Default to not a near miss, so the image has a value even when there is no model
                // or a later step throws.
                IsANearMiss = "uncheck.png";
                // Base data must be loaded before the model is restored, because the location
                // lookup below and LoadLocationTypes both read
                // IncidentFormBaseData.incidentLocations.
                await LoadValvodexBaseData();
                // LocationsList must exist before the SelectedLocation lookups below.
                await LoadLocations();
                if (ValvodexIncidentAccidentModel != null)
                {
                    // The stored value is a UTC instant written by the command handler. Its
                    // DateTime has Unspecified kind, which ToLocalTime treats as UTC; for example,
                    // at UTC+2 a stored 12:30 +00:00 becomes 14:30 local.
                    if (ValvodexIncidentAccidentModel.DateOfIncident != null)
                    {
                        // IncidentDetailsView may not be set yet when this line runs, since
                        // InitializeData runs without awaiting; if it is still null the call
                        // is skipped and the rest of the loading continues.
                        DateOfIncident = ValvodexIncidentAccidentModel.DateOfIncident.Value.DateTime.ToLocalTime();
                        // A saved date shows the entry instead of the picker. The else branch
                        // leaves both visibilities unchanged.
                        DateTimeControVisibilities(false);
                        IncidentDetailsView?.LoadFormIncidentDate(ValvodexIncidentAccidentModel.DateOfIncident.Value.DateTime.ToLocalTime());
                    }
                    else
                    {
                        // With no saved date, the current time is used, so the handler's date
                        // check passes without a user choice.
                        DateOfIncident = DateTime.Now;
                    }

                    // Time is rebuilt only when both parts were saved; for example, hour 9 and
                    // minute 5 give 09:05. If either part is missing, TimeOfIncident keeps its
                    // default and the handler reports it as empty.
                    if (ValvodexIncidentAccidentModel.HourWhenTimeOfIncident != null && ValvodexIncidentAccidentModel.MinuteWhenTimeOfIncident != null)
                    {
                        TimeSpan hours = TimeSpan.FromHours(ValvodexIncidentAccidentModel.HourWhenTimeOfIncident.Value);

                        TimeOfIncident = hours.Add(TimeSpan.FromMinutes(ValvodexIncidentAccidentModel.MinuteWhenTimeOfIncident.Value));
                    }

                    if (ValvodexIncidentAccidentModel.IncidentLocationId != null)
                    {
                        // The saved id refers to a location-type DTO, and its OnOrOffSite value
                        // picks which of the two location entries to select. That selection then
                        // loads the types, and LoadLocationTypes reselects this id. An id missing
                        // from the base data leaves both selections empty.
                        IncidentLocationDto incidentLocation = IncidentFormBaseData.incidentLocations.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.IncidentLocationId);

                        if (incidentLocation?.OnOrOffSite == (int)Enumerators.ValvodexIncidentMainLocations.OnSite)
                        {
                            SelectedLocation = LocationsList.FirstOrDefault(x => x.Name == "On site");
                        }
                        else if (incidentLocation?.OnOrOffSite == (int)Enumerators.ValvodexIncidentMainLocations.OffSite)
                        {
                            SelectedLocation = LocationsList.FirstOrDefault(x => x.Name == "Off site");
                        }
                    }

                    // A missing flag converts to false and shows the unchecked image.
                    IsANearMiss = Convert.ToBoolean(ValvodexIncidentAccidentModel.ThisWasNearMiss) ? "check.png" : "uncheck.png";

                    // Blank saved details leave ActivityDetails as it was rather than overwriting
                    // it.
                    if (!string.IsNullOrWhiteSpace(ValvodexIncidentAccidentModel.LocationDetails))
                    {
                        ActivityDetails = ValvodexIncidentAccidentModel.LocationDetails;
                    }
                }
                BusyCounter = 0;
                LoggingManager.Exit("IncidentDetailsViewModel-InitializeData", "IncidentDetailsViewModel");
            }
            catch (Exception exception)
            {
                BusyCounter = 0;
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Passing true shows the picker and hides the entry, and false does the reverse, so
        /// exactly one of the two is visible.
        /// </summary>
        public void DateTimeControVisibilities(bool isPickerVisible)
        {
            DatePickerVisibility = isPickerVisible;
            DatePickerEntryVisibility = !DatePickerVisibility;
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Contains no await and finishes synchronously. After sorting by name the list is "Off
        /// site" then "On site", because "Of" sorts before "On".
        /// </summary>
        private async Task LoadLocations()
        {
            try
            {
                LoggingManager.Enter("LoadLocations", "IncidentDetailsViewModel");
                LocationsList = new List<LocationModel>();
                LocationsList.Add(new LocationModel { Name = "On site" });
                LocationsList.Add(new LocationModel { Name = "Off site" });
                LocationsList = LocationsList.OrderBy(x => x.Name).ToList();
                LoggingManager.Exit("LoadLocations", "IncidentDetailsViewModel");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void LoadLocationTypes(LocationModel locationModel)
        {
            try
            {
                LoggingManager.Enter("LoadLocationTypes", "IncidentDetailsViewModel");
                // Starting from an empty list means that a missing location, missing base data or
                // an unrecognised location name all end with no types and the picker hidden.
                LocationTypesList = new List<LocationTypeModel>();
                if (locationModel != null && this.IncidentFormBaseData != null && IncidentFormBaseData.incidentLocations != null && IncidentFormBaseData.incidentLocations.Count > 0)
                {
                    if (locationModel.Name == "On site")
                    {
                        // Keeps only the base-data DTOs whose OnOrOffSite matches the chosen group
                        // and maps each one to a LocationTypeModel.
                        LocationTypesList = IncidentFormBaseData.incidentLocations.ToList()
                           .Where(x => x.OnOrOffSite == (int)Enumerators.ValvodexIncidentMainLocations.OnSite)
                           .Select(ConvertLocationDtoToModel).ToList();
                    }
                    else if (locationModel.Name == "Off site")
                    {
                        LocationTypesList = IncidentFormBaseData.incidentLocations.ToList()
                           .Where(x => x.OnOrOffSite == (int)Enumerators.ValvodexIncidentMainLocations.OffSite)
                           .Select(ConvertLocationDtoToModel).ToList();
                    }
                }

                if (LocationTypesList != null && LocationTypesList.Count > 0)
                {
                    // Types are sorted by Name before display, and the picker is shown only when
                    // at least one type exists.
                    LocationTypesList = LocationTypesList.OrderBy(x => x.Name).ToList();
                    LocationTypeVisibility = true;
                }
                else
                {
                    LocationTypeVisibility = false;
                }

                // Reselects the saved location type after the list is rebuilt and sorted (a new
                // list clears the picker's selection). If the saved id belongs to the other site
                // group, FirstOrDefault gives null and the type must be chosen again.
                if (ValvodexIncidentAccidentModel != null)
                {
                    if (ValvodexIncidentAccidentModel.IncidentLocationId != null)
                    {
                        SelectedLocationType = LocationTypesList.FirstOrDefault(x => x.Id == ValvodexIncidentAccidentModel.IncidentLocationId);
                    }
                }
                LoggingManager.Exit("LoadLocationTypes", "IncidentDetailsViewModel");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Name is copied into both Name and LocationTypeName; the SelectedLocationType setter
        /// compares LocationTypeName to decide whether activity details are needed.
        /// </summary>
        private LocationTypeModel ConvertLocationDtoToModel(IncidentLocationDto incidentLocationDto)
        {
            LocationTypeModel locationTypeModel = new LocationTypeModel()
            {
                Id = incidentLocationDto.Id,
                LookupKey = incidentLocationDto.LookupKey,
                OnOrOffSite = incidentLocationDto.OnOrOffSite,
                Name = incidentLocationDto.Name,
                LocationTypeName = incidentLocationDto.Name
            };
            return locationTypeModel;
        }

        /// <summary>
        /// Runs as async void, so nothing awaits it; any exception is caught here, logged, and
        /// BusyCounter is reset to 0.
        /// </summary>
        private async void GoToIncidentTypeCommandHandler()
        {
            try
            {
                LoggingManager.Enter("GoToIncidentTypeCommandHandler", "IncidentDetailsViewModel");
                BusyCounter = 1;
                // Checks run in this order and stop at the first failure. Each one resets
                // BusyCounter to 0 before showing its message, so the form is not left busy while
                // the user reads it.
                if (DateOfIncident == default)
                {
                    BusyCounter = 0;
                    await Helper.InformUser("Date of incident cannot be empty");
                    return;
                }
                else if (TimeOfIncident == default)
                {
                    BusyCounter = 0;
                    await Helper.InformUser("Time of incident cannot be empty");
                    return;
                }
                else if (SelectedLocation == null)
                {
                    BusyCounter = 0;
                    await Helper.InformUser("Select a location");
                    return;
                }
                else if (SelectedLocationType == null)
                {
                    BusyCounter = 0;
                    await Helper.InformUser("Select a type of location");
                    return;
                }
                else if (ActivityDetailsVisibility == true && string.IsNullOrWhiteSpace(ActivityDetails))
                {
                    BusyCounter = 0;
                    await Helper.InformUser("Please enter activity details");
                    return;
                }

                // Local date and time become UTC before storing, and InitializeData reverses this
                // with ToLocalTime; for example, at UTC+2, 14:30 local is stored as 12:30 UTC.
                ValvodexIncidentAccidentModel.DateOfIncident = new DateTimeOffset(DateOfIncident).UtcDateTime;
                
                // Only the hour and minute components are kept; for example, 09:05 gives 9 and 5.
                ValvodexIncidentAccidentModel.HourWhenTimeOfIncident = TimeOfIncident.Hours;
                ValvodexIncidentAccidentModel.MinuteWhenTimeOfIncident = TimeOfIncident.Minutes;
                ValvodexIncidentAccidentModel.IncidentLocationId = SelectedLocationType?.Id;
                // ActivityDetails is stored even while the field is hidden, so text entered for an
                // earlier activity type stays in the model.
                ValvodexIncidentAccidentModel.LocationDetails = ActivityDetails;
                // The near-miss flag is derived from the image name held in IsANearMiss.
                ValvodexIncidentAccidentModel.ThisWasNearMiss = IsANearMiss == "check.png";

                // The model is saved before navigating, and the next view receives the same model
                // instance with these values.
                await SaveValvodexIncidentAccident(false);

                await Helper.NavigateToAsync(new IncidentTypeView(ValvodexIncidentAccidentModel), _navigation);
                // BusyCounter is reset to 0 only after navigation completes.
                BusyCounter = 0;
                LoggingManager.Exit("GoToIncidentTypeCommandHandler", "IncidentDetailsViewModel");
            }
            catch (Exception exception)
            {
                BusyCounter = 0;
                LoggingManager.Error(exception);
            }
        }
        #endregion Private Methods
    }
}
