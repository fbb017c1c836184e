using System.Collections.Generic;
using Evsavik.Dtos;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Dtos.Audits;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Models.HomeVisit;

namespace Evsavik.Helpers
{
    /// <summary>
    /// Static session and navigation state shared by the pages, view models and services: who is
    /// signed in and against which company, the chosen home, audit and question, flags telling a
    /// page where the user came from, and look-up lists loaded once for the incident forms.
    /// Nothing here is saved; App copies the session back from Application.Current.Properties
    /// at start. The pages and view models kept here are in the second piece of this class.
    /// </summary>
    public static partial class ApplicationContext
    {
        #region Session

        public static string AccessToken { get; set; }

        /// <summary>
        /// Company (client) address with "backend/", the base of every API call.
        /// </summary>
        public static string CurrentCompanyUrl { get; set; }

        public static string CurrentCompanyLogo { get; set; }

        /// <summary>
        /// Client id the company was identified by; the sign-in page checks the user's mobile
        /// access role against it.
        /// </summary>
        public static long ClientId { get; set; }

        public static int RoleId { get; set; }

        public static int CurrentLoggedInUsedId { get; set; }

        public static string CurrentLoggedUserName { get; set; }

        /// <summary>
        /// Screen size in device-independent units, set by the platform head at start.
        /// </summary>
        public static double ScreenHeight { get; set; }

        public static double ScreenWidth { get; set; }

        public static bool IsDataSyncing { get; set; }

        public static bool IsTrustRiskLevelsEnabled { get; set; }

        #endregion

        #region Selection

        public static int CurrentHomeId { get; set; }

        public static string CurrentHomeName { get; set; }

        public static string SelectedHome { get; set; }

        public static string SelectedRoom { get; set; }

        public static string CurrentViewName { get; set; }

        public static GenericAuditsModel CurrentGenericAuditsModel { get; set; }

        public static RoomDetailsModel CurrentRoomDetailsModel { get; set; }

        public static int CurrentSelectedQuestionInstanceId { get; set; }

        public static string selectedQuestionId { get; set; }

        public static GenericAuditSectionModel selectedSection { get; set; }

        public static AuditSectionFolderDto SelectedAuditSectionFolder { get; set; }

        public static AuditV2 SelectedAuditDetails { get; set; }

        public static ActionsModel SelectedAction { get; set; }

        public static ActionPlanViewFiltersDto ActionFilters { get; set; }

        /// <summary>
        /// Audit lists cached for the chosen home; cleared when another home is chosen.
        /// </summary>
        public static List<GenericAuditsModel> AuditsByHouse { get; set; }

        public static List<GenericAuditsModel> ReceivedAudits { get; set; }

        public static List<HomeListItem> HomesList { get; set; }

        public static string IncidentActionGuid { get; set; }

        public static string ValvodexInsidentActionId { get; set; }

        #endregion

        #region Navigation flags

        public static bool IsCommentChanged { get; set; }

        public static bool IsFromActionRequiredView { get; set; }

        public static bool IsFromAddEmployeePage { get; set; }

        public static bool IsFromCompletePage { get; set; }

        public static bool IsFromDiscardPage { get; set; }

        public static bool IsFromGenericDashBoard { get; set; }

        public static bool IsFromHomeSelection { get; set; }

        public static bool IsFromInprogressPage { get; set; }

        public static bool IsFromInstancesPage { get; set; }

        public static bool IsFromNewServiceUserPage { get; set; }

        public static bool IsFromQuestionsPage { get; set; }

        public static bool IsFromSetTabbedPage { get; set; }

        public static bool IsGenericAuditViewModel { get; set; }

        public static bool IsRefreshIncidentBoardsPage { get; set; }

        public static bool IsResidentDateOfBirthSelected { get; set; }

        #endregion

        #region Incident look-up lists

        public static List<HomeListItem> Villages { get; set; }

        public static List<Dtos.ServiceUser> Users { get; set; }

        public static List<Household> Households { get; set; }

        public static List<AccidentLocation> AccidentLocations { get; set; }

        public static List<AbuseActionTaken> Actions { get; set; }

        public static List<HurtType> IncidentWays { get; set; }

        public static List<IncidentWay> IncidentResultOf { get; set; }

        public static List<MedicalIntervention> MedicalInterventionsList { get; set; }

        public static List<PlaceOfCare> PlacesList { get; set; }

        public static List<ReasonForAdmission> ReasonsList { get; set; }

        public static List<DiscusionSendToHospital> DecisionsList { get; set; }

        public static List<TreatmentReceived> TreatmentsList { get; set; }

        #endregion
    }
}
