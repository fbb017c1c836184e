using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common.ApiUrls;
using Evsavik.Common.ApiWrappers;
using Evsavik.Dal;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Services;
using Evsavik.Services.Account;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Newtonsoft.Json.Linq;
using Xunit;
using AuditInstanceModel = Evsavik.Models.AuditInstanceModel;

namespace Evsavik.Tests
{
    /// <summary>
    /// Rules of the services layer that the pages rest on, driven through the app's own services
    /// on the stand-in device, against the stand-in server.
    /// </summary>
    public class ServiceRuleTests
    {
        /// <summary>
        /// Set to "1" around one SaveAnswer call so that the answer stays on the device; it is set
        /// back to null in finally.
        /// </summary>
        private const string OfflineVariable = "ANDROID_OFFLINE";

        #region Sign-in data

        [Fact]
        public async Task IdentityUserData_TellsAMigratedUserFromAPasswordUser_AndAnUnknownOneFromBoth()
        {
            await OnTheDevice();

            var identityUser = await ClientService.Instance.GetIdentityUserData("auditor@example.com");
            var passwordUser = await ClientService.Instance.GetIdentityUserData(AppRun.UserEmail);
            var unknownUser = await ClientService.Instance.GetIdentityUserData("nobody@example.com");

            Assert.True(identityUser.IsAccUser);
            Assert.True(identityUser.IsUserMigrated);
            Assert.True(passwordUser.IsAccUser);
            Assert.False(passwordUser.IsUserMigrated);
            Assert.False(unknownUser.IsAccUser);
        }

        #endregion

        #region Permissions

        [Fact]
        public async Task Permissions_FollowTheLastStoredFeatureList_WithoutRegardToCase()
        {
            await SignedIn();
            // Permissions are checked against the locally stored feature list, so the list fetched
            // from the server is loaded into the local table before any check.
            var features = await GenericAuditService.Instance.GetUserPermittedFeatures();
            await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(features);

            Assert.True(await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit"));
            // The same feature in lower case must still pass, so names are matched without regard
            // to case.
            Assert.True(await PermissionsService.Instance.IsUserAccessableToTheFeature("conductoreditaudit"));
            Assert.False(await PermissionsService.Instance.IsUserAccessableToTheFeature("DeleteTheHome"));

            // A new list replaces the old one; an empty one (a failed fetch) keeps it.
            await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(new List<string> { "EditAnAction" });
            await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(new List<string>());

            Assert.False(await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit"));
            Assert.True(await PermissionsService.Instance.IsUserAccessableToTheFeature("EditAnAction"));

            // The server's list is loaded again at the end because later tests in this run use the
            // same local database.
            await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(features);
        }

        #endregion

        #region Answers saved offline and synced

        [Fact]
        public async Task AnAnswerSavedOffline_IsMarkedForSync_AndTheSyncSendsIt_KeepingTheLocalCopy()
        {
            var audit = await NewAuditOpenedOnTheDevice();
            var parent = audit.Questions.First(x => x.QuestionHeading == "Records");
            var question = parent.SubQuestions.Single();
            var answer = question.Answers.First();
            // The first answer of the single sub-question under "Records" is selected, as its page
            // would select it.
            question.SelectedAnswers = new List<AnswerListDto> { answer };

            Environment.SetEnvironmentVariable(OfflineVariable, "1");
            try
            {
                await GenericAuditService.Instance.SaveAnswer(question);
            }
            finally
            {
                Environment.SetEnvironmentVariable(OfflineVariable, null);
            }

            // While offline the save stays on the device: the overview row is flagged as updated,
            // the local copy holds the answer, and the server's question instance has no selected
            // answer yet.
            Assert.True((await Overview(audit.Id)).IsAuditInstanceUpdated);
            Assert.Equal(answer.AnswerId, (await LocalAnswerOf(audit, parent, question))?.AnswerId);
            Assert.Empty(ServerSelectedAnswers(question.Id));

            await GenericAuditInstanceSyncService.Instance.SyncUpdatedAuditInstances();

            Assert.False((await Overview(audit.Id)).IsAuditInstanceUpdated);
            // The server's copy is polled up to 50 times at 100 ms, about five seconds, in case
            // the upload lands after the sync call has returned.
            for (int i = 0; i < 50 && ServerSelectedAnswers(question.Id).Count == 0; i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal(answer.AnswerId, ServerSelectedAnswers(question.Id).Single().Value<int>("AnswerId"));
            Assert.Equal(answer.AnswerId, (await LocalAnswerOf(audit, parent, question))?.AnswerId);
        }

        #endregion

        #region Action rules of answers and sections

        [Fact]
        public async Task ANumericAnswer_TakesTheActionOfTheScoreRangeThatHoldsTheValue()
        {
            var audit = await NewAuditOpenedOnTheDevice();
            var question = audit.Questions.First(x => x.AnswerType == "numericInput");
            var answer = question.Answers.First();
            // Two score ranges for the same answer: 0 to 2 asks for an action of Type 1, and 3 to
            // 5 asks for one of Type 2.
            question.AnswerScores = new List<AnswerScore>
            {
                new AnswerScore { AnswerId = answer.AnswerId, MinValue = 0, MaxValue = 2, ActionRequired = new ActionRequired { Type = 1 }, SuggestedAction = new SuggestedAction { Title = "Order sharps bins" } },
                new AnswerScore { AnswerId = answer.AnswerId, MinValue = 3, MaxValue = 5, ActionRequired = new ActionRequired { Type = 2 }, SuggestedAction = new SuggestedAction { Title = "Check the bins weekly" } }
            };

            // 0 is the lower bound of the first range, 5 is the upper bound of the second, and 9
            // lies in neither, so both ends of a range count as inside it.
            var atTheLowerBound = await SaveNumericAnswer(audit, question, answer, 0);
            var inTheSecondRange = await SaveNumericAnswer(audit, question, answer, 5);
            var outsideEveryRange = await SaveNumericAnswer(audit, question, answer, 9);

            // Type 1 gives an action that is needed and not just recommended, and Type 2 a
            // recommended one. Outside every range no action is asked for, and the title is an
            // empty string, not null.
            Assert.True(atTheLowerBound.ProduceAction);
            Assert.False(atTheLowerBound.ActionRecommended);
            Assert.Equal("Order sharps bins", atTheLowerBound.SuggestedActionTitle);
            Assert.True(inTheSecondRange.ProduceAction);
            Assert.True(inTheSecondRange.ActionRecommended);
            Assert.Equal("Check the bins weekly", inTheSecondRange.SuggestedActionTitle);
            Assert.False(outsideEveryRange.ProduceAction);
            Assert.Equal(string.Empty, outsideEveryRange.SuggestedActionTitle);
        }

        [Fact]
        public async Task ActionsToResolve_AreTheAnswersAskingForAnActionWithNeitherActionNorComment()
        {
            var audit = await NewAuditOpenedOnTheDevice();
            // Five answers with different flags: asked for with nothing done, asked for with an
            // action created, not asked for, only recommended with a comment, and asked for with a
            // comment.
            await Answer(audit, "Hand washing", x => x.ProduceAction = true);
            await Answer(audit, "Hand gel", x => { x.ProduceAction = true; x.ActionCreated = true; x.ActionId = 7; });
            await Answer(audit, "Sinks", x => x.ProduceAction = false);
            await Answer(audit, "Records", x => { x.ActionRecommended = true; x.ActionCreated = false; x.Comment = "Records are kept on paper"; });
            await Answer(audit, "Last deep clean", x => { x.ProduceAction = true; x.ActionCreated = false; x.Comment = "Booked for next week"; });

            var actions = await GenericAuidtInstanceLocalService.Instance.GetPendingQuestionsListFromLocal(new AuditInstanceModel { AuditInstanceId = audit.Id, AuditInstanceGuid = audit.AuditInstanceGuid });

            // Only "Hand washing" asks for an action and has neither an action nor a comment.
            // "Hand gel" (action 7) and "Last deep clean" (a comment) appear as questions that
            // have their action. "Sinks" and the merely recommended "Records" appear in neither
            // list.
            Assert.Equal(new[] { "Hand washing" }, actions.PendingActionQuestions.Select(x => x.QuestionHeading));
            Assert.Equal(new[] { "Hand gel", "Last deep clean" }, actions.ActionQuestions.Select(x => x.QuestionHeading));
        }

        [Fact]
        public async Task ASectionNeedsTheActionOfItsRuleThatTheScoreMeets_MandatoryBeforeRecommended()
        {
            await SignedIn();
            var section = ServerRecord("auditSections", 11);
            // The section's own rules are kept so that the finally block can put them back.
            var rules = section["ActionRules"];
            // Section "Hand hygiene": a score below 3 recommends an action, below 2 makes one
            // mandatory (ActionRule 4 is "less than"; RequiredType 1 mandatory, 2 recommended).
            section["ActionRules"] = JArray.FromObject(new[]
            {
                new SectionActionRule { ActionRule = 4, Score = 3, RequiredType = 2 },
                new SectionActionRule { ActionRule = 4, Score = 2, RequiredType = 1, SuggestedAction = new SuggestedAction { Title = "Retrain the staff" } }
            });
            try
            {
                var audit = await NewAuditOpenedOnTheDevice();
                var handWashing = audit.Questions.First(x => x.QuestionHeading == "Hand washing");
                // The answers of "Hand washing" score 1, 2 and 5 (stored as the audit type gives them).
                int[] scores = { 1, 2, 5 };
                // Each answer of "Hand washing" gets its score, and the audit is stored locally
                // again so that the section score can be worked out from the local copy.
                handWashing.AnswerScores = handWashing.Answers.Select((x, i) => new AnswerScore { AnswerId = x.AnswerId, Score = scores[i] }).ToList();
                await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(audit);
                // Every other question of the section, and the sub-question of "Protective
                // equipment", is answered before the loop, so the loop changes the section only
                // through "Hand washing".
                foreach (var heading in new[] { "Hand gel", "Sinks", "Protective equipment" })
                {
                    await Answer(audit, heading, x => { });
                }
                var subQuestion = audit.Questions.First(x => x.QuestionHeading == "Protective equipment").SubQuestions.Single();
                subQuestion.SelectedAnswers = subQuestion.Answers.Take(1).ToList();
                await GenericAuditService.Instance.SaveAnswer(subQuestion);

                var sections = new List<SectionDto>();
                // Section scores 1 (both rules met), 2 (only the first) and 5 (none).
                foreach (var answer in handWashing.Answers)
                {
                    await Answer(audit, "Hand washing", x => { }, answer);
                    var actions = await GenericAuidtInstanceLocalService.Instance.GetPendingQuestionsListFromLocal(new AuditInstanceModel { AuditInstanceId = audit.Id, AuditInstanceGuid = audit.AuditInstanceGuid });
                    // SingleOrDefault gives null when section 11 is not among the pending
                    // sections.
                    sections.Add(actions.PendingActionSections.SingleOrDefault(x => x.Id == 11));
                }

                // Score 1 meets both rules (1 < 3 and 1 < 2), and the mandatory rule wins with its
                // suggested action. Score 2 meets only 2 < 3, so the action is recommended. Score
                // 5 meets neither rule, and the section is not pending.
                Assert.True(sections[0].ProduceAction);
                Assert.False(sections[0].ActionRecommended);
                Assert.Equal("Retrain the staff", sections[0].SuggestedAction.Title);
                Assert.True(sections[1].ProduceAction);
                Assert.True(sections[1].ActionRecommended);
                Assert.Null(sections[2]);
            }
            finally
            {
                // The original rules go back on the server record even if an assertion failed.
                section["ActionRules"] = rules;
            }
        }

        #endregion

        #region Lists turned from web replies

        [Fact]
        public async Task ServiceUsers_ShowTheServersCurrentDetails_OnceEach()
        {
            await SignedIn();
            // The homes are stored locally, and the service users are fetched once, so the local
            // table already holds user 1 before the rename.
            await HomeVisitLocalService.Instance.LoadHomesInToLocal(await GenericAuditService.Instance.GetUserHomes());
            await GenericAuditService.Instance.GetServiceUsers();

            var serviceUser = ServerRecord("serviceUsers", 1);
            string firstName = serviceUser.Value<string>("FirstName");
            serviceUser["FirstName"] = "Renamed";
            try
            {
                var serviceUsers = await GenericAuditService.Instance.GetServiceUsers();

                // The second fetch must show the new name and update the local row for Id 1
                // instead of adding another one.
                Assert.Equal("Renamed", serviceUsers.Single(x => x.Id == 1).FirstName);
                Assert.Single(await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.Id == 1).ToListAsync());
            }
            finally
            {
                // The seed name is put back for the other tests.
                serviceUser["FirstName"] = firstName;
            }
        }

        #endregion

        #region Shared steps

        /// <summary>The stand-in device with its local database, the app pointed at the stand-in company.</summary>
        private static async Task OnTheDevice()
        {
            StandInServer.Start();
            Device.Start();
            await LocalDatabaseService.Instance.Initialize();
            // The app logs a caught error with the title of its current page: a page stands
            // for the app's when no launcher host has started it.
            if (Xamarin.Forms.Application.Current?.MainPage == null)
            {
                Xamarin.Forms.Application.Current = new Xamarin.Forms.Application { MainPage = new Xamarin.Forms.ContentPage() };
            }
            ApplicationContext.CurrentCompanyUrl = StandInServer.Url + "backend/";
        }

        /// <summary>Signs the password user in as the login page does (POST token) and picks home 1.</summary>
        private static async Task SignedIn()
        {
            await OnTheDevice();
            // The token from the POST is stored where the services read it. Home 1 and user 1 are
            // set as current, matching the ids used when audits are created below.
            var login = await ApiWrapper.PostLogin<LoginDto>(ApiUrlsForAuditApp.GetTokenUrl, AppRun.UserEmail, AppRun.Password);
            ApplicationContext.AccessToken = login.access_token;
            ApplicationContext.CurrentHomeId = 1;
            ApplicationContext.CurrentLoggedInUsedId = 1;
        }

        /// <summary>
        /// A new Infection Control audit of home 1, created on the server and opened on the device
        /// as the audit pages do: overview row, then the details stored locally.
        /// </summary>
        private static async Task<AuditInstanceDetailsDto> NewAuditOpenedOnTheDevice()
        {
            await SignedIn();
            // The overview row is stored locally before the details are fetched and stored, in the
            // same order the pages use. The returned details are the audit as stored, and the
            // tests answer its questions.
            var created = await GenericAuditService.Instance.CreateNewAuditInstanceFromMobile(new CreateAuditInstanceRequestDto { HomeId = 1, CreatedByEmployeeId = 1, GenericAuditTypeId = 1 });
            await GenericAuditLocalServices.Instance.LoadInstanceToLocal(created.AuditInsatnceOverViewDetails, 1);
            var details = await GenericAuditService.Instance.GetAuditInstanceDetails(created.NewAuditInstanceId, true);
            return await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(details);
        }

        private static async Task<AnswerListDto> SaveNumericAnswer(AuditInstanceDetailsDto audit, QuestionInstanceDetailsDto question, AnswerListDto answer, decimal value)
        {
            question.AnswerNumeric = value;
            question.SelectedAnswers = new List<AnswerListDto> { answer };
            await GenericAuditService.Instance.SaveAnswer(question);
            // The audit is read back from the local copy, so the returned answer carries the flags
            // that the save worked out from the score ranges.
            var stored = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(audit.Id, Guid.Empty);
            return stored.Questions.First(x => x.Id == question.Id).SelectedAnswers.Single();
        }

        private static async Task<AnswerListDto> LocalAnswerOf(AuditInstanceDetailsDto audit, QuestionInstanceDetailsDto parent, QuestionInstanceDetailsDto subQuestion)
        {
            var stored = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(audit.Id, Guid.Empty);
            // The null-conditional steps give null when the parent has no sub-questions or the
            // sub-question has no selected answers, so callers can compare the answer id without
            // an exception.
            return stored.Questions.First(x => x.Id == parent.Id).SubQuestions?.First(x => x.Id == subQuestion.Id).SelectedAnswers?.SingleOrDefault();
        }

        /// <summary>Saves the first (or the given) answer of the question with that heading, as its page does.</summary>
        private static async Task Answer(AuditInstanceDetailsDto audit, string heading, Action<AnswerListDto> set, AnswerListDto answer = null)
        {
            var question = audit.Questions.First(x => x.QuestionHeading == heading);
            // The caller's action edits the answer before it is selected and saved, so any flags
            // or comment set there are part of the save.
            answer = answer ?? question.Answers.First();
            set(answer);
            question.SelectedAnswers = new List<AnswerListDto> { answer };
            await GenericAuditService.Instance.SaveAnswer(question);
        }

        private static Task<Dal.Entities.Audits.AuditInstaceOverViewEntity> Overview(int auditInstanceId)
        {
            // FirstOrDefaultAsync gives null when no overview row exists for that audit.
            return LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == auditInstanceId).FirstOrDefaultAsync();
        }

        private static JObject ServerRecord(string collection, int id)
        {
            var store = Evsavik.StandInServer.Program.Store;
            lock (store.Sync)
            {
                return store.Find(collection, "Id", id);
            }
        }

        private static List<JObject> ServerSelectedAnswers(int questionInstanceId)
        {
            var store = Evsavik.StandInServer.Program.Store;
            lock (store.Sync)
            {
                // The list is built inside the lock, so the caller can count the answers after the
                // lock has been released.
                return ((JArray)store.Find("questionInstances", "Id", questionInstanceId)["SelectedAnswers"]).OfType<JObject>().ToList();
            }
        }

        #endregion
    }
}
