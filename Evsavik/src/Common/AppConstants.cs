/*
 * Holds the app's shared fixed values: display texts, status and frequency labels, hex colour
 * codes, image names, and seeded lookup lists that are built once, when the class is first used,
 * and then shared by every caller. Nested static classes group the app identity and user-agent
 * builder, environment and identity settings, and message and preference keys. ServerUrl sends the
 * identity host to ServerOverride when that is set. The default filter starts at page 1 with sort
 * key "Id", order "D", HomeIds empty and every other criterion null. The lists and that filter are
 * one mutable instance each, so any change a caller makes to them is seen by all others.
 */
using Evsavik.Dal.Entities;
using Evsavik.Dtos;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Models.HomeVisit;
using Evsavik.Models.IncidentBoard;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.Common
{
    /// <summary>
    /// const members are copied into each assembly that reads them, so another assembly keeps an
    /// old value until it is rebuilt against the new one; the static readonly lists and settable
    /// fields below are read at run time instead.
    /// </summary>
    public static class AppConstants
    {
        //update this when releasing a major change that might cause issues with saved data etc
        public const string LatestVersionString = "2.0.0";

        public const string ValvodexIncidentManagementVersion = "1.0.0";

        //Constant Strings
        public const string AllIncidentTypes = "All Incident Types";
        public const string AllPeriods = "All Periods";
        public const string AllAssignedUsers = "All assigned users";
        public const string AllStates = "All States";
        public const string AllServiceUsers = "All Service Users";
        public const string AllVillages = "All Villages";
        public const string UserCarsysNoteAlert2 = "You must enter a note in Caresys under daily notes to state that an incident has taken place and it has been recorded on C360 and enter the incident number in the daily notes.";
        public const string UserRingAlert = "Please ring the person on call and notify them about this incident";

        public const string SuccessResponse = "Success";
        public const string FailResponse = "Fail";

        public const string NotAServiceUser = "Form Not Related Service Users";

        public const string Alert1 = "Contact your manager/Ring the person on call (if out of hours)and notify them about the incident.";


        public const string ValvodexVersion = "1.0.0";

        //Filters
        public static readonly ValvodexFilter ValvodexDefaultFilter = new ValvodexFilter
        {
            AssignedId = null,
            CauseId = null,
            HomeId = null,
            HomeIds = "",
            HouseholdId = null,
            IncidentTypeId = null,
            IsClose = null,
            ListSize = null,
            PageNumber = 1,
            PeriodId = null,
            ReasonId = null,
            ServiceUserId = null,
            SortBy = "Id",
            SortOrder = "D",
            StateId = null,
            TypeId = null
        };

        //Questionaires
        public static readonly List<string> HighInstructionsList = new List<string>
        {
            "Major injury that requires GP, A&E, Emergency service response or other healthcare intervention and includes at least one overnight stay in hospital",
            "Major intervention that may include the use high level RPI techniques that require two or more people to carry out.",
            "999 response or emergency admission for more than one night",
            "Incident or accident leading to death, life changing injuries or semi-permanent injuries",
            "Is RIDDOR reportable",
            "Service provision cannot be provided (power outage, complete loss of IT systems etc)",
            "Missed medication (harmful effect requiring medical intervention)",
            "Wrong medication (harmful effect requiring medical intervention)",
            "Loss of information or information shared without permission.",
        };

        /// <summary>
        /// With the high list above and the low list below, these hold the severity guidance texts;
        /// entries are plain strings with no ids, so their list position is the only order they
        /// carry.
        /// </summary>
        public static readonly List<string> MediumInstructionsList = new List<string>
        {
            "Any injury that requires GP, A&E or other healthcare intervention",
            "Moderate Intervention including the use of none floor RPI techniques",
            "Requires moderate treatment requiring healthcare intervention or first aid",
            "An element of service provision cannot be delivered (boiler broken for a short time etc)",
            "Missed medication (some harmful effect)",
            "No medication (service or Pharmacy issue)",
            "Wrong medication given (no harmful effect)",
        };

        public static readonly List<string> LowInstructionsList = new List<string>
        {
            "Minimal minor Injury, (small cuts, grazes)",
            "Minimal minor intervention",
            "No or minimal treatment required",
            "Low level self-protection skills",
            "Missed/wrong medication (no harmful effects)",
        };

        /// <summary>
        /// Six fixed entries with only ServiceUserName set; every other ServiceUserModel property
        /// keeps its default value.
        /// </summary>
        public static readonly List<ServiceUserModel> EmployeesStaticList = new List<ServiceUserModel>()
        {
            new ServiceUserModel() {ServiceUserName = "Employee1"},
            new ServiceUserModel() {ServiceUserName = "Employee2"},
            new ServiceUserModel() {ServiceUserName = "Employee3"},
            new ServiceUserModel() {ServiceUserName = "Employee4"},
            new ServiceUserModel() {ServiceUserName = "Employee5"},
            new ServiceUserModel() {ServiceUserName = "Employee6"},
        };

        /// <summary>
        /// Settable and never assigned here, so it reads as DateTime.MinValue until some caller
        /// sets it.
        /// </summary>
        public static DateTime DateDepartedMinimumDate { get; set; }

        //All Colors
        public const string ActionCreatedColor = "#82c686";
        /// <summary>
        /// Colour constants are "#rrggbb" hex strings; this one has the same value as DueColor.
        /// </summary>
        public const string ActionNotCreatedColor = "#eb8931";

        public const string AddGuidance = "Add guidance";
        public const string AdmissionForm = "Admission to hospital";

        public const string AnswerBtnColor = "#05c07c";

        /// <summary>
        /// Red, amber and the light blue NAColor form a status palette as plain hex strings, unlike
        /// the Color values built further down.
        /// </summary>
        public const string RedColor = "#d61317";
        public const string AmberColor = "#ffbf00";
        public const string NAColor = "#add8e6";

        public const string BiMonthly = "Bi-Monthly";
        public const string BiWeekly = "Bi-Weekly";

        public const string CheckBoxImage = "check.png";
        /// <summary>
        /// Unlike the bare file names around it, this value carries a dotted prefix before the file
        /// name, the form a lookup by full resource name needs; the unchecked pair below follows
        /// the same form.
        /// </summary>
        public const string CheckedImage = "Evsavik.Images.checked.png";
        public const string CheckedRadioImage = "checkradio.png";
        public const string CompletedFieldColour = "#323232";

        public const string Complete = "Complete";

        public const string DueColor = "#eb8931";
        public const string DueNowDaysColor = "#d50000";
        public const string DueStackColor = "#fae3ce";


        public const string EditReferece = "Edit reference";

        public const string GrayColor = "#7f7f7f";

        public const string IncidentForm = "Incident/Accident Form";
        public const string InProgress = "In Progress";
        /// <summary>
        /// InstanceDueNowRequiresEmpStatus and InstanceDueNowStatus have the same text as
        /// RequiresEmployeeStatus and RequiresResidentStatus further down, and InstanceNotDueStatus
        /// equals Submitted, so a string comparison treats each pair as the same status.
        /// </summary>
        public const string InstanceDueNowRequiresEmpStatus = "Requires Employee";
        public const string InstanceDueNowStatus = "Requires Resident";
        public const string InstanceInProgressStatus = "In Progress";

        public const string InstanceNotDueStatus = "Submitted";

        public const string LeaveTip = "Leave tip";


        public const string LocalDataBase = "AccMobileApp00098";

        public const string MattressAudit = "Mattress Audit";
        public const string Monthly = "Monthly";


        public const string NAString = "N/A";
        public const string NoString = "No";
        public const string NotDueColor = "#82c686";
        public const string NotDueDaysColor = "#82c686";
        public const string NotDueStackColor = "#e1f2e2";
        public const string NotSelectableColor = "#e8e8e8";
        public const string NotSelectableStackColor = "#f7f7f7";


        public const string OverDueColor = "#d50000";
        public const string OverDueDaysColor = "#d50000";
        public const string OverDueStackColor = "#f5c2c2";

        public const string Quarterly = "Quarterly";

        public const string ReferToQuestion = "Refer to question";
        /// <summary>
        /// Despite its name this holds a hex colour, the same value as OverDueColor;
        /// UnRequiredAction below is its grey counterpart.
        /// </summary>
        public const string RequiredAction = "#d50000";

        public const string SeriousForm = "Serious incident";
        public const string Submitted = "Submitted";

        public const string UnAnswerBtnColor = "#D3D3D3";

        public const string UnCheckBoxImage = "uncheck.png";
        public const string UnCheckedImage = "Evsavik.Images.unchecked.png";

        public const string UnCheckedRadioImage = "uncheckradio.png";
        public const string UnRequiredAction = "#adadad";

        public const string ViewGuidance = "View guidance";

        public const string Weekly = "Weekly";

        public const string YesString = "Yes";

        public const string SelectedBodyMapColor = "#5d9cec";

        public const string SelectedThumbsup = "thumbsUp2.png";
        public const string Thumbsup = "thumbsUp1.png";
        public const string SelectedThumbsDown = "thumbsDown2.png";
        public const string ThumbsDown = "thumbsDown1.png";
        public const string SelectedNotApplicable = "notApplicableAnswered.png";
        public const string NotApplicable = "notApplicableUnAnswered.png";

        public static class AppSpecificSettings
        {
            /// <summary>
            /// Public and writable: reassigning it changes the "app" value in GetUserAgent and also
            /// its fallback result.
            /// </summary>
            public static string ApplicationName = "ACC";
            public static DisplayOrientation DefaultOrientation = DisplayOrientation.Unknown;

            /// <summary>
            /// Builds one JSON object with four properties: app, version, os and osVersion. On iOS
            /// the version joins VersionString and BuildString with a dot, so "2.1" and build "45"
            /// give "2.1.45"; other platforms send VersionString alone. JsonConvert writes it
            /// without indentation, on one line.
            /// </summary>
            public static string GetUserAgent()
            {
                // Reading app or device details through Xamarin.Essentials, or serializing, can
                // throw; any exception is caught here rather than reaching the caller.
                try
                {
                    return JsonConvert.SerializeObject(new JObject(
                        new JProperty("app", ApplicationName),
                        new JProperty("version", DeviceInfo.Platform == DevicePlatform.iOS ? AppInfo.VersionString + "." + AppInfo.BuildString : AppInfo.VersionString),
                        new JProperty("os", DeviceInfo.Platform.ToString()),
                        new JProperty("osVersion", DeviceInfo.Version.ToString())
                        ));
                }
                catch (Exception)
                {
                    // The fallback is the bare application name, not JSON, so anything reading
                    // this value must accept either form.
                    return ApplicationName;
                }
            }
        }

        /// <summary>
        /// The one setting that points the fixed hosts (corpsite, portal, identity) at another server,
        /// such as the stand-in on 127.0.0.1 ("http://127.0.0.1:5080/", ending in "/"). Null keeps
        /// today's addresses.
        /// </summary>
        public static string ServerOverride { get; set; }

        /// <summary>
        /// The given fixed host address, or ServerOverride when that is set.
        /// </summary>
        public static string ServerUrl(string url)
        {
            // Whitespace-only and empty overrides count as unset. When an override is set it is
            // returned whole and the url argument is ignored, so every host passed through here
            // goes to the same server.
            return string.IsNullOrWhiteSpace(ServerOverride) ? url : ServerOverride;
        }

        public static class DefaultEnvironmentSettings
        {
            /// <summary>
            /// These addresses are plain fields and do not pass through ServerUrl, so setting
            /// ServerOverride leaves them unchanged.
            /// </summary>
            public static string Name = "Prod";
            public static string WebService = "https://ws.compliance-cloud.example/";
            public static string Workspace = "https://go.compliance-cloud.example/";
            public static string WebAppUrl = "https://webapp.compliance-cloud.example/";
        }

        public static class DefaultIdentitySettings
        {
            /// <summary>
            /// An expression-bodied property, so ServerUrl runs on each read and a ServerOverride
            /// set later still applies; the fields below are fixed values.
            /// </summary>
            public static string Identity => ServerUrl("https://identity.compliance-cloud.example/");
            public static string iOSClientId = "YOUR_IOS_CLIENT_ID";
            /// <summary>
            /// iOS and Android use the same redirect URI and the same scope string; only the client
            /// id fields differ per platform.
            /// </summary>
            public static string iOSRedirectUri = "carecompliance://io.identitymodel.native";
            public static string iOSScope = "openid email profile";
            public static string AndroidClientId = "YOUR_ANDROID_CLIENT_ID";
            public static string AndroidRedirectUri = "carecompliance://io.identitymodel.native";
            public static string AndroidScope = "openid email profile";
        }

        public static class MessagingCenterKeys
        {
            /// <summary>
            /// Each key's text matches its field name; a sender and a subscriber must use the same
            /// text to reach each other.
            /// </summary>
            public static string EvaluateJavascriptNatively = "EvaluateJavascriptNatively";
            public static string ConnectivityChanged = "ConnectivityChanged";
        }

        public static class PreferenceServiceKeys
        {
            /// <summary>
            /// Names the stored preference entry; changing the text means a value saved under the
            /// old key is no longer found.
            /// </summary>
            public static string CurrentEnvironment = "CurrentEnvironment";
        }

        //Toolbar Strings
        public const string QuestionsPageType = "Questions";
        public const string ActionsPageType = "Actions";

        public const string AllToolbarType = "All";
        public const string CompletedToolbarType = "Completed";
        public const string InCompleteToolbarType = "InComplete";

        public const string OverdueToolbarType = "Overdue";
        /// <summary>
        /// Unlike the other toolbar types, these two contain a space and lower case, so comparisons
        /// must use the exact text.
        /// </summary>
        public const string DueNowToolbarType = "Due now";
        public const string NotDueToolbarType = "Not due";

        //Message Strings
        public const string NoQuestionsAlertMessage = "No Audits Avaliable";

        public const string NoActionsAlertMessgae = "No Actions for this home";
        public const string NoOverDueActionsAlertMessage = "No overdue Actions for this home";
        public const string NoDueNowActionsAlertMessage = "No duenow Actions for this home";
        public const string NoNotDueActionsAlertMessage = "No notdue Actions for this home";

        public const string NoToDoAuditsAlertMessage = "No ToDo Audits Avaliable";
        public const string NoCompletedAuditsAlertMessage = "No Completed Audits Avaliable";
        public const string NoAuditsAvailableAlertMessage = "No Audits Avaliable";

        public const string WelcomeImage1 = "welcome1.jpg";
        public const string WelcomeImage2 = "welcome2.jpg";

        //Home Visit States
        public const string RequiresResidentStatus = "Requires Resident";
        public const string RequiresEmployeeStatus = "Requires Employee";
        public const string RequiresDateStatus = "Requires Date";

        public const string ActionLevelsFeatureString = "action-levels";

        /// <summary>
        /// Ids run from 1 to 4 in workflow order, from Pending to Completed.
        /// </summary>
        public static readonly List<DataReportModel> ActionStatuses = new List<DataReportModel>
        {
            new DataReportModel { Id = 1, Name = "Pending" },
            new DataReportModel { Id = 2, Name = "In Progress" },
            new DataReportModel { Id = 3, Name = "On Hold" },
            new DataReportModel { Id = 4, Name = "Completed" }
        };

        /// <summary>
        /// A lower Id means a higher priority: 1 is High and 3 is Low.
        /// </summary>
        public static readonly List<DataReportModel> Priorities = new List<DataReportModel>
        {
            new DataReportModel { Id = 1, Name = "High" },
            new DataReportModel { Id = 2, Name = "Medium" },
            new DataReportModel { Id = 3, Name = "Low" }
        };

        /// <summary>
        /// Same Ids and names as RatingList below, except that these names carry an "A)" to "D)"
        /// prefix. Id 1 is the best rating here, while in AuditScores further down Id 1 is the
        /// worst, so Ids cannot be swapped between the two lists.
        /// </summary>
        public static readonly List<DataReportModel> Ratings = new List<DataReportModel>
        {
            new DataReportModel { Id = 1, Name = "A) Outstanding"},
            new DataReportModel { Id = 2, Name = "B) Good" },
            new DataReportModel { Id = 3, Name = "C) Requires Improvement" },
            new DataReportModel { Id = 4, Name = "D) Inadequate" }
        };

        public static readonly List<DataReportModel> RatingList = new List<DataReportModel>
        {
            new DataReportModel { Id = 1, Name = "Outstanding" },
            new DataReportModel { Id = 2, Name = "Good" },
            new DataReportModel { Id = 3, Name = "Requires Improvement" },
            new DataReportModel { Id = 4, Name = "Inadequate" }
        };

        /// <summary>
        /// Names reuse the frequency constants, so editing Monthly or Weekly also renames these
        /// entries. Ids follow list order, not how often the visit happens.
        /// </summary>
        public static readonly List<DataReportModel> Visits = new List<DataReportModel>
        {
            new DataReportModel{ Id = 1, Name = Monthly},
            new DataReportModel{ Id = 2, Name = Weekly},
            new DataReportModel{ Id = 3, Name = BiMonthly},
            new DataReportModel{ Id = 4, Name = BiWeekly},
            new DataReportModel{ Id = 5, Name = Quarterly},
        };

        //Constant Strings

        public const string TimesPerWeekString = " times per week";
        public const string TimesPerDayString = " times per day";
        public const string TimesPerQuarterString = " times per quarter";
        public const string TimesPerMonthString = " times per month";
        public const string TimesPerYearString = " times per year";

        /// <summary>
        /// Each phrase starts with a space so it can follow a count: 3 with TimesPerWeekString
        /// gives "3 times per week", and 1 with TimePerWeekString gives "1 time per week".
        /// </summary>
        public const string TimePerWeekString = " time per week";
        public const string TimePerDayString = " time per day";
        public const string TimePerQuarterString = " time per quarter";
        public const string TimePerMonthString = " time per month";
        public const string TimePerYearString = " time per year";


        public const string AdhocString = "Adhoc when required";

        //Workflow State Entities
        public static readonly List<WorkFlowStateEntity> WorkFlowStateEntities = new List<WorkFlowStateEntity>
        {
            new WorkFlowStateEntity
            {
                // For each state, LookupKey is the Id as text and UniqueIdentifier is "s" plus the
                // Id, for example Id 3 gives "3" and "s3". All five are active, and colours are
                // given as names rather than hex.
                Id = 1,
                LookupKey = "1",
                Name = "In progress",
                UniqueIdentifier = "s1",
                IsActive = true,
                Color = "orange"
            },
            new WorkFlowStateEntity
            {
                Id = 2,
                LookupKey = "2",
                Name = "Under review",
                UniqueIdentifier = "s2",
                IsActive = true,
                Color = "purple"
            },
            new WorkFlowStateEntity
            {
                Id = 3,
                LookupKey = "3",
                Name = "Changes required",
                UniqueIdentifier = "s3",
                IsActive = true,
                Color = "red"
            },
            new WorkFlowStateEntity
            {
                Id = 4,
                LookupKey = "4",
                Name = "Approved",
                UniqueIdentifier = "s4",
                IsActive = true,
                Color = "blue"
            },
            new WorkFlowStateEntity
            {
                Id = 5,
                LookupKey = "5",
                Name = "Submitted",
                UniqueIdentifier = "s5",
                IsActive = true,
                Color = "green"
            },
        };

        //Incident Genders
        public static readonly List<GenderDto> GendersList = new List<GenderDto>
        {
            new GenderDto
            {
                // List order (Female, Male, Not specified) differs from Id order (2, 1, 3), so a
                // list index cannot be used as the Id.
                Id = 2,
                GenderName = "Female"
            },
            new GenderDto
            {
                Id = 1,
                GenderName = "Male"
            },
            new GenderDto
            {
                Id = 3,
                GenderName = "Not specified"
            }
        };

        //Incident Status Colors
        public static readonly Color InProgressColor = Color.FromHex("#FFA500");
        /// <summary>
        /// These are Xamarin.Forms Color values parsed from hex once, when the class is first used;
        /// OtherColor is transparent instead of a parsed hex value.
        /// </summary>
        public static readonly Color IncidentOutcomesNotCompletingColor = Color.FromHex("#FFC0CB");
        public static readonly Color InvestigationStage = Color.FromHex("#EE82EE");
        public static readonly Color PendingReviewColor = Color.FromHex("#FF0000");
        public static readonly Color RegulatoryNotification = Color.FromHex("#0000FF");
        public static readonly Color OtherColor = Color.Transparent;

        //Audit tag statuses

        public static readonly List<AuditTagStatusDto> AuditTagStatuses = new List<AuditTagStatusDto>
        {
            new AuditTagStatusDto
            {
                // Each Id equals its LookupKey. Weights are 0 for the two non-answer states, while
                // Positive and Negative carry 1 and -1, equal in size and opposite in sign.
                Id = 1,
                LookupKey = 1,
                StatusDescription = "Not Selected",
                Weight = 0
            },
            new AuditTagStatusDto
            {
                Id = 2,
                LookupKey = 2,
                StatusDescription = "Not Applicable",
                Weight = 0
            },
            new AuditTagStatusDto
            {
                Id = 3,
                LookupKey = 3,
                StatusDescription = "Positive",
                Weight = 1
            },
            new AuditTagStatusDto
            {
                Id = 4,
                LookupKey = 4,
                StatusDescription = "Negative",
                Weight = -1
            }
        };

        //Audit Types
        public static readonly List<MockInspectionAuditType> MockInspectionAuditTypes = new List<MockInspectionAuditType>
        {
            new MockInspectionAuditType
            {
                // Two audit types only, listed in Id order.
                AuditTypeName = "Simple",
                Id = 1
            },
            new MockInspectionAuditType
            {
                AuditTypeName = "Advanced",
                Id = 2
            }
        };


        //Audit Scoring Types
        public static readonly List<AuditScoringType> AuditScoringTypes = new List<AuditScoringType>
        {
            new AuditScoringType()
            {
                // For each scoring type, Id, LookupKey and OrderNumber are equal, so sorting by
                // any of them gives the same order.
                AuditScoringDescription = "The KLOE are scored by the user. The system computes a rating based on those scores.",
                AuditScoringName = "KLOE scoring",
                Id = 1,
                LookupKey = 1,
                OrderNumber = 1
            },
            new AuditScoringType()
            {
                AuditScoringDescription = "The user scores the single prompts; The calculated rating is based on weighted percentage of those prompts.",
                AuditScoringName = "Prompt scoring",
                Id = 2,
                LookupKey = 2,
                OrderNumber = 2
            },
            new AuditScoringType()
            {
                AuditScoringDescription = "The user scores prompts or KLOE, with the KLOE score being calculated based on the choices. The overall score is scored based on weighted KLOE score and the rules.",
                AuditScoringName = "Evsavik combined method",
                Id = 3,
                LookupKey = 3,
                OrderNumber = 3
            }
        };

        //Audit Scores
        public static readonly List<AuditScore> AuditScores = new List<AuditScore>
        {
            new AuditScore
            {
                // Ids 1 to 4 run from worst to best rating. Ids 5 and 6 are states rather than
                // ratings, and Id 6 is coloured white.
                Id = 1,
                ScoreName = "Inadequate",
                ScoreColor = "#FF0000"
            },
            new AuditScore
            {
                Id = 2,
                ScoreName = "Requires Imporvement",
                ScoreColor = "#F0AD4E"
            },
            new AuditScore
            {
                Id = 3,
                ScoreName = "Good",
                ScoreColor = "#5CB85C"
            },
            new AuditScore
            {
                Id = 4,
                ScoreName = "Outstanding",
                ScoreColor = "#5BC0DE"
            },
            new AuditScore
            {
                Id = 5,
                ScoreName = "In Progress",
                ScoreColor = "#939598"
            },
            new AuditScore
            {
                Id = 6,
                ScoreName = "Not yet implemented",
                ScoreColor = "#FFFFFF"
            },
        };

        public const string ProductId = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Both flags are const, so code that reads them gets a fixed value and changing one needs
        /// every dependent assembly rebuilt.
        /// </summary>
        public const bool IsAppInDevelopmentMode = true;
        public const bool IsOldVersionOfApp = false;
    }
}
