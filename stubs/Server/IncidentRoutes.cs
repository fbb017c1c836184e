// Stands in for the company web service's incident management, service user, accident book and home visit report controllers (paths under backend/api/IncidentManagement/..., api/ManagerHomeVisitReport/...).
using Newtonsoft.Json.Linq;
using static Evsavik.StandInServer.RouteKit;

namespace Evsavik.StandInServer
{
    public static class IncidentRoutes
    {
        private static Store Store => Program.Store;

        /// <summary>People-involved lists of the form details, by TypeOfPeople (1 service user .. 5 visitor) and PeopleInvolvedType (1 instigator .. 4 reported by).</summary>
        private static readonly string[,] SelectedListNames =
        {
            { "ServiceUsersInsitigatorList", "ServiceUsersVictimsList", "ServiceUsersWitnessList", "ServiceUsersReportedList" },
            { "StaffInsitigatorList", "StaffVictimsList", "StaffWitnessList", "StaffReportedList" },
            { "OtherProfessionalsInsitigatorList", "OtherProfessionalVictimsList", "OtherProfessionalWitnessList", "OtherProfessionalReportedList" },
            { "FamilyFriendsInsitigatorList", "FamilyFriendsVictimsList", "FamilyFriendsWitnessList", "FamilyFriendsReportedList" },
            { "VisitorInsitigatorList", "VisitorVictimsList", "VisitorWitnessList", "VisitorReportedList" }
        };

        private static readonly string[] ChoiceListNames = { "ServiceUserList", "StaffList", "OtherProfessionalList", "FamilyFriendsList", "VisitorList" };

        public static void Register(Dictionary<string, Func<Call, object>> r)
        {
            #region Service users

            r["api/IncidentManagement/GetServiceUsers"] = call => Json.Array(Store.Items("serviceUsers").Where(x => !Json.Bool(Json.Get(x, "IsArchived"))).Select(ServiceUserReply));
            r["api/IncidentManagement/GetServiceUsersByHome"] = call => Json.Array(Filter(Store.Items("serviceUsers"), call, "homeId=HomeId").Where(x => !Json.Bool(Json.Get(x, "IsArchived"))).Select(ServiceUserReply));
            r["api/IncidentManagement/SaveServiceUser"] = call =>
            {
                SaveServiceUser(call, call.BodyObject ?? new JObject());
                return true;
            };

            #endregion

            #region Incident board lookups

            r["api/IncidentManagement/GetStates"] = List("incidentStates");
            r["api/IncidentManagement/GetTypesOfIncident"] = List("incidentTypes");
            r["api/IncidentManagement/GetIncidentFallTypes"] = List("fallTypes");
            r["api/IncidentManagement/GetBaseData"] = Section("incidentBaseData");
            r["api/IncidentManagement/GetPermissionsForUser"] = call => Json.Array(Store.Items("incidentPermissions").Select(p =>
            {
                var copy = (JObject)p.DeepClone();
                copy["HomeId"] = call.QInt("homeId") ?? 0;
                copy["EmployeeId"] = Json.Int(Json.Get(call.User, "UserId")) ?? 1;
                return copy;
            }));
            r["api/IncidentManagement/GetUserCallPopupPermissions"] = call => "true";

            #endregion

            #region Incident forms

            r["api/IncidentManagement/GetValvodexIncidentAccidents"] = IncidentBoard;
            r["api/IncidentManagement/GetValvodexIncidentAccident"] = call => (object)Store.Find("incidents", "Id", call.Q("id"))?.DeepClone() ?? JValue.CreateNull();
            r["api/IncidentManagement/SaveValvodexIncidentAccident"] = call =>
            {
                var form = call.BodyObject ?? new JObject();
                Stamp(call, form);
                bool isNew = (Json.Int(Json.Get(form, "Id")) ?? 0) == 0;
                // The workflow state is the service's own: a form posted without it keeps the stored one.
                foreach (var owned in new[] { "WorkflowId", "IsActive" })
                {
                    if (!isNew && Json.Get(form, owned)?.Type == JTokenType.Null)
                    {
                        form.Remove(owned);
                    }
                }
                var stored = Store.Save("incidents", form);
                if (isNew)
                {
                    Json.Set(stored, "WorkflowId", Json.Int(Json.Get(stored, "WorkflowId")) ?? 1);
                    Json.Set(stored, "IsSubmitted", false);
                    Json.Set(stored, "IsActive", true);
                    Json.Set(stored, "CanEdit", true);
                    Json.Set(stored, "CanView", true);
                }
                Json.Set(stored, "UpdatedAt", DateTimeOffset.Now.ToString("o"));
                return Json.Int(Json.Get(stored, "Id"));
            };
            r["api/IncidentManagement/SubmitIncidentForm"] = call =>
            {
                var form = Store.Find("incidents", "Id", call.Q("incidentFormId"));
                if (form == null)
                {
                    return AppConstantsFail;
                }
                Json.Set(form, "IsSubmitted", true);
                // A submitted form waits for its review (state s7, "Pending review").
                Json.Set(form, "WorkflowId", 7);
                return "Success";
            };
            r["api/IncidentManagement/AddOrUpdateIncidentForm"] = Save("accidentForms", "id");
            r["api/IncidentManagement/GetPeopleInvolvedDetails"] = PeopleInvolvedDetails;
            r["api/IncidentManagement/GetAllPeopleInvolvedDetails"] = call => Json.Array(People(call.QInt("id")).Select(p =>
            {
                // IsSelected: the person is among the injured (SaveValvodexPeopleInvolvedInInjuryIncident).
                var model = PersonModel(p);
                model["IsSelected"] = Json.Bool(Json.Get(p, "IsInjuriesSustained"));
                return model;
            }));
            r["api/IncidentManagement/SaveValvodexIncidentInvolvedPeople"] = call =>
            {
                var body = call.BodyObject ?? new JObject();
                int? formId = Json.Int(Json.Get(body, "ValvodexIncidentFormId"));
                int? role = Json.Int(Json.Get(body, "PeopleInvolvedType"));
                int? type = Json.Int(Json.Get(body, "TypeOfPeople"));
                var keep = (Json.Text(Json.Get(body, "Ids")) ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                var people = Store.Coll("peopleInvolved");
                foreach (var old in People(formId).Where(p => Json.Int(Json.Get(p, "PeopleInvolvedType")) == role && Json.Int(Json.Get(p, "TypeOfPeople")) == type).ToList())
                {
                    if (!keep.Contains(Json.Text(Json.Get(old, "PeopleDetails"))))
                    {
                        people.Remove(old);
                    }
                }
                foreach (var id in keep)
                {
                    if (!People(formId).Any(p => Json.Int(Json.Get(p, "PeopleInvolvedType")) == role && Json.Int(Json.Get(p, "TypeOfPeople")) == type && Json.Text(Json.Get(p, "PeopleDetails")) == id))
                    {
                        Store.Save("peopleInvolved", new JObject
                        {
                            ["ValvodexIncidentFormId"] = formId,
                            ["PeopleDetails"] = Json.Int(id),
                            ["TypeOfPeople"] = type,
                            ["PeopleInvolvedType"] = role,
                            ["IsInjuriesSustained"] = false
                        });
                    }
                }
                return "Success";
            };
            r["api/IncidentManagement/SaveOtherPeopleInvolved"] = call =>
            {
                var person = call.BodyObject ?? new JObject();
                Stamp(call, person);
                Store.Save("otherPeople", person);
                return true;
            };
            r["api/IncidentManagement/SaveValvodexPeopleInvolvedInInjuryIncident"] = call =>
            {
                // Ids: the injured people of the form (their own ids, comma-separated); the others are not injured.
                var body = call.BodyObject ?? new JObject();
                var injured = (Json.Text(Json.Get(body, "Ids")) ?? string.Empty).Split(',').Select(x => x.Trim()).ToList();
                foreach (var person in People(Json.Int(Json.Get(body, "ValvodexIncidentFormId"))))
                {
                    Json.Set(person, "IsInjuriesSustained", injured.Contains(Json.Text(Json.Get(person, "PeopleDetails"))));
                }
                return "Success";
            };
            r["api/IncidentManagement/SaveBodyMapPoints"] = call => UpdatePerson(call, "BodyMapPoint", "BodyMapPoints");
            r["api/IncidentManagement/SaveBodyMapDescriptionDetails"] = call => UpdatePerson(call, "BodyMapDescription");
            r["api/IncidentManagement/SaveLevelOfMedialAttention"] = call =>
            {
                // The chosen levels of medical attention come as Ids ("2,3").
                var body = call.BodyObject ?? new JObject();
                Json.Set(body, "LevelOfMedicalAttentionGiven", Json.Text(Json.Get(body, "Ids")) ?? string.Empty);
                return UpdatePerson(call, "LevelOfMedicalAttentionGiven", "MultipleMedicalAttentions");
            };
            r["api/IncidentManagement/GetBodyMapPoints"] = call =>
            {
                var person = Person(call.QInt("formId"), call.QInt("id"));
                var points = Json.Get(person, "BodyMapPoints") as JArray;
                return points != null && points.Count > 0 ? string.Join(",", points.Select(Json.Text)) : Json.Text(Json.Get(person, "BodyMapPoint")) ?? string.Empty;
            };
            r["api/IncidentManagement/GetBodyMapDescriptionDetails"] = call => Json.Text(Json.Get(Person(call.QInt("incidentAccidentId"), call.QInt("peopleId")), "BodyMapDescription")) ?? string.Empty;
            r["api/IncidentManagement/GetMedicalAttentionDetails"] = call =>
            {
                // The levels of medical attention, those given to the person marked IsSelected.
                var person = Person(call.QInt("incidentAccidentId"), call.QInt("peopleId"));
                var given = (Json.Text(Json.Get(person, "LevelOfMedicalAttentionGiven")) ?? string.Empty).Split(',').Select(x => x.Trim()).ToList();
                var levels = Json.Get(Store.Section("incidentBaseData"), "levelOfMedicalAttention") as JArray ?? new JArray();
                return new JArray(levels.OfType<JObject>().Select(l => new JObject
                {
                    ["Id"] = Json.Int(Json.Get(l, "Id")) ?? 0,
                    ["MedicalAttentionLevel"] = Json.Get(l, "MedicalAttentionLevel")?.DeepClone(),
                    ["IsSelected"] = given.Contains(Json.Text(Json.Get(l, "Id")))
                }));
            };
            r["api/IncidentManagement/SaveValvodexSupportPlan"] = call =>
            {
                var plan = call.BodyObject ?? new JObject();
                var existing = Store.Find("supportPlans", "ValvodexFormId", Json.Get(plan, "ValvodexFormId"));
                if (existing != null)
                {
                    Json.Set(plan, "Id", Json.Get(existing, "Id").DeepClone());
                }
                Store.Save("supportPlans", plan);
                return "Success";
            };
            r["api/IncidentManagement/GetValvodexSupportPlan"] = call => (object)Store.Find("supportPlans", "ValvodexFormId", call.Q("incidentFormId"))?.DeepClone() ?? JValue.CreateNull();

            #endregion

            #region Accident book lookups

            r["api/NewSeriousInjury/GetHurtTypeLookup"] = List("hurtTypes");
            r["api/IncidentManagement/GetIncidentWays"] = List("incidentWays");
            r["api/IncidentManagement/GetActionsTaken"] = List("actionsTaken");
            r["api/AccidentGeneralDetails/GetLocations"] = List("accidentLocations");
            r["api/IncidentManagement/GetMedicalInterventions"] = List("medicalInterventions");
            r["api/IncidentManagement/GetReasons"] = List("admissionReasons");
            r["api/IncidentManagement/GetPlaces"] = List("placesOfCare");
            r["api/IncidentManagement/GetDecisions"] = List("hospitalDecisions");
            r["api/IncidentManagement/GetTreatments"] = List("treatments");
            r["api/IncidentManagement/GetSummary"] = call => Json.Array(Store.Items("incidents")
                .Where(x => Json.Text(Json.Get(x, "ServiceUserId")) == call.Q("serviceUserId"))
                .GroupBy(x => (Json.Text(Json.Get(x, "DateOfIncident")) ?? string.Empty).Split('T')[0])
                .Select(g => new JObject { ["Count"] = g.Count(), ["DateOfIncident"] = Json.Get(g.First(), "DateOfIncident")?.DeepClone() }));

            #endregion

            #region Home visit reports

            r["api/ManagerHomeReportDialogFields/Info"] = Section("homeVisitInfo");
            r["api/ManagerHomeVisitReport/GetManagerReportByHomeId"] = List("homeVisitReports", "homeID=HomeId");
            r["api/ManagerHomeVisitReport/ManagerHomeVisitReportInfo"] = call => (object)Store.Find("homeVisitReports", "Id", call.Q("managerHomeVisitReportID"))?.DeepClone() ?? JValue.CreateNull();
            r["api/ManagerHomeVisitReport/GetInitActionCount"] = call => CompanyRoutes.LiveActions().Count(a => Json.Text(Json.Get(a, "ManagerHomeVisitReport_Id")) == call.Q("SMRId"));
            r["api/ManagerHomeVisitReport/GetSMRPDFReportList"] = List("homeVisitPdfReports", "SMRId");
            r["api/ManagerHomeVisitReport/New"] = Save("homeVisitReports", "id");
            r["api/ManagerHomeVisitReport"] = Save("homeVisitReports", "success");
            r["api/ManagerHomeVisitReport/OfflineSyncHomeVisitReportFromMobile"] = Save("homeVisitReports", "item");
            r["api/ManagerHomeVisitReport/Delete"] = call =>
            {
                var report = Store.Find("homeVisitReports", "Id", call.Q("id"));
                if (report != null)
                {
                    Store.Coll("homeVisitReports").Remove(report);
                }
                return "Success";
            };
            r["api/ManagerHomeVisitReport/SendEmail"] = call => "Email sent";
            r["api/ManagerHomeVisitReport/CreateAdditionalReport"] = call =>
            {
                var pdf = Store.Save("homeVisitPdfReports", new JObject { ["SMRId"] = call.QInt("SMRId") ?? 0, ["DateCreated"] = Now() });
                Json.Set(pdf, "FileName", "Report-" + Json.Text(Json.Get(pdf, "Id")) + ".pdf");
                return "Success";
            };
            r["api/ManagerHomeVisitReport/GeneratePDFPreviewById"] = call => Reply.File(AuditRoutes.Pdf("Home visit report " + call.Q("SMRId")), "application/pdf");
            r["api/ManagerHomeVisitReport/AddOrUpdateCheckInCheckOutDetails"] = Save("visitTimes", "item");
            r["api/ManagerHomeVisitReport/AddOrUpdateUserLocation"] = Save("userLocations", "item");
            r["getUserVisitDetailsApi"] = call => (object)Store.Items("visitTimes").LastOrDefault()?.DeepClone() ?? JValue.CreateNull();
            r["api/HomeRatingReport"] = List("homeRatings");

            #endregion
        }

        private const string AppConstantsFail = "Fail";

        #region Service users

        /// <summary>Stores a posted service user (new or changed) with its full name, home name and gender name.</summary>
        public static JObject SaveServiceUser(Call call, JObject posted)
        {
            var user = (JObject)posted.DeepClone();
            foreach (var nested in new[] { "Home", "Household", "Gender", "ArchiveUserReason" })
            {
                if (Json.Get(user, nested) is JObject)
                {
                    user.Remove(user.Properties().First(p => p.Name.Equals(nested, StringComparison.OrdinalIgnoreCase)).Name);
                }
            }
            Stamp(call, user);
            // A resident added from an audit comes as a ResidentDto with one Name.
            string name = Json.Text(Json.Get(user, "Name"));
            if (string.IsNullOrWhiteSpace(Json.Text(Json.Get(user, "FirstName"))) && !string.IsNullOrWhiteSpace(name))
            {
                string[] parts = name.Trim().Split(' ', 2);
                Json.Set(user, "FirstName", parts[0]);
                Json.Set(user, "LastName", parts.Length > 1 ? parts[1] : string.Empty);
            }
            if (string.IsNullOrEmpty(Json.Text(Json.Get(user, "ServiceUserGuid"))))
            {
                Json.Set(user, "ServiceUserGuid", Guid.NewGuid().ToString());
            }
            var stored = Store.Save("serviceUsers", user);
            if (string.IsNullOrEmpty(Json.Text(Json.Get(stored, "UniqueIdentifier"))))
            {
                Json.Set(stored, "UniqueIdentifier", "SU" + Json.Text(Json.Get(stored, "Id")).PadLeft(4, '0'));
            }
            Json.Set(stored, "FullName", $"{Json.Text(Json.Get(stored, "FirstName"))} {Json.Text(Json.Get(stored, "LastName"))}".Trim());
            var home = Store.Find("homes", "Id", Json.Get(stored, "HomeId"));
            Json.Set(stored, "HomeName", Json.Get(home, "Name")?.DeepClone());
            var gender = Store.Find("genders", "Id", Json.Get(stored, "GenderId"));
            Json.Set(stored, "GenderName", Json.Get(gender, "GenderName")?.DeepClone());
            return stored;
        }

        /// <summary>A service user as the list calls answer (no nested records: the app's two ServiceUser classes read them differently).</summary>
        private static JObject ServiceUserReply(JObject user)
        {
            var copy = (JObject)user.DeepClone();
            copy.Remove("ResidentTypeId");
            return copy;
        }

        #endregion

        #region Incident board

        /// <summary>POST ValvodexFilter: the incident list of the board (ValvodexIncidentAccidentDto).</summary>
        private static object IncidentBoard(Call call)
        {
            var filter = call.BodyObject ?? new JObject();
            IEnumerable<JObject> forms = Store.Items("incidents").Where(x => Json.Get(x, "IsActive")?.Type != JTokenType.Boolean || Json.Bool(Json.Get(x, "IsActive")));
            foreach (var pair in new[] { ("HomeId", "HomeId"), ("ServiceUserId", "ServiceUserId"), ("StateId", "WorkflowId"), ("IncidentTypeId", "TypeOfIncident") })
            {
                int? wanted = Json.Int(Json.Get(filter, pair.Item1));
                if (wanted != null && wanted != 0)
                {
                    forms = forms.Where(x => Json.Int(Json.Get(x, pair.Item2)) == wanted);
                }
            }
            string homeIds = Json.Text(Json.Get(filter, "HomeIds"));
            if (!string.IsNullOrWhiteSpace(homeIds))
            {
                var ids = homeIds.Split(',').Select(x => x.Trim()).ToList();
                forms = forms.Where(x => ids.Contains(Json.Text(Json.Get(x, "HomeId"))));
            }
            var list = forms.OrderByDescending(x => Json.Int(Json.Get(x, "Id"))).ToList();
            return new JObject
            {
                ["Count"] = list.Count,
                ["ValvodexIncidentAccident"] = Json.Array(list),
                ["IncidentAccidentDetails"] = new JArray(list.Select(x => Dashboard(x, list.Count)))
            };
        }

        private static JObject Dashboard(JObject form, int total)
        {
            var state = Store.Find("incidentStates", "Id", Json.Get(form, "WorkflowId"));
            var serviceUser = Store.Find("serviceUsers", "Id", Json.Get(form, "ServiceUserId"));
            var home = Store.Find("homes", "Id", Json.Get(form, "HomeId"));
            var type = Store.Find("incidentTypes", "Id", Json.Get(form, "TypeOfIncident"));
            var level = (Json.Get(Store.Section("incidentBaseData"), "levelOfIncident") as JArray)?.OfType<JObject>()
                .FirstOrDefault(x => Json.Text(Json.Get(x, "Id")) == Json.Text(Json.Get(form, "LevelOfIncident")));
            return new JObject
            {
                ["Id"] = Json.Get(form, "Id").DeepClone(),
                ["IncidementManagementGuid"] = Json.Get(form, "ValvodexIncidentAccidentGuid")?.DeepClone(),
                ["DateOfIncident"] = Json.Get(form, "DateOfIncident")?.DeepClone(),
                ["IsRegulatoryNotificationRequireToSent"] = Json.Get(form, "IsRegulatoryNotificationRequireToSent")?.DeepClone(),
                ["WorkflowId"] = Json.Int(Json.Get(form, "WorkflowId")) ?? 1,
                ["WorkflowStateId"] = Json.Int(Json.Get(form, "WorkflowId")) ?? 1,
                ["WorkflowName"] = Json.Get(state, "Name")?.DeepClone(),
                ["WorkflowColor"] = Json.Get(state, "Color")?.DeepClone(),
                // The form is with its author until someone else takes it.
                ["WorkflowPersonId"] = Json.Int(Json.Get(form, "WorkflowPersonId")) ?? Json.Int(Json.Get(form, "CreatedById")),
                ["WorkflowPersonName"] = Json.Get(form, "WorkflowPersonName")?.DeepClone(),
                ["PreviousWorkflowId"] = 0,
                ["LevelOfIncident"] = Json.Get(level, "LevelOfIncident")?.DeepClone(),
                ["TypeOfIncident"] = Json.Get(type, "TypeOfIncident")?.DeepClone(),
                ["ServiceUserId"] = Json.Get(form, "ServiceUserId")?.DeepClone(),
                ["IsServiceUserArchived"] = Json.Bool(Json.Get(serviceUser, "IsArchived")),
                ["ServiceUserName"] = serviceUser == null ? "Form Not Related Service Users" : FullName(serviceUser),
                ["HomeName"] = Json.Get(home, "Name")?.DeepClone(),
                ["ActionTitle"] = Json.Get(form, "ActionTitle")?.DeepClone(),
                ["IsRiddorReview"] = Json.Get(form, "IsRiddorReview")?.DeepClone(),
                ["NumberRelatedNotifications"] = Json.Int(Json.Get(form, "NumberRelatedNotifications")) ?? 0,
                ["TotalRows"] = total
            };
        }

        #endregion

        #region People involved

        private static IEnumerable<JObject> People(int? formId)
        {
            return Store.Items("peopleInvolved").Where(p => Json.Int(Json.Get(p, "ValvodexIncidentFormId")) == formId);
        }

        /// <summary>The person of a form, by the person's own id (service user, employee or other person).</summary>
        private static JObject Person(int? formId, int? personId)
        {
            return People(formId).FirstOrDefault(p => Json.Int(Json.Get(p, "PeopleDetails")) == personId);
        }

        private static JObject PersonRecord(int? typeOfPeople, int? id)
        {
            switch (typeOfPeople)
            {
                case 1:
                    return Store.Find("serviceUsers", "Id", id);
                case 2:
                    return Store.Find("employees", "Id", id);
                default:
                    return Store.Find("otherPeople", "Id", id);
            }
        }

        /// <summary>A chosen person in the PeopleInvolvedInModel shape.</summary>
        private static JObject PersonModel(JObject involved)
        {
            int? type = Json.Int(Json.Get(involved, "TypeOfPeople"));
            var record = PersonRecord(type, Json.Int(Json.Get(involved, "PeopleDetails")));
            var points = Json.Get(involved, "BodyMapPoints") as JArray;
            return new JObject
            {
                ["Id"] = Json.Int(Json.Get(involved, "PeopleDetails")) ?? 0,
                ["PersonId"] = Json.Int(Json.Get(involved, "Id")) ?? 0,
                ["FirstName"] = Json.Text(Json.Get(record, "PeopleName")) ?? FullName(record),
                ["ServiceUserIdentifier"] = Json.Get(record, "UniqueIdentifier")?.DeepClone(),
                ["TypeOfPeople"] = type ?? 0,
                ["PeopleInvolvedType"] = Json.Int(Json.Get(involved, "PeopleInvolvedType")) ?? 0,
                ["BodyMapDescription"] = Json.Get(involved, "BodyMapDescription")?.DeepClone(),
                ["MedicalAttentionLevel"] = Json.Text(Json.Get(involved, "LevelOfMedicalAttentionGiven")),
                ["BodyMapValues"] = points != null && points.Count > 0 ? string.Join(",", points.Select(Json.Text)) : Json.Text(Json.Get(involved, "BodyMapPoint"))
            };
        }

        private static JObject Choice(JObject record, int typeOfPeople)
        {
            return new JObject
            {
                ["Id"] = Json.Int(Json.Get(record, "Id")) ?? 0,
                ["FirstName"] = Json.Text(Json.Get(record, "PeopleName")) ?? FullName(record),
                ["ServiceUserIdentifier"] = Json.Get(record, "UniqueIdentifier")?.DeepClone(),
                ["TypeOfPeople"] = typeOfPeople
            };
        }

        /// <summary>GET GetPeopleInvolvedDetails?id&amp;homeId&amp;version: the form with the people to choose from and the people chosen.</summary>
        private static object PeopleInvolvedDetails(Call call)
        {
            int? formId = call.QInt("id");
            int? homeId = call.QInt("homeId");
            var form = Store.Find("incidents", "Id", formId);
            var details = form == null ? new JObject { ["Id"] = formId, ["HomeId"] = homeId ?? 0 } : (JObject)form.DeepClone();
            details.Remove("ValvodexIncidentAccidentGuid");
            bool AtHome(JObject x) => homeId == null || homeId == 0 || Json.Int(Json.Get(x, "HomeId")) == homeId;
            details[ChoiceListNames[0]] = new JArray(Store.Items("serviceUsers").Where(x => AtHome(x) && !Json.Bool(Json.Get(x, "IsArchived"))).Select(x => Choice(x, 1)));
            details[ChoiceListNames[1]] = new JArray(Store.Items("employees").Where(AtHome).Select(x => Choice(x, 2)));
            for (int type = 3; type <= 5; type++)
            {
                int t = type;
                details[ChoiceListNames[type - 1]] = new JArray(Store.Items("otherPeople").Where(x => AtHome(x) && Json.Int(Json.Get(x, "TypeOfPeople")) == t).Select(x => Choice(x, t)));
            }
            var chosen = People(formId).ToList();
            for (int type = 1; type <= 5; type++)
            {
                for (int role = 1; role <= 4; role++)
                {
                    details[SelectedListNames[type - 1, role - 1]] = new JArray(chosen
                        .Where(p => Json.Int(Json.Get(p, "TypeOfPeople")) == type && Json.Int(Json.Get(p, "PeopleInvolvedType")) == role)
                        .Select(PersonModel));
                }
            }
            details["PeopleInvolvedList"] = new JArray(chosen.Select(PersonModel));
            return details;
        }

        /// <summary>Copies the named fields of a posted ValvodexPeopleInvolvedInAccidentDto onto the chosen person (PeopleDetails) of the form.</summary>
        private static object UpdatePerson(Call call, params string[] fields)
        {
            var body = call.BodyObject ?? new JObject();
            int? formId = Json.Int(Json.Get(body, "ValvodexIncidentFormId"));
            // The app names the person in Id (PeopleDetails stays 0).
            int? personId = Json.Int(Json.Get(body, "PeopleDetails"));
            if (personId == null || personId == 0)
            {
                personId = Json.Int(Json.Get(body, "Id"));
            }
            var person = Person(formId, personId);
            if (person == null)
            {
                person = Store.Save("peopleInvolved", new JObject
                {
                    ["ValvodexIncidentFormId"] = formId,
                    ["PeopleDetails"] = personId,
                    ["TypeOfPeople"] = Json.Get(body, "TypeOfPeople")?.DeepClone(),
                    ["PeopleInvolvedType"] = Json.Get(body, "PeopleInvolvedType")?.DeepClone()
                });
            }
            foreach (var field in fields)
            {
                var value = Json.Get(body, field);
                if (value != null)
                {
                    Json.Set(person, field, value.DeepClone());
                }
            }
            return "Success";
        }

        #endregion
    }
}
