/*
 * Loads incident form lookup data and saves a Valvodex incident/accident record for a
 * Xamarin.Forms view model. Base-data loads refresh the local copy from the server when the
 * network check passes, then read the local copy, so offline callers get the last stored data. A
 * save copies the bound model into a DTO, sends it to the server when online, writes it locally,
 * and registers new offline records for the dashboard. Online saves with an Id then reload the
 * record from the server and replace the bound model. Exceptions are logged and not rethrown.
 */
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Evsavik.Controls.NetworkConnectionIdentifier;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// Both property setters raise change notifications on every assignment, even when the new
    /// value equals the old one.
    /// </summary>
    public class ValvodexIncidentFormViewModelBase : ViewModelBase
    {
        private IncidentFormBaseData _incidentFormBaseData;
        private ValvodexIncidentAccidentModel _valvodexIncidentAccidentModel;
        public IncidentFormBaseData IncidentFormBaseData
        {
            get { return _incidentFormBaseData; }
            set
            {
                _incidentFormBaseData = value;
                OnPropertyChanged(nameof(IncidentFormBaseData));
            }
        }
        public ValvodexIncidentAccidentModel ValvodexIncidentAccidentModel
        {
            get { return _valvodexIncidentAccidentModel; }
            set
            {
                _valvodexIncidentAccidentModel = value;
                OnPropertyChanged(nameof(ValvodexIncidentAccidentModel));
            }
        }

        /// <summary>
        /// Returns the local base data after an optional server refresh and does not set the
        /// IncidentFormBaseData property.
        /// </summary>
        public async Task<IncidentFormBaseData> GetIncidentAccidentBaseData()
        {
            try
            {
                LoggingManager.Enter();

                if (NetworkConnectionStatus())
                {
                    var incidentFormBaseData = await IncidentManagemenetBaseService.Instance.GetBaseDataFromServer();
                    // A null server result skips only the local write; the local read below still
                    // runs.
                    if (incidentFormBaseData != null)
                    {
                        await IncidentManagemenetBaseService.Instance.LoadValvodexBaseDataToLocal(incidentFormBaseData);
                    }
                }
                var baseData = await IncidentManagemenetBaseService.Instance.GetBaseDataFromLocal();
                LoggingManager.Exit();
                return baseData;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Callers get an empty object rather than null on failure, and LoggingManager.Exit
                // is not called on this path.
                return new IncidentFormBaseData();
            }
        }
        //добавила Сохранение for Valvodexinident
        public async Task SaveValvodexIncidentAccident(bool isFromDiscard = false)
        {
            ValvodexIncidentAccident valvodexIncidentDtoDeserializedDto;
            try
            {
                // A discard marks the record inactive with false; a normal save sets IsActive to
                // null instead.
                if (isFromDiscard)
                    ValvodexIncidentAccidentModel.IsActive = false;
                else
                    ValvodexIncidentAccidentModel.IsActive = null;
                // The JSON round trip copies the model into a separate ValvodexIncidentAccident
                // DTO by matching property names, so later Id changes must be written to both
                // objects.
                var modelString = JsonConvert.SerializeObject(ValvodexIncidentAccidentModel);
                valvodexIncidentDtoDeserializedDto = JsonConvert.DeserializeObject<ValvodexIncidentAccident>(modelString);
                //if we have a internet connection valvodex incident data would be saved in Server
                if (NetworkConnectionStatus())
                {
                    //whether the form has Id or new or not,we have to save the data to Server; based on the Id here we are 
                    //getting the guid table,the guid identification is for saving in local and retrieving in syn service
                    if (valvodexIncidentDtoDeserializedDto.Id != null && valvodexIncidentDtoDeserializedDto.Id != 0)
                    {
                        // An Id of null or 0 means a new record. For an existing record, the Id
                        // returned by the server overwrites the Id on both the model and the DTO
                        // before the local save.
                        var encidentDataForServerId = await IncidentBoardService.Instance.SaveWantonIncidentAccident(valvodexIncidentDtoDeserializedDto);
                        ValvodexIncidentAccidentModel.Id = encidentDataForServerId;
                        valvodexIncidentDtoDeserializedDto.Id = encidentDataForServerId;
                    }
                    else
                    {
                        //if accident form is new we are calling it as new task and awaiting it, so the Id is in place before the local save
                        //now we are getting the guid for local db comparision for further updation
                        await Task.Run(async delegate
                        {
                            try
                            {
                                //here the response will be the Id or not, if the internet connection is good the Id should be filled
                                var encidentDataForServerId = await IncidentBoardService.Instance.SaveWantonIncidentAccident(valvodexIncidentDtoDeserializedDto);
                                // The local save below waits for this, so a returned server Id is
                                // stored with the local row. Server errors are logged here and the
                                // local save still runs.
                                ValvodexIncidentAccidentModel.Id = encidentDataForServerId;
                                // Both objects get the Id, because the DTO is what is saved
                                // locally and the model is what the reload below checks.
                                valvodexIncidentDtoDeserializedDto.Id = encidentDataForServerId;
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.Error(ex);
                            }
                        });
                    }


                }

                //saving the incident data to local sqlite table
                var valvodexLocalGuid = await IncidentManagementLocalService.Instance.SaveValvodexIncidentAccidentInLocal(valvodexIncidentDtoDeserializedDto);
                // The network status is checked again here rather than reused, so it can differ
                // from the check made before the server save.
                if (!NetworkConnectionStatus())
                {
                    // Only offline records that still have no server Id get the local guid and a
                    // dashboard entry.
                    if (valvodexIncidentDtoDeserializedDto.Id == null || valvodexIncidentDtoDeserializedDto.Id == 0)
                    {
                        valvodexIncidentDtoDeserializedDto.ValvodexIncidentAccidentGuid = valvodexLocalGuid;
                        await IncidentManagementLocalService.Instance.CreateANewFromForDashboard(valvodexIncidentDtoDeserializedDto);
                    }

                }

                // Every save that reaches this point stores the local guid on the bound model.
                ValvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid = valvodexLocalGuid;
                if (NetworkConnectionStatus())
                {
                    // The reload needs a server Id. A new record saved online has one only if the
                    // server call above returned it.
                    if (ValvodexIncidentAccidentModel.Id != null && ValvodexIncidentAccidentModel.Id != 0)
                    {
                        var data = await IncidentBoardService.Instance.GetValvodexIncidnetAccidentBasedOnFormId(Convert.ToInt32(ValvodexIncidentAccidentModel.Id));
                        if (data != null)
                        {
                            await IncidentManagementLocalService.Instance.SaveValvodexIncidentAccidentInLocal(data);
                            // The freshly saved server copy is read back from the local store by
                            // form Id and replaces the bound model, which raises a change
                            // notification.
                            ValvodexIncidentAccidentModel = await IncidentManagementLocalService.Instance.GetSwantIncidnetFormDetailsFromLocalBasedOnFormId(Convert.ToInt32(ValvodexIncidentAccidentModel.Id));
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same refresh as GetIncidentAccidentBaseData, but it also refreshes fall types and
        /// assigns the result to IncidentFormBaseData.
        /// </summary>
        public async Task LoadValvodexBaseData()
        {
            try
            {
                if (NetworkConnectionStatus())
                {
                    
                    var incidentFormBaseData = await IncidentManagemenetBaseService.Instance.GetBaseDataFromServer();
                    if (incidentFormBaseData != null)
                    {
                        await IncidentManagemenetBaseService.Instance.LoadValvodexBaseDataToLocal(incidentFormBaseData);
                    }

                    #region Fall Types
                    
                    var fallTypes = await IncidentBoardService.Instance.GetFallTypesFromServer();
                    // A null or empty fall-type list leaves the locally stored list unchanged.
                    if (fallTypes != null && fallTypes.Count > 0)
                    {
                        await IncidentManagemenetBaseService.Instance.LoadFallTypesListToLocal(fallTypes);
                    }
                    #endregion
                }
                // This read also runs offline, but an exception from any server call skips it and
                // leaves the property unchanged.
                var incidentFormBaseDataLocal = await IncidentManagemenetBaseService.Instance.GetBaseDataFromLocal();
                IncidentFormBaseData = incidentFormBaseDataLocal;
                
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Reads only local storage and never contacts the server, so it works offline.
        /// </summary>
        public async Task LoadValvodexBaseDataFromLocal()
        {
            try
            {
                IncidentFormBaseData = await IncidentManagemenetBaseService.Instance.GetBaseDataFromLocal();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
