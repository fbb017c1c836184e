// Stands in for the company web service's generic audit, mattress (room) audit and mock inspection (KLOE wizard) controllers (paths under backend/api/GenericAudit/..., api/NewAudit/...).
using Newtonsoft.Json.Linq;
using static Evsavik.StandInServer.RouteKit;

namespace Evsavik.StandInServer
{
    public static class AuditRoutes
    {
        private static Store Store => Program.Store;

        public static void Register(Dictionary<string, Func<Call, object>> r)
        {
            #region Audit types, sections, answers, lookups

            r["api/GenericAudit/GetAuditFolders"] = List("auditFolders");
            r["api/GenericAudit/GetAuditSectionFolders"] = List("auditSectionFolders", "auditTypeId=GenericAuditTypeId");
            r["api/GenericAudit/GetAuditSections"] = List("auditSections");
            r["api/GenericAudit/GetAnswerTypes"] = List("answerSets");
            r["api/GenericAudit/GetGenericAnswers"] = List("genericAnswers");
            r["api/GenericAudit/GetAuditType"] = call =>
            {
                var type = Store.Find("auditTypes", "Id", call.Q("Id"));
                if (type == null)
                {
                    return JValue.CreateNull();
                }
                var copy = (JObject)type.DeepClone();
                copy["Questions"] = Json.Array(Store.Items("auditQuestions").Where(q => Json.Int(Json.Get(q, "GenericAuditTypeId")) == Json.Int(Json.Get(type, "Id"))));
                return copy;
            };
            r["api/GenericAudit/GetResidentTypes"] = List("residentTypes");
            r["api/GenericAudit/GetResidentsForHome"] = call => Json.Array(Filter(Store.Items("serviceUsers"), call, "homeId=HomeId").Select(Resident));
            r["api/GenericAudit/GetAuditOutcomeStatuses"] = List("auditOutcomes");
            r["api/GenericAudit/GetMattressTypes"] = List("mattressTypes");
            r["api/GenericAudit/GetRiskCategories"] = List("riskCategories");
            r["api/GenericAudit/GetRiskLikelihood"] = List("riskLikelihoods");
            r["api/GenericAudit/GetRiskImpacts"] = List("riskImpacts");
            r["api/GenericAudit/GetLevelOfHazard"] = List("levelOfHazards");
            r["api/GenericAudit/IsUserCanConductAudit"] = Value(true);
            r["api/GenericAudit/GetAuditRelatedDetailsFromServer"] = call => new JObject
            {
                ["AuditTypes"] = Json.Array(Store.Items("auditTypes")),
                ["AuditSections"] = Json.Array(Store.Items("auditSections")),
                ["AuditOutcomes"] = Json.Array(Store.Items("auditOutcomes"))
            };

            #endregion

            #region Schedules (the audit list of a home)

            r["api/GenericAudit/GetMyAuditSchedules"] = call => Json.Array(Schedules(call));
            r["api/GenericAudit/GetConductAuditsOverview"] = call => Json.Array(Schedules(call));
            r["api/GenericAudit/GetMyAuditSchedulesForMobile"] = call => new JObject
            {
                ["Audits"] = Json.Array(Schedules(call)),
                ["AuditInstances"] = Json.Array(Filter(Store.Items("auditInstances"), call, "HomeId").Select(Overview))
            };

            #endregion

            #region Instances

            r["api/GenericAudit/GetAuditInstances"] = call => Json.Array(Filter(Store.Items("auditInstances"), call, "homeId=HomeId", "auditTypeId=GenericAuditTypeId")
                .Where(x => Json.Bool(Json.Get(x, "IsActive"))).Select(Overview));
            r["api/AuditInstance/GetAuditInstancesForType"] = r["api/GenericAudit/GetAuditInstances"];
            r["api/GenericAudit/ViewMattressAuditTypeHistory"] = call => Json.Array(Filter(Store.Items("auditInstances"), call, "homeId=HomeId", "roomId=RoomId").Select(Overview));
            r["api/GenericAudit/FetchPreExistingAuditInstance"] = call => Json.Int(Json.Get(Filter(Store.Items("auditInstances"), call, "homeId=HomeId", "roomId=RoomId")
                .LastOrDefault(x => Json.Text(Json.Get(x, "StateKey")) != "Submitted" && Json.Bool(Json.Get(x, "IsActive"))), "Id")) ?? 0;
            r["api/GenericAudit/CreateNewAuditInstance"] = call => Json.Get(CreateInstance(call), "Id").DeepClone();
            r["api/GenericAudit/CreateNewAuditInstanceForMobile"] = call =>
            {
                var instance = CreateInstance(call);
                return new JObject
                {
                    ["NewAuditInstanceId"] = Json.Get(instance, "Id").DeepClone(),
                    ["AuditInsatnceOverViewDetails"] = Overview(instance),
                    ["AuditInstanceDetails"] = Details(instance)
                };
            };
            r["api/GenericAudit/GetAuditInstanceDetails"] = call => (object)Details(Instance(call.QInt("auditInstanceId"))) ?? JValue.CreateNull();
            r["api/GenericAudit/GetAuditInstanceActionQuestions"] = call => (object)ActionQuestions(Instance(call.QInt("auditInstanceId"))) ?? JValue.CreateNull();
            r["api/GenericAudit/UpdateAuditInstance"] = call => UpdateInstance(call, call.BodyObject, Json.Int(Json.Get(call.BodyObject, "Id")));
            r["api/GenericAudit/OfflineSyncAuditInstance"] = call =>
            {
                var body = call.BodyObject ?? new JObject();
                var instance = Json.Int(Json.Get(body, "Id")) is int id && id != 0 ? Instance(id) : null;
                if (instance == null)
                {
                    var request = new JObject
                    {
                        ["HomeId"] = Json.Get(body, "HomeId")?.DeepClone(),
                        ["GenericAuditTypeId"] = Json.Get(body, "GenericAuditTypeId")?.DeepClone(),
                        ["CreatedByEmployeeId"] = Json.Get(body, "CreatedByEmployeeId")?.DeepClone(),
                        ["RoomId"] = Json.Get(body, "RoomId")?.DeepClone()
                    };
                    instance = CreateInstance(call, request);
                }
                UpdateInstance(call, body, Json.Int(Json.Get(instance, "Id")));
                return Details(instance);
            };
            r["api/GenericAudit/UpdateAuditOutcome"] = call =>
            {
                var instance = Instance(Json.Int(Json.Get(call.BodyObject, "AuditInstanceId")));
                var outcome = Store.Find("auditOutcomes", "Id", Json.Get(call.BodyObject, "AuditOutcomeStatusId"));
                if (instance != null)
                {
                    Json.Set(instance, "AuditOutcomeStatusId", Json.Get(outcome, "Id")?.DeepClone());
                    // The app matches the instance's outcome name with the outcome's Description.
                    Json.Set(instance, "AuditOutcomeStatusName", Json.Get(outcome, "Description")?.DeepClone());
                    AddInstanceTimeline(instance, 3, "Outcome", Json.Text(Json.Get(outcome, "Name")), call);
                }
                return "Success";
            };
            r["api/GenericAudit/SaveResidentToAuditInstance"] = call =>
            {
                var instance = Instance(Json.Int(Json.Get(call.BodyObject, "AuditInstanceId")));
                var resident = Store.Find("serviceUsers", "Id", Json.Get(call.BodyObject, "ResidentId"));
                if (instance != null)
                {
                    Json.Set(instance, "ResidentId", Json.Get(call.BodyObject, "ResidentId")?.DeepClone());
                    Json.Set(instance, "ServiceUserId", Json.Get(call.BodyObject, "ResidentId")?.DeepClone());
                    Json.Set(instance, "ServiceUserFullName", resident == null ? null : FullName(resident));
                }
                return "Success";
            };
            r["api/GenericAudit/AddNewResidentToAuditInstance"] = call =>
            {
                var body = call.BodyObject ?? new JObject();
                var resident = IncidentRoutes.SaveServiceUser(call, (Json.Get(body, "Resident") as JObject) ?? body);
                var instance = Instance(Json.Int(Json.Get(body, "AuditInstanceId")));
                if (instance != null)
                {
                    Json.Set(instance, "ResidentId", Json.Get(resident, "Id").DeepClone());
                    Json.Set(instance, "ServiceUserId", Json.Get(resident, "Id").DeepClone());
                    Json.Set(instance, "ServiceUserFullName", FullName(resident));
                }
                return Json.Get(resident, "Id").DeepClone();
            };
            r["api/GenericAudit/OfflineSyncResident"] = call => Resident(IncidentRoutes.SaveServiceUser(call, call.BodyObject ?? new JObject()));
            r["api/GenericAudit/AssignEmployeeToAuditInstance"] = call =>
            {
                var instance = Instance(Json.Int(Json.Get(call.BodyObject, "AuditInstanceId")));
                var employee = Store.Find("employees", "Id", Json.Get(call.BodyObject, "EmployeeId"));
                if (instance != null)
                {
                    Json.Set(instance, "EmployeeId", Json.Get(call.BodyObject, "EmployeeId")?.DeepClone());
                    Json.Set(instance, "EmployeeFullName", employee == null ? null : FullName(employee));
                }
                return "Success";
            };
            r["api/GenericAudit/AssignDateToAuditInstance"] = call =>
            {
                var instance = Instance(Json.Int(Json.Get(call.BodyObject, "AuditInstanceId")));
                if (instance != null)
                {
                    foreach (var field in new[] { "AuditDate", "AuditMonth", "AuditFromDate", "AuditToDate" })
                    {
                        var value = Json.Get(call.BodyObject, field);
                        if (value != null && value.Type != JTokenType.Null)
                        {
                            Json.Set(instance, field, value.DeepClone());
                        }
                    }
                    Json.Set(instance, "DateAssigned", true);
                }
                return "Success";
            };
            r["api/GenericAudit/DiscardAuditInstance"] = call =>
            {
                var instance = Instance(Json.Int(Json.Get(call.BodyObject, "InstanceId")) ?? Json.Int(Json.Get(call.BodyObject, "AuditInstanceId")));
                if (instance != null)
                {
                    Json.Set(instance, "IsActive", false);
                }
                return "Success";
            };
            r["api/GenericAudit/SendEmail"] = call =>
            {
                // Kept, so that the e-mail request of a submitted audit can be seen.
                Store.Save("sentEmails", new JObject { ["InstanceId"] = call.QInt("instanceId"), ["SubmitOnlyRelatedActions"] = call.Q("submitOnlyRelatedActions"), ["SentAt"] = Now() });
                return "Email sent";
            };
            r["api/GenericAudit/GetPdf"] = call => Reply.File(Pdf("Audit report " + call.Q("instanceId")), "application/pdf");

            #endregion

            #region Answers, comments, risks, summary

            r["api/GenericAudit/SaveAnswer"] = SaveAnswer;
            r["api/GenericAudit/OfflineSyncQuestionInstance"] = SaveAnswer;
            r["api/GenericAudit/UpdateSectionInstance"] = call =>
            {
                var body = call.BodyObject ?? new JObject();
                var existing = Store.Items("sectionInstances").FirstOrDefault(x => Json.Int(Json.Get(x, "AuditInstanceId")) == Json.Int(Json.Get(body, "AuditInstanceId"))
                    && Json.Int(Json.Get(x, "SectionId")) == Json.Int(Json.Get(body, "SectionId")));
                if (existing != null)
                {
                    Json.Set(body, "Id", Json.Get(existing, "Id").DeepClone());
                }
                return Store.Save("sectionInstances", body).DeepClone();
            };
            r["api/GenericAudit/CreateInstanceComment"] = call =>
            {
                var instance = Instance(Json.Int(Json.Get(call.BodyObject, "AuditInstanceId")));
                string comment = Json.Text(Json.Get(call.BodyObject, "Comment")) ?? Json.Text(Json.Get(call.BodyObject, "Content"));
                if (instance != null)
                {
                    AddInstanceTimeline(instance, 1, "Comment", comment, call);
                }
                return "Success";
            };
            r["api/GenericAudit/InsertRisk"] = call =>
            {
                var risk = Store.Save("risks", call.BodyObject ?? new JObject());
                var instance = Instance(Json.Int(Json.Get(risk, "AuditInstanceId")));
                if (instance != null)
                {
                    var entry = AddInstanceTimeline(instance, 2, "Risk", Json.Text(Json.Get(risk, "Title")), call);
                    Json.Set(entry, "RiskId", Json.Get(risk, "Id").DeepClone());
                    Json.Set(entry, "RiskTitle", Json.Get(risk, "Title")?.DeepClone());
                    Json.Set(entry, "RiskDescription", Json.Get(risk, "Description")?.DeepClone());
                }
                return Json.Get(risk, "Id").DeepClone();
            };
            r["api/GenericAudit/GetAuditSummaryDetails"] = call =>
            {
                int? instanceId = call.QInt("auditInstanceId");
                var instance = Instance(instanceId);
                var lastRisk = Store.Items("risks").LastOrDefault(x => Json.Int(Json.Get(x, "AuditInstanceId")) == instanceId);
                return new JObject
                {
                    ["AuditTimelineEntries"] = Json.Array(Store.Items("auditTimeline").Where(x => Json.Int(Json.Get(x, "AuditInstanceId")) == instanceId)),
                    ["TimelineEntryTypes"] = Json.Array(Store.Items("timelineEntryTypes")),
                    ["RiskOverviewDetails"] = new JObject
                    {
                        ["CurrentAuditLastRisk"] = lastRisk == null ? null : new JObject
                        {
                            ["RiskId"] = Json.Get(lastRisk, "Id").DeepClone(),
                            ["RiskCategory"] = Json.Get(Store.Find("riskCategories", "Id", Json.Get(lastRisk, "RiskCategoryId")), "Name")?.DeepClone(),
                            ["RiskFactor"] = Json.Get(lastRisk, "Title")?.DeepClone(),
                            ["RiskLikelihood"] = Json.Get(Store.Find("riskLikelihoods", "Id", Json.Get(lastRisk, "RiskLikelihoodId")), "Description")?.DeepClone(),
                            ["AuditInstanceId"] = instanceId ?? 0,
                            ["HomeId"] = Json.Get(instance, "HomeId")?.DeepClone() ?? 0
                        },
                        ["Impacts"] = Json.Array(Store.Items("riskImpacts")),
                        ["RiskCategories"] = Json.Array(Store.Items("riskCategories")),
                        ["RiskLikelihoods"] = Json.Array(Store.Items("riskLikelihoods")),
                        ["LevelOfHazards"] = Json.Array(Store.Items("levelOfHazards"))
                    }
                };
            };
            r["api/GenericAudit/SaveSuggestedActionTimeline"] = Save("suggestedActionTimeline");

            #endregion

            #region Attachments

            r["api/GenericAudit/GetQuestionInstanceFiles"] = call => Json.Array(Filter(Store.Items("questionFiles"), call, "QuestionInstanceId")
                .Where(x => Json.Bool(Json.Get(x, "IsActive"))).Select(x => Json.Pick(x, "Id", "QuestionInstanceId", "Name", "Uri", "Comment", "UploadedEmployeeId", "UploadedDateTime", "Length", "ContentType", "IsActive")));
            r["api/GenericAudit/UploadQuestionInstanceFileForMobile"] = call =>
            {
                var body = call.BodyObject ?? new JObject();
                var file = new JObject
                {
                    ["QuestionInstanceId"] = Json.Get(body, "QuestionInstanceId")?.DeepClone() ?? 0,
                    ["Name"] = Json.Get(body, "FileName")?.DeepClone() ?? Json.Get(body, "Name")?.DeepClone(),
                    ["Comment"] = Json.Get(body, "Comment")?.DeepClone(),
                    ["ContentType"] = Json.Get(body, "ContentType")?.DeepClone() ?? "application/octet-stream",
                    ["Content"] = Json.Get(body, "FileStream")?.DeepClone() ?? Json.Get(body, "FileContent")?.DeepClone() ?? Json.Get(body, "Content")?.DeepClone() ?? Json.Get(body, "Base64String")?.DeepClone(),
                    ["UploadedEmployeeId"] = Json.Int(Json.Get(call.User, "UserId")) ?? 1,
                    ["UploadedDateTime"] = Now(),
                    ["IsActive"] = true
                };
                var stored = Store.Save("questionFiles", file);
                Json.Set(stored, "Uri", call.BaseUrl + "backend/api/GenericAudit/DownloadAttachment?fileName=" + Uri.EscapeDataString(Json.Text(Json.Get(stored, "Name")) ?? "file") + "&questionInstanceId=" + Json.Text(Json.Get(stored, "QuestionInstanceId")));
                var question = Store.Find("questionInstances", "Id", Json.Get(stored, "QuestionInstanceId"));
                if (question != null)
                {
                    Json.Set(question, "FilesCount", (Json.Int(Json.Get(question, "FilesCount")) ?? 0) + 1);
                }
                return "Success";
            };
            r["api/GenericAudit/RemoveQuestionInstanceFile"] = call =>
            {
                var file = Store.Find("questionFiles", "Id", call.Q("fileId"));
                if (file != null)
                {
                    Json.Set(file, "IsActive", false);
                    var question = Store.Find("questionInstances", "Id", Json.Get(file, "QuestionInstanceId"));
                    if (question != null)
                    {
                        Json.Set(question, "FilesCount", Math.Max(0, (Json.Int(Json.Get(question, "FilesCount")) ?? 1) - 1));
                    }
                }
                return "Success";
            };
            r["api/GenericAudit/DownloadAttachment"] = call =>
            {
                var file = Filter(Store.Items("questionFiles"), call, "QuestionInstanceId", "fileName=Name").LastOrDefault();
                string content = Json.Text(Json.Get(file, "Content"));
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes("attachment");
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        bytes = Convert.FromBase64String(content);
                    }
                    catch (FormatException)
                    {
                        bytes = System.Text.Encoding.UTF8.GetBytes(content);
                    }
                }
                return Reply.File(bytes, Json.Text(Json.Get(file, "ContentType")) ?? "application/octet-stream");
            };

            #endregion

            #region Rooms (mattress audit)

            r["api/GenericAudit/GetRoomDetailsForHomeWithStatus"] = call => Json.Array(Filter(Store.Items("rooms"), call, "homeId=HomeId").Where(x => Json.Get(x, "IsActive")?.Type != JTokenType.Boolean || Json.Bool(Json.Get(x, "IsActive"))).Select(Room));
            r["api/GenericAudit/AddRoom"] = call =>
            {
                var room = call.BodyObject ?? new JObject();
                Json.Set(room, "IsActive", true);
                return Json.Get(Store.Save("rooms", room), "Id").DeepClone();
            };
            // The app reads the reply as the room's id, to assign the mattress type to.
            r["api/GenericAudit/UpdateRoom"] = Save("rooms", "id");
            r["api/GenericAudit/AssignMattressTypeToRoom"] = call =>
            {
                // The app reads the reply as the room's new set-up id.
                var room = Store.Find("rooms", "Id", call.Q("roomId"));
                if (room == null)
                {
                    return 0;
                }
                int setupId = Store.Items("rooms").Max(x => Json.Int(Json.Get(x, "RoomSetupId")) ?? 0) + 1;
                Json.Set(room, "MattressTypeId", call.QInt("mattressTypeId") ?? 0);
                Json.Set(room, "RoomSetupId", setupId);
                return setupId;
            };
            r["api/GenericAudit/DeleteRoom"] = call =>
            {
                var room = Store.Find("rooms", "Id", call.Q("roomId"));
                if (room != null)
                {
                    Json.Set(room, "IsActive", false);
                }
                return "Success";
            };

            #endregion

            #region Mock inspection (KLOE wizard)

            r["api/NewAudit/GetHomeAudits"] = List("mockAudits", "id=HomeId");
            r["api/NewAudit/CreateNewAuditForHome"] = call =>
            {
                var home = Store.Find("homes", "Id", call.Q("homeId"));
                var audit = Store.Save("mockAudits", new JObject
                {
                    ["HomeId"] = call.QInt("homeId") ?? 0,
                    ["AuditScoringType"] = call.QInt("auditScoringType"),
                    ["AuditType"] = call.QInt("auditType"),
                    ["CreatorId"] = Json.Int(Json.Get(call.User, "UserId")) ?? 1,
                    ["DateCreated"] = Now(),
                    ["CreatedDateTime"] = Now(),
                    ["IsActive"] = true,
                    ["IsDiscarded"] = false,
                    ["Home"] = new JObject { ["Id"] = call.QInt("homeId") ?? 0, ["Name"] = Json.Get(home, "Name")?.DeepClone() }
                });
                CreateTags(Json.Int(Json.Get(audit, "Id")).Value);
                return Json.Get(audit, "Id").DeepClone();
            };
            r["api/NewAudit/GetInitialData"] = call => new JObject
            {
                ["AuditId"] = call.QInt("auditId") ?? 0,
                ["AuditSections"] = Json.Array(Store.Items("kloeSections"))
            };
            r["api/NewAudit/GetTagsForAudit"] = call =>
            {
                if (!Store.Items("mockTags").Any(x => Json.Text(Json.Get(x, "AuditId")) == call.Q("auditId")) && call.QInt("auditId") != null)
                {
                    CreateTags(call.QInt("auditId").Value);
                }
                return Json.Array(Filter(Store.Items("mockTags"), call, "AuditId", "SectionId"));
            };
            r["api/NewAudit/UpdateTag"] = call =>
            {
                var tag = Store.Find("mockTags", "Id", call.Q("tagId"));
                var status = Store.Find("tagStatuses", "Id", call.Q("newStatus"));
                if (tag == null)
                {
                    return JValue.CreateNull();
                }
                Json.Set(tag, "StatusId", call.QInt("newStatus") ?? 1);
                Json.Set(tag, "StatusWeight", Json.Get(status, "Weight")?.DeepClone() ?? 0);
                Json.Set(tag, "StatusDescription", Json.Get(status, "StatusDescription")?.DeepClone());
                return tag.DeepClone();
            };
            r["api/NewAudit/GetPromptsForSection"] = call => Json.Array(Store.Items("kloes").Where(x => Json.Text(Json.Get(x, "SectionId")) == call.Q("SectionId")).Select(k => new JObject
            {
                ["KLOEId"] = Json.Get(k, "Id")?.DeepClone(),
                ["KLOEName"] = Json.Get(k, "KLOEname")?.DeepClone(),
                ["SectionId"] = Json.Get(k, "SectionId")?.DeepClone(),
                ["AuditId"] = call.QInt("AuditId") ?? 0
            }));
            r["api/NewAudit/GetSectionInfoForAudit"] = call =>
            {
                var tags = Filter(Store.Items("mockTags"), call, "auditId=AuditId", "sectionId=SectionId").ToList();
                return new JObject
                {
                    ["AuditId"] = call.QInt("auditId") ?? 0,
                    ["SectionId"] = call.QInt("sectionId") ?? 0,
                    ["Score"] = tags.Sum(x => Json.Int(Json.Get(x, "StatusWeight")) ?? 0),
                    ["AnsweredTags"] = tags.Count(x => (Json.Int(Json.Get(x, "StatusId")) ?? 1) != 1),
                    ["TotalTags"] = tags.Count
                };
            };
            r["api/NewAudit/SyncMobileUpdatedMockInspectionToServer"] = SyncMockInspection;
            r["api/NewAudit/SyncNewlyCreatedMockInspectionFromMobileToserver"] = SyncMockInspection;

            #endregion
        }

        #region Instances

        public static JObject Instance(int? id)
        {
            return id == null ? null : Store.Find("auditInstances", "Id", id.Value);
        }

        /// <summary>POST CreateAuditInstanceRequestDto: a new instance of the type for the home, with one question instance per template question.</summary>
        private static JObject CreateInstance(Call call, JObject request = null)
        {
            request = request ?? call.BodyObject ?? new JObject();
            var type = Store.Find("auditTypes", "Id", Json.Get(request, "GenericAuditTypeId")) ?? throw new InvalidOperationException("Unknown audit type");
            var home = Store.Find("homes", "Id", Json.Get(request, "HomeId"));
            var creator = Store.Find("employees", "Id", Json.Get(request, "CreatedByEmployeeId")) ?? Store.Find("employees", "Id", Json.Get(call.User, "UserId"));
            var room = Store.Find("rooms", "Id", Json.Get(request, "RoomId"));
            var mattress = Store.Find("mattressTypes", "Id", Json.Get(room, "MattressTypeId"));
            int id = Store.NextId("auditInstances");
            string guid = Guid.NewGuid().ToString();
            var instance = new JObject
            {
                ["Id"] = id,
                ["HomeId"] = Json.Get(home, "Id")?.DeepClone(),
                ["HomeName"] = Json.Get(home, "Name")?.DeepClone(),
                ["Frequency"] = Json.Get(type, "FrequencyPer")?.DeepClone() ?? "Monthly",
                ["CreatedByEmployeeId"] = Json.Get(creator, "Id")?.DeepClone() ?? 0,
                ["CreatedBy"] = FullName(creator),
                ["CreatedDate"] = Now(),
                ["SubmittedDate"] = null,
                ["GenericAuditTypeId"] = Json.Get(type, "Id").DeepClone(),
                ["GenericAuditTypeName"] = Json.Get(type, "Name").DeepClone(),
                ["IsActive"] = true,
                ["AuditDate"] = null,
                ["AuditedByEmployeeId"] = Json.Get(creator, "Id")?.DeepClone(),
                ["AuditedByFullName"] = FullName(creator),
                ["AuditInstanceStatusId"] = 1,
                ["AuditInstanceStatusName"] = "In Progress",
                ["AuditOutcomeStatusId"] = null,
                ["AuditOutcomeStatusName"] = null,
                ["AuditInstanceRatingComment"] = null,
                ["AuditFunctionalityTypeDescription"] = "Generic",
                ["PdfType"] = "Generic",
                ["ResidentId"] = null,
                ["ServiceUserId"] = null,
                ["EmployeeId"] = null,
                ["EmployeeFullName"] = null,
                ["RequiresResident"] = Json.Bool(Json.Get(type, "RequiresResident")),
                ["RequiresEmployee"] = Json.Bool(Json.Get(type, "RequiresEmployee")),
                ["RequiresRoom"] = Json.Bool(Json.Get(type, "RequiresRoom")),
                ["RequiresDate"] = Json.Bool(Json.Get(type, "RequiresDate")),
                ["DateAssigned"] = false,
                ["StateId"] = 1,
                ["StateName"] = "In Progress",
                ["StateKey"] = "InProgress",
                ["IsEditable"] = true,
                ["RoomId"] = Json.Get(room, "Id")?.DeepClone(),
                ["RoomNumber"] = Json.Text(Json.Get(room, "RoomNumber")),
                ["RoomSetUpId"] = Json.Get(room, "RoomSetupId")?.DeepClone(),
                ["MattressTypeId"] = Json.Get(room, "MattressTypeId")?.DeepClone(),
                ["MattressTypeName"] = Json.Get(mattress, "Name")?.DeepClone(),
                ["AuditMonth"] = null,
                ["HideCQCRating"] = Json.Get(type, "HideCQCRating")?.DeepClone() ?? 0,
                ["ShowKloes"] = Json.Bool(Json.Get(type, "ShowKloes")),
                ["HideRisksOrHazards"] = Json.Bool(Json.Get(type, "HideRisksOrHazards")),
                ["AuditInstanceGuid"] = guid,
                ["UpdatedOn"] = Now()
            };
            // The schedule occurrence the instance was begun for (CreateAuditInstanceRequestDto.AuditHomeFrequency), when given.
            if (Json.Get(request, "AuditHomeFrequency") is JObject frequency)
            {
                instance["FrequencyId"] = Json.Get(frequency, "Id")?.DeepClone();
                foreach (var field in new[] { "StartDate", "DueDate", "ActiveFromDate", "ActiveToDate" })
                {
                    instance[field] = Json.Get(frequency, field)?.DeepClone();
                }
            }
            Store.Coll("auditInstances").Add(instance);

            // Template ids map to the new question instance ids, so that sub-questions point at their new parent.
            var templates = Store.Items("auditQuestions").Where(q => Json.Int(Json.Get(q, "GenericAuditTypeId")) == Json.Int(Json.Get(type, "Id"))).ToList();
            var newIds = new Dictionary<int, int>();
            var newGuids = new Dictionary<int, string>();
            foreach (var template in templates)
            {
                newIds[Json.Int(Json.Get(template, "Id")).Value] = Store.NextId("questionInstances") + newIds.Count;
                newGuids[Json.Int(Json.Get(template, "Id")).Value] = Guid.NewGuid().ToString();
            }
            foreach (var template in templates)
            {
                int questionId = newIds[Json.Int(Json.Get(template, "Id")).Value];
                int? parent = Json.Int(Json.Get(template, "ParentId"));
                var question = (JObject)template.DeepClone();
                question.Remove("GenericAuditTypeId");
                Json.Set(question, "Id", questionId);
                Json.Set(question, "QuestionInstanceCustomId", $"{id}-{Json.Text(Json.Get(template, "Id"))}");
                Json.Set(question, "AuditInstanceId", id);
                Json.Set(question, "ParentId", parent != null && newIds.ContainsKey(parent.Value) ? newIds[parent.Value] : (int?)null);
                Json.Set(question, "QuestionInstanceStatusId", 1);
                Json.Set(question, "QuestionInstanceStatusDescription", "Not answered");
                Json.Set(question, "HasComment", Json.Bool(Json.Get(template, "HasComment")));
                Json.Set(question, "QuestionComment", null);
                Json.Set(question, "IsAccessible", true);
                Json.Set(question, "IsDisabled", false);
                Json.Set(question, "RoomId", Json.Get(room, "Id")?.DeepClone());
                Json.Set(question, "RoomNumber", Json.Text(Json.Get(room, "RoomNumber")));
                Json.Set(question, "MattressTypeId", Json.Get(room, "MattressTypeId")?.DeepClone());
                Json.Set(question, "QuestionInstanceGuid", newGuids[Json.Int(Json.Get(template, "Id")).Value]);
                Json.Set(question, "ParentQuestionInstanceGuid", parent != null && newGuids.ContainsKey(parent.Value) ? newGuids[parent.Value] : null);
                Json.Set(question, "AuditInstanceGuid", guid);
                Json.Set(question, "FilesCount", 0);
                Json.Set(question, "Answers", AnswersFor(question));
                Json.Set(question, "SelectedAnswers", new JArray());
                Json.Set(question, "AnswerScores", new JArray());
                Store.Coll("questionInstances").Add(question);
            }
            AddInstanceTimeline(instance, 4, "Audit created", Json.Text(Json.Get(type, "Name")), call);
            return instance;
        }

        /// <summary>The answers of the question's answer set, in the AnswerListDto shape.</summary>
        private static JArray AnswersFor(JObject question)
        {
            return new JArray(Store.Items("genericAnswers")
                .Where(a => Json.Int(Json.Get(a, "AnswerSetId")) == Json.Int(Json.Get(question, "AnswerSetId")))
                .Select(a => new JObject
                {
                    ["AnswerId"] = Json.Get(a, "Id").DeepClone(),
                    ["AnswerDescription"] = Json.Get(a, "Description").DeepClone(),
                    ["Value"] = Json.Get(a, "Value")?.DeepClone(),
                    ["AnswerSetId"] = Json.Get(a, "AnswerSetId").DeepClone(),
                    ["ShowSubQuestion"] = Json.Get(a, "ShowSubQuestion")?.DeepClone() ?? false,
                    ["ProduceAction"] = Json.Get(a, "ProduceAction")?.DeepClone() ?? false,
                    ["HexColor"] = Json.Get(a, "HexColor")?.DeepClone(),
                    ["ShowIncorporateIntoHomeActionPlan"] = Json.Get(a, "ShowIncorporateIntoHomeActionPlan")?.DeepClone() ?? false,
                    ["ShowScore"] = Json.Get(a, "ShowScore")?.DeepClone() ?? false,
                    ["PredefineActionCreation"] = Json.Get(a, "PredefineActionCreation")?.DeepClone() ?? false,
                    ["QuestionInstanceId"] = Json.Get(question, "Id").DeepClone(),
                    ["QuestionTypeId"] = Json.Get(question, "QuestionTypeId")?.DeepClone() ?? 0,
                    ["TextValue"] = null,
                    ["ActionCreated"] = false,
                    ["ActionId"] = null,
                    ["Comment"] = null
                }));
        }

        /// <summary>The instance's questions, top level first, each with its sub-questions nested.</summary>
        private static JArray Questions(JObject instance)
        {
            int? id = Json.Int(Json.Get(instance, "Id"));
            var all = Store.Items("questionInstances").Where(q => Json.Int(Json.Get(q, "AuditInstanceId")) == id)
                .OrderBy(q => Json.Int(Json.Get(q, "OrderIndex")) ?? 0).ToList();
            JObject Nest(JObject question)
            {
                var copy = (JObject)question.DeepClone();
                copy["SubQuestions"] = new JArray(all.Where(s => Json.Int(Json.Get(s, "ParentId")) == Json.Int(Json.Get(question, "Id"))).Select(Nest));
                copy["Files"] = Json.Array(Store.Items("questionFiles").Where(f => Json.Int(Json.Get(f, "QuestionInstanceId")) == Json.Int(Json.Get(question, "Id")) && Json.Bool(Json.Get(f, "IsActive")))
                    .Select(f => Json.Pick(f, "Id", "QuestionInstanceId", "Name", "Uri", "Comment", "UploadedEmployeeId", "UploadedDateTime", "Length", "ContentType", "IsActive")));
                return copy;
            }
            return new JArray(all.Where(q => Json.Int(Json.Get(q, "ParentId")) == null).Select(Nest));
        }

        private static JArray Sections(JObject instance)
        {
            int? id = Json.Int(Json.Get(instance, "Id"));
            return new JArray(Store.Items("auditSections")
                .Where(s => Json.Int(Json.Get(s, "GenericAuditTypeId")) == Json.Int(Json.Get(instance, "GenericAuditTypeId")))
                .OrderBy(s => Json.Int(Json.Get(s, "OrderIndex")) ?? 0)
                .Select(s =>
                {
                    var copy = (JObject)s.DeepClone();
                    var sectionInstance = Store.Items("sectionInstances").FirstOrDefault(x => Json.Int(Json.Get(x, "AuditInstanceId")) == id && Json.Int(Json.Get(x, "SectionId")) == Json.Int(Json.Get(s, "Id")));
                    copy["ActionId"] = Json.Get(sectionInstance, "ActionId")?.DeepClone();
                    copy["Comment"] = Json.Get(sectionInstance, "Comment")?.DeepClone();
                    copy["AuditInstanceId"] = id;
                    copy["AuditInstanceGuid"] = Json.Get(instance, "AuditInstanceGuid").DeepClone();
                    return copy;
                }));
        }

        /// <summary>GetAuditInstanceDetails: the instance with its sections and questions (AuditInstanceDetailsDto).</summary>
        public static JObject Details(JObject instance)
        {
            if (instance == null)
            {
                return null;
            }
            var details = (JObject)instance.DeepClone();
            details["Sections"] = Sections(instance);
            details["Questions"] = Questions(instance);
            return details;
        }

        /// <summary>GetAuditInstanceActionQuestions: the instance with its questions and section instances (GenericAuditDetailsDto).</summary>
        private static JObject ActionQuestions(JObject instance)
        {
            if (instance == null)
            {
                return null;
            }
            int? id = Json.Int(Json.Get(instance, "Id"));
            var details = (JObject)instance.DeepClone();
            details["Questions"] = Questions(instance);
            details["AuditSectionInstances"] = Json.Array(Store.Items("sectionInstances").Where(x => Json.Int(Json.Get(x, "AuditInstanceId")) == id));
            details["ActionQuestions"] = new JArray();
            details["PendingActionQuestions"] = new JArray();
            details["ActionSections"] = new JArray();
            details["PendingActionSections"] = new JArray();
            details["AuditAnswerScores"] = new JArray();
            return details;
        }

        /// <summary>The status text that the audit history shows.</summary>
        private static string Status(JObject instance)
        {
            if (Json.Text(Json.Get(instance, "StateKey")) == "Submitted")
            {
                return "Submitted";
            }
            if (Json.Bool(Json.Get(instance, "RequiresResident")) && Json.Get(instance, "ResidentId")?.Type is null or JTokenType.Null)
            {
                return "Requires Resident";
            }
            if (Json.Bool(Json.Get(instance, "RequiresEmployee")) && Json.Get(instance, "EmployeeId")?.Type is null or JTokenType.Null)
            {
                return "Requires Employee";
            }
            if (Json.Bool(Json.Get(instance, "RequiresDate")) && !Json.Bool(Json.Get(instance, "DateAssigned")))
            {
                return "Requires Date";
            }
            return "In Progress";
        }

        /// <summary>One row of the audit history (AuditInstanceOverviewDto).</summary>
        public static JObject Overview(JObject instance)
        {
            var home = Store.Find("homes", "Id", Json.Get(instance, "HomeId"));
            return new JObject
            {
                ["AuditInstanceId"] = Json.Get(instance, "Id").DeepClone(),
                ["AuditInstanceGuid"] = Json.Get(instance, "AuditInstanceGuid").DeepClone(),
                ["AuditInstanceStatus"] = Status(instance),
                ["AuditedByFullName"] = Json.Get(instance, "AuditedByFullName")?.DeepClone(),
                ["CreatedDate"] = Json.Get(instance, "CreatedDate")?.DeepClone(),
                ["SubmittedDate"] = Json.Get(instance, "SubmittedDate")?.DeepClone(),
                ["Outcome1"] = Json.Get(instance, "AuditOutcomeStatusName")?.DeepClone(),
                ["Outcome2"] = null,
                ["Outcome2Description"] = null,
                ["PdfType"] = Json.Get(instance, "PdfType")?.DeepClone(),
                ["ServiceUserFullName"] = Json.Get(instance, "ServiceUserFullName")?.DeepClone(),
                ["HomeName"] = Json.Get(home, "Name")?.DeepClone(),
                ["HomeId"] = Json.Get(instance, "HomeId")?.DeepClone(),
                ["RoomId"] = Json.Get(instance, "RoomId")?.DeepClone(),
                ["AuditTypeName"] = Json.Get(instance, "GenericAuditTypeName")?.DeepClone(),
                ["GenericAuditTypeId"] = Json.Get(instance, "GenericAuditTypeId")?.DeepClone(),
                ["FrequencyId"] = Json.Get(instance, "FrequencyId")?.DeepClone() ?? (Json.Int(Json.Get(instance, "HomeId")) ?? 0) * 100 + (Json.Int(Json.Get(instance, "GenericAuditTypeId")) ?? 0),
                ["StartDate"] = Json.Get(instance, "StartDate")?.DeepClone() ?? Occurrence().Start,
                ["DueDate"] = Json.Get(instance, "DueDate")?.DeepClone() ?? Occurrence().Due,
                ["ActiveFromDate"] = Json.Get(instance, "ActiveFromDate")?.DeepClone() ?? Occurrence().Start,
                ["ActiveToDate"] = Json.Get(instance, "ActiveToDate")?.DeepClone() ?? Occurrence().Due
            };
        }

        /// <summary>This month's occurrence of the monthly schedules: its first and last day, as the service writes dates.</summary>
        private static (string Start, string Due) Occurrence()
        {
            var start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            return (start.ToString("yyyy-MM-ddTHH:mm:ss"), start.AddMonths(1).AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ss"));
        }

        /// <summary>
        /// A member left at its type's default (0, false, the least date): the reopen sends only Id and StateKey
        /// in a whole AuditInstanceDetailsDto, so such members keep the stored value.
        /// </summary>
        private static bool IsUnset(JToken value)
        {
            return (value.Type == JTokenType.Integer && (long)value == 0) || (value.Type == JTokenType.Boolean && !(bool)value)
                || (value.Type == JTokenType.String && ((string)value).StartsWith("0001-01-01"));
        }

        /// <summary>POST UpdateAuditInstance: the auditor, dates and state; StateKey "Submitted" closes the instance, "InProgress" reopens it.</summary>
        private static object UpdateInstance(Call call, JObject body, int? id)
        {
            var instance = Instance(id);
            if (instance == null || body == null)
            {
                return "Fail";
            }
            foreach (var property in body.Properties())
            {
                if (property.Value.Type == JTokenType.Array || property.Value.Type == JTokenType.Object || property.Value.Type == JTokenType.Null
                    || property.Name.Equals("Id", StringComparison.OrdinalIgnoreCase) || property.Name.Equals("AuditInstanceGuid", StringComparison.OrdinalIgnoreCase)
                    || property.Name.Equals("IsActive", StringComparison.OrdinalIgnoreCase) || IsUnset(property.Value))
                {
                    continue;
                }
                Json.Set(instance, property.Name, property.Value.DeepClone());
            }
            var auditor = Store.Find("employees", "Id", Json.Get(instance, "AuditedByEmployeeId"));
            if (auditor != null)
            {
                Json.Set(instance, "AuditedByFullName", FullName(auditor));
            }
            string state = Json.Text(Json.Get(body, "StateKey"));
            if (state == "Submitted")
            {
                Json.Set(instance, "IsEditable", false);
                Json.Set(instance, "StateId", 2);
                Json.Set(instance, "StateName", "Submitted");
                Json.Set(instance, "AuditInstanceStatusId", 2);
                Json.Set(instance, "AuditInstanceStatusName", "Submitted");
                Json.Set(instance, "SubmittedDate", Now());
                // The app words a state change as "<EntryDescription> to <StateName>".
                AddInstanceTimeline(instance, 4, "Audit submitted", "State Changed", call)["StateName"] = "Submitted";
            }
            else if (state == "InProgress")
            {
                Json.Set(instance, "IsEditable", true);
                Json.Set(instance, "StateId", 1);
                Json.Set(instance, "StateName", "In Progress");
                Json.Set(instance, "AuditInstanceStatusId", 1);
                Json.Set(instance, "AuditInstanceStatusName", "In Progress");
                Json.Set(instance, "SubmittedDate", null);
            }
            Json.Set(instance, "UpdatedOn", Now());
            return "Success";
        }

        /// <summary>
        /// POST SaveAnswer (QuestionInstanceDetailsDto or GenericQuestionDto): keeps the selected
        /// answers and the comment on the question instance; an answer that carries an Action gets
        /// it created, with the new id in the answer's ActionId. The reply is the saved question.
        /// </summary>
        private static object SaveAnswer(Call call)
        {
            var body = call.BodyObject ?? new JObject();
            var question = Store.Find("questionInstances", "Id", Json.Get(body, "Id"));
            if (question == null && Json.Text(Json.Get(body, "QuestionInstanceGuid")) is string guid)
            {
                question = Store.Find("questionInstances", "QuestionInstanceGuid", guid);
            }
            if (question == null)
            {
                return Reply.Json(400, new { message = "Unknown question instance" });
            }
            var instance = Instance(Json.Int(Json.Get(question, "AuditInstanceId")));
            var selected = new JArray();
            foreach (var answer in (Json.Get(body, "SelectedAnswers") as JArray ?? new JArray()).OfType<JObject>())
            {
                var copy = (JObject)answer.DeepClone();
                if (Json.Get(copy, "Action") is JObject action)
                {
                    Json.Set(action, "QuestionInstanceId", Json.Get(question, "Id").DeepClone());
                    var stored = CompanyRoutes.SaveAction(call, action, instance);
                    Json.Set(copy, "ActionId", Json.Get(stored, "ActionId").DeepClone());
                    Json.Set(copy, "ActionCreated", true);
                    Json.Set(copy, "Action", null);
                    AddInstanceTimeline(instance, 5, "Action", Json.Text(Json.Get(stored, "ActionTitle")), call)["ActionId"] = Json.Get(stored, "ActionId").DeepClone();
                }
                Json.Set(copy, "QuestionInstanceId", Json.Get(question, "Id").DeepClone());
                // The service keeps these flags as booleans: a null the app sent is stored as false.
                foreach (var flag in new[] { "ProduceAction", "ActionRecommended" })
                {
                    if (Json.Get(copy, flag) is JToken value && value.Type == JTokenType.Null)
                    {
                        Json.Set(copy, flag, false);
                    }
                }
                selected.Add(copy);
            }
            Json.Set(question, "SelectedAnswers", selected);
            foreach (var field in new[] { "QuestionComment", "AuditedDate", "SelectedMattressTypeId" })
            {
                var value = Json.Get(body, field);
                if (value != null)
                {
                    Json.Set(question, field, value.DeepClone());
                }
            }
            Json.Set(question, "QuestionInstanceStatusId", selected.Count > 0 ? 2 : 1);
            Json.Set(question, "QuestionInstanceStatusDescription", selected.Count > 0 ? "Answered" : "Not answered");
            if (instance != null)
            {
                Json.Set(instance, "UpdatedOn", Now());
            }
            var reply = (JObject)question.DeepClone();
            reply["AuditInstanceGild"] = Json.Get(question, "AuditInstanceGuid")?.DeepClone();
            reply["SubQuestions"] = new JArray();
            return reply;
        }

        private static JObject AddInstanceTimeline(JObject instance, int typeId, string title, string description, Call call)
        {
            var type = Store.Find("timelineEntryTypes", "Id", typeId);
            var entry = Store.Save("auditTimeline", new JObject
            {
                ["AuditInstanceId"] = Json.Get(instance, "Id")?.DeepClone(),
                ["EntryTypeId"] = typeId,
                ["EntryTypeDescription"] = Json.Get(type, "Name")?.DeepClone(),
                ["EntryId"] = 0,
                ["EntryDescription"] = description,
                ["CommentTitle"] = title,
                ["TimeLineComment"] = description,
                ["TimeOfEntry"] = Now(),
                ["UserId"] = Json.Int(Json.Get(call.User, "UserId")) ?? 1,
                ["UserName"] = $"{Json.Text(Json.Get(call.User, "FirstName"))} {Json.Text(Json.Get(call.User, "LastName"))}".Trim()
            });
            Json.Set(entry, "EntryId", Json.Get(entry, "Id").DeepClone());
            return entry;
        }

        #endregion

        #region Schedules

        /// <summary>
        /// One row per audit type for the home: the schedule (monthly, due at the end of this
        /// month), the counts of instances in progress (ToDo) and submitted (Completed) and the
        /// type's actions. The fields serve both AuditPlannerOverviewDto and GenericAuditHomeFrequencyDto.
        /// </summary>
        private static IEnumerable<JObject> Schedules(Call call)
        {
            return Schedules(call.QInt("homeId") ?? Json.Int(Json.Get(Store.Items("homes").FirstOrDefault(), "Id")) ?? 0);
        }

        /// <summary>GetUserHomesForMobile: each home with the counts of its audits by status (AuditHomesAndStatusDto).</summary>
        public static IEnumerable<JObject> HomesWithCounts()
        {
            foreach (var home in Store.Items("homes").ToList())
            {
                var rows = Schedules(Json.Int(Json.Get(home, "Id")) ?? 0).ToList();
                var copy = (JObject)home.DeepClone();
                copy["NotStartedCount"] = rows.Count(x => Json.Text(Json.Get(x, "Status")) == "Not started");
                copy["InProgressCount"] = rows.Count(x => Json.Text(Json.Get(x, "Status")) == "In progress");
                copy["CompletedCount"] = rows.Count(x => Json.Text(Json.Get(x, "Status")) == "Completed");
                copy["OverdueCount"] = 0;
                yield return copy;
            }
        }

        private static IEnumerable<JObject> Schedules(int homeId)
        {
            var home = Store.Find("homes", "Id", homeId);
            var today = DateTime.Today;
            var start = new DateTime(today.Year, today.Month, 1);
            var due = start.AddMonths(1).AddDays(-1);
            foreach (var type in Store.Items("auditTypes").Where(t => Json.Get(t, "IsActive") == null || Json.Bool(Json.Get(t, "IsActive"))))
            {
                int typeId = Json.Int(Json.Get(type, "Id")).Value;
                var instances = Store.Items("auditInstances").Where(i => Json.Int(Json.Get(i, "HomeId")) == homeId && Json.Int(Json.Get(i, "GenericAuditTypeId")) == typeId && Json.Bool(Json.Get(i, "IsActive"))).ToList();
                int completed = instances.Count(i => Json.Text(Json.Get(i, "StateKey")) == "Submitted");
                var folder = Store.Find("auditFolders", "Id", Json.Get(type, "FolderId"));
                var frequency = new JObject
                {
                    ["Id"] = homeId * 100 + typeId,
                    ["AuditHomeId"] = homeId * 100 + typeId,
                    ["HomeId"] = homeId,
                    ["HomeName"] = Json.Get(home, "Name")?.DeepClone(),
                    ["GenericAuditTypeId"] = typeId,
                    ["Title"] = Json.Get(type, "Name").DeepClone(),
                    ["Frequency"] = 1,
                    ["FrequencyPer"] = "m",
                    ["StartDate"] = start.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["DueDate"] = due.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["ActiveFromDate"] = start.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["ActiveToDate"] = due.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["IsTimeRestricted"] = false,
                    ["CanConduct"] = true,
                    ["RequiresRoom"] = Json.Bool(Json.Get(type, "RequiresRoom")),
                    ["IsAccessible"] = true,
                    ["FolderId"] = Json.Get(type, "FolderId")?.DeepClone()
                };
                // Every instance of the type counts toward this month's occurrence: its overview carries the occurrence's id and dates.
                frequency["AuditInstances"] = new JArray(instances.Select(i =>
                {
                    var overview = Overview(i);
                    foreach (var field in new[] { "StartDate", "DueDate", "ActiveFromDate", "ActiveToDate" })
                    {
                        overview[field] = frequency[field].DeepClone();
                    }
                    overview["FrequencyId"] = frequency["Id"].DeepClone();
                    return overview;
                }));
                frequency["AuditScheduleExtensions"] = new JArray();
                var row = (JObject)frequency.DeepClone();
                row["RowId"] = typeId;
                row["AuditTypeName"] = Json.Get(type, "Name").DeepClone();
                row["FolderName"] = Json.Get(folder, "Name")?.DeepClone();
                row["FrequencyId"] = 3;
                row["FrequencyString"] = "1 time per month";
                row["ToDo"] = instances.Count - completed;
                row["Completed"] = completed;
                row["RelatedToSections"] = new JArray();
                row["RelatedToSectionsFromKloes"] = new JArray();
                row["Actions"] = Json.Array(CompanyRoutes.LiveActions().Where(a => Json.Int(Json.Get(a, "HomeId")) == homeId && Json.Int(Json.Get(a, "AuditTypeId")) == typeId));
                row["CloseDeadline"] = due.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss");
                row["CanConductStr"] = "Yes";
                row["OpenClosedStr"] = "Open";
                row["Status"] = instances.Count == 0 ? "Not started" : completed == instances.Count ? "Completed" : "In progress";
                row["InstancesAny"] = instances.Count > 0;
                row["RoleIds"] = Json.Get(type, "RoleIds")?.DeepClone();
                row["AuditHomeFrequency"] = frequency;
                yield return row;
            }
        }

        #endregion

        #region Rooms, residents

        private static JObject Room(JObject room)
        {
            var mattress = Store.Find("mattressTypes", "Id", Json.Get(room, "MattressTypeId"));
            int? roomId = Json.Int(Json.Get(room, "Id"));
            var last = Store.Items("auditInstances").LastOrDefault(i => Json.Int(Json.Get(i, "RoomId")) == roomId && Json.Bool(Json.Get(i, "IsActive")));
            string status = last == null ? "Not started" : Json.Text(Json.Get(last, "StateKey")) == "Submitted" ? "Completed" : "In progress";
            return new JObject
            {
                ["RoomId"] = roomId ?? 0,
                ["RoomNumber"] = Json.Int(Json.Get(room, "RoomNumber")) ?? 0,
                ["NumberOfBeds"] = Json.Int(Json.Get(room, "NumberOfBeds")) ?? 1,
                ["MattressTypeId"] = Json.Int(Json.Get(room, "MattressTypeId")) ?? 0,
                ["RoomSetupId"] = Json.Int(Json.Get(room, "RoomSetupId")) ?? 0,
                ["MattressName"] = Json.Get(mattress, "Name")?.DeepClone(),
                ["MattressDescription"] = Json.Get(mattress, "Description")?.DeepClone(),
                ["MattressAuditStatus"] = status,
                ["MattressAuditStatusKey"] = status.Replace(" ", string.Empty),
                ["IsActive"] = true
            };
        }

        private static JObject Resident(JObject serviceUser)
        {
            var home = Store.Find("homes", "Id", Json.Get(serviceUser, "HomeId"));
            return new JObject
            {
                ["Id"] = Json.Get(serviceUser, "Id").DeepClone(),
                ["Name"] = FullName(serviceUser),
                ["FullName"] = FullName(serviceUser),
                ["ResidentTypeId"] = Json.Int(Json.Get(serviceUser, "ResidentTypeId")) ?? 1,
                ["DateOfBirth"] = Json.Get(serviceUser, "DateOfBirth")?.DeepClone(),
                ["HomeId"] = Json.Get(serviceUser, "HomeId")?.DeepClone(),
                ["HomeName"] = Json.Get(home, "Name")?.DeepClone(),
                ["ResidentGuid"] = Json.Get(serviceUser, "ServiceUserGuid")?.DeepClone()
            };
        }

        #endregion

        #region Mock inspection

        /// <summary>One tag per KLOE prompt of every section for a new mock inspection, not yet scored.</summary>
        private static void CreateTags(int auditId)
        {
            foreach (var kloe in Store.Items("kloes").ToList())
            {
                var section = Store.Find("kloeSections", "Id", Json.Get(kloe, "SectionId"));
                Store.Save("mockTags", new JObject
                {
                    ["AuditId"] = auditId,
                    ["SectionId"] = Json.Get(kloe, "SectionId").DeepClone(),
                    ["SectionName"] = Json.Get(section, "SectionName")?.DeepClone(),
                    ["KLOEId"] = Json.Get(kloe, "Id").DeepClone(),
                    ["QuestionId"] = Json.Get(kloe, "Id").DeepClone(),
                    ["TagQuestion"] = Json.Get(kloe, "Question")?.DeepClone() ?? Json.Get(kloe, "KLOEname")?.DeepClone(),
                    ["StatusId"] = 1,
                    ["StatusWeight"] = 0,
                    ["StatusDescription"] = "Not Selected",
                    ["PossibleAnswers"] = new JArray(
                        new JObject { ["Id"] = 1, ["AuditAnswer"] = "Evidence seen", ["IsPositive"] = true, ["ParentId"] = 0 },
                        new JObject { ["Id"] = 2, ["AuditAnswer"] = "No evidence", ["IsPositive"] = false, ["ParentId"] = 0 })
                });
            }
        }

        /// <summary>POST MockInspectionSyncModel {AuditDetails, AuditTagsList}: stores the inspection and its tag statuses.</summary>
        private static object SyncMockInspection(Call call)
        {
            var body = call.BodyObject ?? new JObject();
            var details = Json.Get(body, "AuditDetails") as JObject ?? new JObject();
            bool isNew = (Json.Int(Json.Get(details, "Id")) ?? 0) == 0;
            var audit = Store.Save("mockAudits", details);
            int auditId = Json.Int(Json.Get(audit, "Id")).Value;
            if (isNew)
            {
                CreateTags(auditId);
            }
            foreach (var tag in (Json.Get(body, "AuditTagsList") as JArray ?? new JArray()).OfType<JObject>())
            {
                var stored = isNew
                    ? Store.Items("mockTags").FirstOrDefault(x => Json.Int(Json.Get(x, "AuditId")) == auditId && Json.Text(Json.Get(x, "QuestionId")) == Json.Text(Json.Get(tag, "QuestionId")))
                    : Store.Find("mockTags", "Id", Json.Get(tag, "Id"));
                if (stored != null)
                {
                    Json.Set(stored, "StatusId", Json.Get(tag, "StatusId")?.DeepClone() ?? 1);
                    Json.Set(stored, "StatusWeight", Json.Get(tag, "StatusWeight")?.DeepClone() ?? 0);
                }
            }
            return "Success";
        }

        #endregion

        /// <summary>A one-page PDF holding one line of text.</summary>
        public static byte[] Pdf(string text)
        {
            string safe = text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            string stream = $"BT /F1 18 Tf 72 720 Td ({safe}) Tj ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {stream.Length} >>\nstream\n{stream}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var builder = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(builder.Length);
                builder.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = builder.Length;
            builder.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                builder.Append($"{offset:D10} 00000 n \n");
            }
            builder.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return System.Text.Encoding.ASCII.GetBytes(builder.ToString());
        }
    }
}
