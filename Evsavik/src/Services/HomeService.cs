/*
 * Fetches lookup lists and per-user data for the incident and home screens through authorised GET
 * calls, and posts the user's GPS location. Each method makes one awaited call through a static
 * API wrapper and returns that result unchanged. Any exception is written to LoggingManager and
 * becomes a null result, so callers cannot tell a thrown failure from a null reply and must check
 * for null. The class keeps no state of its own, and callers reach it through the shared Instance
 * field.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evsavik.Common.ApiWrappers;
using Evsavik.Dtos;
using Evsavik.Helpers;

namespace Evsavik.Services
{
    public class HomeService
    {
        /// <summary>
        /// Returns the list from the GetUserHomes route exactly as the wrapper gives it. Any
        /// exception from the call or from reading its result is logged and gives null, not an
        /// empty list, so callers must treat null as a possible answer.
        /// </summary>
        public async Task<List<HomeListItem>> GetUserHomes()
        {
            try
            {
                var response = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<HomeListItem>>("api/Homes/GetUserHomes");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<Household>> GetHouseholds()
        {
            try
            {
                var response = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<Household>>("api/IncidentManagement/GetHouseholds");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Awaiting inside the try is what makes the catch work: returning the task without await
        /// would let a faulted call reach the caller as an exception instead of null.
        /// </summary>
        public async Task<List<ServiceUser>> GetServiceUsers()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ServiceUser>>("api/IncidentManagement/GetServiceUsers");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// A single shared instance. Because the class has no fields, sharing it across callers
        /// carries no state from one call to the next.
        /// </summary>
        public static readonly HomeService Instance = new HomeService();
        /// <summary>
        /// Hurt types come from the NewSeriousInjury lookup route, not the IncidentManagement
        /// routes used by most methods here. The handling is the same: the result is returned as
        /// is, or null on any exception.
        /// </summary>
        public async Task<List<HurtType>> GetPersonHurts()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<HurtType>>("api/NewSeriousInjury/GetHurtTypeLookup");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<IncidentWay>> GetIncidentWays()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<IncidentWay>>("api/IncidentManagement/GetIncidentWays");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<AbuseActionTaken>> GetActionsTaken()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AbuseActionTaken>>("api/IncidentManagement/GetActionsTaken");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Locations come from the AccidentGeneralDetails route. The list is returned unchanged, or
        /// null when the call throws.
        /// </summary>
        public async Task<List<AccidentLocation>> GetLocations()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AccidentLocation>>("api/AccidentGeneralDetails/GetLocations");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<MedicalIntervention>> GetMedicalInterventions()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<MedicalIntervention>>("api/IncidentManagement/GetMedicalInterventions");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// serviceUserId is an int, so it is put into the query string with no escaping. For
        /// example, 42 gives api/IncidentManagement/GetSummary?serviceUserId=42. Any value,
        /// including zero or a negative id, is sent as it is.
        /// </summary>
        public async Task<List<SummaryData>> GetSummaryData(int serviceUserId)
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<SummaryData>>($"api/IncidentManagement/GetSummary?serviceUserId={serviceUserId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        public async Task<List<ReasonForAdmission>> GetReasons()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ReasonForAdmission>>("api/IncidentManagement/GetReasons");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        public async Task<List<PlaceOfCare>> GetPlaces()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<PlaceOfCare>>("api/IncidentManagement/GetPlaces");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        public async Task<List<DiscusionSendToHospital>> GetDecisions()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<DiscusionSendToHospital>>("api/IncidentManagement/GetDecisions");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<TreatmentReceived>> GetTreatments()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<TreatmentReceived>>("api/IncidentManagement/GetTreatments");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the reads above, this posts through ApiWrapperForHomeVisit, with GpsLocationDto
        /// as the body type, and returns the response as a raw string, or null on any exception.
        /// </summary>
        public async Task<string> SaveUserLocation(GpsLocationDto gpsLocationDto)
        {
            try
            {
                return await ApiWrapperForHomeVisit.PostentityToApi<GpsLocationDto>("api/ManagerHomeVisitReport/AddOrUpdateUserLocation", gpsLocationDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
    }
}
