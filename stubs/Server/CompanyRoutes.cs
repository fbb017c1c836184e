// Stands in for the company web service's settings, homes, employees and actions controllers (paths under backend/api/...).
using Newtonsoft.Json.Linq;
using static Evsavik.StandInServer.RouteKit;

namespace Evsavik.StandInServer
{
    public static class CompanyRoutes
    {
        private static Store Store => Program.Store;

        public static void Register(Dictionary<string, Func<Call, object>> r)
        {
            #region Settings, features, labels

            r["api/UserManagement/GetUserPermittedFeatures"] = Section("permittedFeatures");
            r["api/Feature/GetAssignedFeatures"] = List("features");
            r["api/Employee/GetConfiguredSoftlabels"] = Section("softLabels");
            r["api/MandatoryFieldsConfiguration/GetPermittedMandatoryFields"] = List("mandatoryFields");
            r["api/ConfigureKeys/GetConfigKeys"] = List("configKeys");
            r["api/ConfigureKeys/GetConfigKey"] = call => Json.Text(Json.Get(Store.Find("configKeys", "Key", call.Q("key")), "Value")) ?? string.Empty;
            r["api/GenericAudit/GetAuditFilterConfiguration"] = List("auditFilterConfigurations");
            r["api/Employee/GetUserRoles"] = call => Json.Array(Store.Items("userRoles").Select(x => WithHome(x, call.QInt("homeId"))));
            r["api/Lookup/GetPeriods"] = call => Json.Array(Store.Items("periods").Select(Period));

            #endregion

            #region Homes

            r["api/GenericAudit/GetUserHomes"] = List("homes");
            r["api/Homes/GetUserHomes"] = List("homes");
            r["api/GenericAudit/GetUserHomesForMobile"] = call => Json.Array(AuditRoutes.HomesWithCounts());
            r["api/GenericAudit/GetHomeRelatedDetailsFromServer"] = call => new JObject
            {
                ["HomesList"] = Json.Array(Store.Items("homes")),
                ["AnswerTypes"] = Json.Array(Store.Items("answerSets")),
                ["GenericAnswers"] = Json.Array(Store.Items("genericAnswers"))
            };
            r["api/IncidentManagement/GetHouseholds"] = List("households", "homeId=HomeId");

            #endregion

            #region Employees

            r["api/GenericAudit/GetEmployeesByHome"] = call => Json.Array(Filter(Store.Items("employees"), call, "homeId=HomeId").Select(EmployeeDto));
            r["api/GenericAudit/GetEmployeesByHomeIdForMobile"] = call => Json.Array(Filter(Store.Items("employees"), call, "homeId=HomeId").Select(EmployeeParams));
            r["api/Employee/GetAllGrades"] = List("grades");
            r["api/Employee/UserEmailExist"] = call => Store.Find("employees", "Email", call.Q("email")) != null;
            r["api/GenericAudit/CreateEmployee"] = call => SaveEmployee(call);
            r["api/GenericAudit/OfflineSyncEmployee"] = call => SaveEmployee(call);
            r["api/IncidentManagement/GetAllReviewers"] = call => Json.Array(Store.Items("employees").Select(x => new JObject
            {
                ["Id"] = Json.Get(x, "Id").DeepClone(),
                ["FullName"] = FullName(x),
                ["TasksCount"] = 0
            }));

            #endregion

            #region Action lookups and filters

            r["api/GenericAudit/GetAllActionCategoriesForMobile"] = List("actionCategories");
            r["api/GenericAudit/GetActionKloeForMobile"] = List("kloeSections");
            r["api/GenericAudit/GetActionPrioritiesForMobile"] = List("actionPriorities");
            r["api/GenericAudit/GetAllActionStatusesForMobile"] = List("actionStatuses");
            r["api/GenericAudit/GetAllUserActionLevelsForMobile"] = List("actionLevels");
            r["api/Action/GetSectionKloes"] = call => SectionKloes(k => true);
            r["api/Action/GetSectionKloesForExistingAction"] = call =>
            {
                string related = Json.Text(Json.Get(ActionById(call.QInt("id")), "RelatedKloes")) ?? string.Empty;
                var names = related.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                return SectionKloes(k => names.Contains(Json.Text(Json.Get(k, "KLOEname"))));
            };
            Func<Call, object> filters = call => ActionFilters(call);
            r["api/Action/GetAllRequiredActionFiltered"] = filters;
            r["api/Action/GetAllFiltered"] = filters;
            r["api/Action/GetAllFilteredForActions"] = filters;
            r["api/GenericAudit/GetAllAuditActionFilters"] = filters;
            r["api/ActionPlan/GetFilters"] = filters;

            #endregion

            #region Actions, comments, timeline

            r["api/Action/GetAction"] = call => (object)ActionById(call.QInt("actionId"))?.DeepClone() ?? JValue.CreateNull();
            r["api/GenericAudit/GetActionsByAuditTypeIds"] = call => Json.Array(Filter(LiveActions(), call, "homeId=HomeId", "auditTypeId=AuditTypeId"));
            r["api/Action/GetAllActions"] = call =>
            {
                var actions = Filter(LiveActions(), call, "HomeId");
                if (!Json.Bool(call.Q("IncludeCompleted")))
                {
                    actions = actions.Where(x => Json.Int(Json.Get(x, "StatusFk")) != 4);
                }
                return new JObject { ["Actions"] = Json.Array(actions) };
            };
            r["api/ActionPlan/GetFilteredActionOverviewPlan"] = call => Json.Array(LiveActions().Where(x => call.BodyObject == null
                || Json.Int(Json.Get(call.BodyObject, "HomeId")) == null
                || Json.Int(Json.Get(call.BodyObject, "HomeId")) == Json.Int(Json.Get(x, "HomeId"))));
            r["api/Action/CreateNewAction"] = call =>
            {
                JObject created = null;
                var records = call.Body is JArray list ? list.OfType<JObject>() : new[] { call.BodyObject }.Where(x => x != null);
                foreach (var record in records)
                {
                    created = SaveAction(call, record, null);
                }
                // The app reads the reply as a JSON string holding the new id.
                return Json.Text(Json.Get(created, "ActionId")) ?? "0";
            };
            r["api/Action/UpdateAction"] = call =>
            {
                SaveAction(call, call.BodyObject, null);
                return "Success";
            };
            r["api/ManagerHomeVisitReport/OfflineSyncHomeVisitActionFromMobile"] = call => SaveAction(call, call.BodyObject, null).DeepClone();
            r["api/Action/DiscardAction"] = DiscardActions;
            r["api/Action/ArchiveFunction"] = call =>
            {
                var action = ActionById(Json.Int(Json.Get(call.BodyObject, "ActionFK")));
                if (action != null)
                {
                    Json.Set(action, "IsArchived", true);
                    Json.Set(action, "ArchivedDate", Now());
                }
                return "Success";
            };
            r["api/ActionComment/GetActionComments"] = List("actionComments", "actionId=ActionFK");
            r["api/ActionComment/NewActionComment"] = call =>
            {
                var comment = call.BodyObject ?? new JObject();
                var employee = Store.Find("employees", "Id", Json.Get(comment, "EmployeeFK")) ?? Store.Find("employees", "Id", Json.Get(call.User, "UserId"));
                Json.Set(comment, "Employee", new JObject { ["Id"] = Json.Get(employee, "Id")?.DeepClone(), ["FullName"] = FullName(employee) });
                if (Json.Text(Json.Get(comment, "DateTimeCreated")) == null || Json.Text(Json.Get(comment, "DateTimeCreated")).StartsWith("0001"))
                {
                    Json.Set(comment, "DateTimeCreated", Now());
                }
                // No timeline entry here: the app posts the comment's entry to NewActionTimeline itself.
                var stored = Store.Save("actionComments", comment);
                return stored.DeepClone();
            };
            r["api/ActionTimeline/GetActionTimeline"] = List("actionTimeline", "actionId=ActionFk");
            r["api/ActionTimeline/NewActionTimeline"] = call =>
            {
                // The app posts entries without a date or an employee; the service stamps them.
                var records = call.Body is JArray list ? list.OfType<JObject>() : new[] { call.BodyObject }.Where(x => x != null);
                foreach (var record in records)
                {
                    AddTimeline(Json.Int(Json.Get(record, "ActionFk")), Json.Text(Json.Get(record, "Field")), Json.Text(Json.Get(record, "OldValue")), Json.Text(Json.Get(record, "NewValue")), call);
                }
                return "Success";
            };
            r["api/AccidentActions/GetRelatedAccidents"] = call => Json.Array(Store.Items("accidents").Where(a =>
                (Json.Get(a, "ActionIds") as JArray)?.Any(id => Json.Text(id) == call.Q("actionId")) == true));

            #endregion
        }

        #region Periods

        /// <summary>
        /// A period with its window as of today (the service works it out on each call). The board
        /// leaves out a date on either bound, so the lower bound is the second before the window.
        /// </summary>
        private static JObject Period(JObject period)
        {
            var today = new DateTimeOffset(DateTime.Today);
            var start = today;
            var end = today.AddDays(1);
            switch (Json.Int(Json.Get(period, "PeriodId")))
            {
                case 2:
                    start = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                    end = start.AddDays(7);
                    break;
                case 3:
                    start = today.AddDays(1 - today.Day);
                    end = start.AddMonths(1);
                    break;
                case 4:
                    start = today.AddMonths(-3);
                    break;
                case 5:
                    start = today.AddDays(1 - today.DayOfYear);
                    end = start.AddYears(1);
                    break;
            }
            var item = (JObject)period.DeepClone();
            Json.Set(item, "LowerLimit", start.AddSeconds(-1).ToString("o"));
            Json.Set(item, "UpperLimit", end.ToString("o"));
            return item;
        }

        #endregion

        #region Employees

        private static JObject WithHome(JObject role, int? homeId)
        {
            var copy = (JObject)role.DeepClone();
            if (homeId != null)
            {
                Json.Set(copy, "HomeId", homeId.Value);
            }
            return copy;
        }

        public static JObject EmployeeDto(JObject employee)
        {
            return new JObject
            {
                ["Id"] = Json.Get(employee, "Id")?.DeepClone(),
                ["FullName"] = FullName(employee),
                ["NINumber"] = Json.Get(employee, "NINumber")?.DeepClone(),
                ["EmailId"] = Json.Get(employee, "Email")?.DeepClone()
            };
        }

        public static JObject EmployeeParams(JObject employee)
        {
            var home = Store.Find("homes", "Id", Json.Get(employee, "HomeId"));
            return new JObject
            {
                ["Id"] = Json.Get(employee, "Id")?.DeepClone(),
                ["FullName"] = FullName(employee),
                ["Grade"] = Json.Get(employee, "GradeTextual")?.DeepClone(),
                ["HomeId"] = Json.Get(employee, "HomeId")?.DeepClone(),
                ["HomeName"] = Json.Get(home, "Name")?.DeepClone()
            };
        }

        /// <summary>POST Employee: stored with an id and its full name; the reply is the stored employee.</summary>
        private static object SaveEmployee(Call call)
        {
            var employee = call.BodyObject ?? new JObject();
            Json.Set(employee, "FullName", FullName(employee));
            var grade = Store.Find("grades", "Id", Json.Get(employee, "Grade"));
            if (grade != null)
            {
                Json.Set(employee, "GradeTextual", Json.Get(grade, "Grade").DeepClone());
            }
            return Store.Save("employees", employee).DeepClone();
        }

        #endregion

        #region Actions

        /// <summary>The KLOEs that pass the test, grouped by section (SectionKloesDto: SectionId, SectionName, Kloes).</summary>
        private static JArray SectionKloes(Func<JObject, bool> wanted)
        {
            return new JArray(Store.Items("kloeSections").Select(section => new JObject
            {
                ["SectionId"] = Json.Get(section, "Id").DeepClone(),
                ["SectionName"] = Json.Get(section, "SectionName")?.DeepClone(),
                ["Kloes"] = Json.Array(Store.Items("kloes").Where(k => Json.Int(Json.Get(k, "SectionId")) == Json.Int(Json.Get(section, "Id")) && wanted(k)))
            }).Where(x => ((JArray)x["Kloes"]).Count > 0));
        }

        public static JObject ActionFilters(Call call)
        {
            return new JObject
            {
                ["Categories"] = Json.Array(Store.Items("actionCategories")),
                ["Statuses"] = Json.Array(Store.Items("actionStatuses")),
                ["Priorities"] = Json.Array(Store.Items("actionPriorities")),
                ["KLOEs"] = Json.Array(Store.Items("kloeSections")),
                ["UserLevels"] = Json.Array(Store.Items("actionLevels")),
                ["Employee"] = Json.Array(Filter(Store.Items("employees"), call, "homeId=HomeId").Select(EmployeeParams)),
                ["HomesList"] = Json.Array(Store.Items("homes")),
                ["RiskLevelLikelihoods"] = Json.Array(Store.Items("riskLevelLikelihoods")),
                ["RiskLevelImpacts"] = Json.Array(Store.Items("riskLevelImpacts")),
                ["RiskLevelDescriptors"] = Json.Array(Store.Items("riskLevelDescriptors"))
            };
        }

        public static IEnumerable<JObject> LiveActions()
        {
            return Store.Items("actions").Where(x => !Json.Bool(Json.Get(x, "IsArchived")));
        }

        public static JObject ActionById(int? id)
        {
            return id == null ? null : Store.Find("actions", "ActionId", id.Value);
        }

        /// <summary>
        /// Stores an action posted as the app's Actions record (Id, CategoryFk, PriorityFK, OwnerFK ...)
        /// in the overview shape that the list calls answer with (ActionId, CategoryDesc, PriorityDesc ...).
        /// </summary>
        public static JObject SaveAction(Call call, JObject posted, JObject instance)
        {
            posted = posted ?? new JObject();
            int id = Json.Int(Json.Get(posted, "Id")) ?? Json.Int(Json.Get(posted, "ActionId")) ?? 0;
            JObject action = id != 0 ? ActionById(id) : null;
            bool isNew = action == null;
            if (isNew)
            {
                id = Store.NextId("actions", "ActionId");
                action = new JObject
                {
                    ["ActionId"] = id,
                    ["ActionIdView"] = "ACT-" + id.ToString("D4"),
                    ["IsArchived"] = false,
                    ["StatusFk"] = 1,
                    ["StartDate"] = Now(),
                    ["CreatedByFk"] = Json.Int(Json.Get(call.User, "UserId")) ?? 1,
                    ["CreatedByFullName"] = FullName(Store.Find("employees", "Id", Json.Get(call.User, "UserId")))
                };
                Store.Coll("actions").Add(action);
            }
            foreach (var property in posted.Properties())
            {
                // Nested records (Category, Owner, Home ...) are not kept; their keys are.
                if (property.Value.Type == JTokenType.Object || property.Value.Type == JTokenType.Array || property.Name.Equals("Id", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (property.Value.Type == JTokenType.Null && !isNew)
                {
                    continue;
                }
                Json.Set(action, property.Name, property.Value.DeepClone());
            }
            Json.Set(action, "Id", id);
            Json.Set(action, "ActionId", id);
            var owner = Json.Get(posted, "OwnerFK") ?? Json.Get(posted, "OwnerFk");
            if (owner != null)
            {
                Json.Set(action, "OwnerFk", owner.DeepClone());
            }
            if (instance != null)
            {
                Json.Set(action, "AuditInstanceId", Json.Get(instance, "Id").DeepClone());
                Json.Set(action, "HomeId", Json.Get(instance, "HomeId").DeepClone());
                Json.Set(action, "AuditTypeId", Json.Get(instance, "GenericAuditTypeId").DeepClone());
            }
            Describe(action);
            if (isNew)
            {
                AddTimeline(id, "Created", null, Json.Text(Json.Get(action, "ActionTitle")), call);
            }
            return action;
        }

        /// <summary>Fills the description fields from the keys, as the service's overview query does.</summary>
        private static void Describe(JObject action)
        {
            var home = Store.Find("homes", "Id", Json.Get(action, "HomeId"));
            Json.Set(action, "HomeName", Json.Get(home, "Name")?.DeepClone());
            var category = Store.Find("actionCategories", "Id", Json.Get(action, "CategoryFk"));
            Json.Set(action, "CategoryDesc", Json.Get(category, "ActionCategoryDescription")?.DeepClone());
            Json.Set(action, "CategoryShort", Json.Get(category, "ActionCategoryDescShort")?.DeepClone());
            var priority = Store.Find("actionPriorities", "Id", Json.Get(action, "PriorityFK"));
            Json.Set(action, "PriorityDesc", Json.Get(priority, "ActionPriorityDescription")?.DeepClone());
            Json.Set(action, "PriorityShort", Json.Get(priority, "ActionPriorityDescShort")?.DeepClone());
            var status = Store.Find("actionStatuses", "Id", Json.Get(action, "StatusFk"));
            Json.Set(action, "StatusDescription", Json.Get(status, "ActionStatusDescription")?.DeepClone());
            Json.Set(action, "StatusDescriptionShort", Json.Get(status, "ActionStatusDescShort")?.DeepClone());
            var owner = Store.Find("employees", "Id", Json.Get(action, "OwnerFk"));
            if (owner != null)
            {
                Json.Set(action, "ActionOwnerFullName", FullName(owner));
            }
        }

        /// <summary>GET/PUT api/Action/DiscardAction?actionId&amp;isActive, or a PUT body of action ids: archives them.</summary>
        private static object DiscardActions(Call call)
        {
            if (!string.IsNullOrEmpty(call.Q("actionId")) && call.QInt("actionId") == null)
            {
                return Reply.Json(400, new { message = "The value of actionId is not valid." });
            }
            var ids = new List<int?> { call.QInt("actionId") };
            if (call.Body is JArray list)
            {
                ids.AddRange(list.Select(x => Json.Int(x)));
            }
            bool active = Json.Bool(call.Q("isActive"));
            foreach (var id in ids.Where(x => x != null))
            {
                var action = ActionById(id);
                if (action != null)
                {
                    Json.Set(action, "IsArchived", !active);
                    Json.Set(action, "ArchivedDate", active ? null : Now());
                    AddTimeline(id, "IsArchived", (!active ? "false" : "true"), (!active ? "true" : "false"), call);
                }
            }
            return "Success";
        }

        public static void AddTimeline(int? actionId, string field, string oldValue, string newValue, Call call)
        {
            if (actionId == null)
            {
                return;
            }
            var employee = Store.Find("employees", "Id", Json.Get(call.User, "UserId"));
            Store.Save("actionTimeline", new JObject
            {
                ["ActionFk"] = actionId.Value,
                ["Field"] = field,
                ["OldValue"] = oldValue,
                ["NewValue"] = newValue,
                ["DateTimeChanged"] = Now(),
                ["EmployeeFk"] = Json.Get(employee, "Id")?.DeepClone(),
                ["Employee"] = employee == null ? null : new JObject { ["Id"] = Json.Get(employee, "Id").DeepClone(), ["FullName"] = FullName(employee) }
            });
        }

        #endregion
    }
}
