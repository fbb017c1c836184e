/*
 * Handles the submit, overall-comment, report-viewing and relative-time parts of the generic audit
 * view model. Submitting runs a chain of guards first: edit state, completeness, connectivity,
 * feature permission, the planner's time restriction and a nonzero instance Id. It then mails in
 * the background, marks the instance "Submitted", pushes it through the service, refreshes the
 * local copy and locks the editing UI. Saving a comment posts it and reloads the local instance,
 * and viewing the report downloads a uniquely named PDF and swaps the visible sections. Each
 * handler that sets BusyCounter to 1 clears it again whether it finishes, returns early or throws.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using System.Threading.Tasks;
using Newtonsoft.Json;

using Evsavik.Models;
using Evsavik.ViewModel.Base;
using Evsavik.Helpers;

using Plugin.Toasts;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs as async void, so callers cannot await it; the outer catch is what keeps a failure
        /// from escaping.
        /// </summary>
        private async void SubmitCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SubmitCommandHandler", _currentPage);

                // When editing is already disabled, the handler returns without telling the user
                // anything.
                if (!IsEditEnable)
                {
                    return;
                }

                // The completeness result is stored in IsSubmitEnabled before the offline check,
                // so the flag is refreshed even when submission is then refused.
                IsSubmitEnabled = await CheckComplete();
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helpers.Helper.InformUser("You cannot submit the audit in offline");
                    return;
                }

                if (IsSubmitEnabled)
                {
                    // Every early return below resets BusyCounter to 0 before prompting; the
                    // finally block also resets it.
                    BusyCounter = 1;

                    var clearAccess = await PermissionsService.Instance.IsUserAccessableToTheFeature("SubmitAnAudit");
                    if (!clearAccess)
                    {
                        BusyCounter = 0;
                        await Helpers.Helper.InformUser("You don't have permission to submit the audit");
                        return;
                    }

                    // Connectivity is checked again after the permission lookup awaits, so a
                    // connection lost during that call still stops submission here.
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        BusyCounter = 0;
                        await Helpers.Helper.InformUser("You cannot submit the audit in offline");
                        return;
                    }

                    AuditPlannerOverviewDto auditPlannerRestriction;

                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        // Finds the planner entry for this audit type in the current home.
                        // Submission is blocked only when IsTimeRestricted is true and CanConduct
                        // is false. If the list is null or no entry matches, the null-conditionals
                        // make the test false and submission goes on.
                        var genericAuditTypesForHome = await GenericAuditService.Instance.GetGenericAuditTypesForHome(ApplicationContext.CurrentHomeId, 0);
                        auditPlannerRestriction = genericAuditTypesForHome?.FirstOrDefault(x => x.GenericAuditTypeId == _auditInstanceDetails.GenericAuditTypeId);
                        if(auditPlannerRestriction?.IsTimeRestricted == true && auditPlannerRestriction?.CanConduct == false)
                        {
                            BusyCounter = 0;
                            await Helpers.Helper.InformUser("It seems you cannot submit this audit at this time. Please contact your administrator");
                            return;
                        }
                    }

      
                    // An instance whose Id is still 0 is refused, since the mail and update calls
                    // below use that Id.
                    if (_auditInstanceDetails.Id == 0)
                    {
                        BusyCounter = 0;
                        await Helpers.Helper.InformUser("You cannot submit this audit");
                        return;
                    }
                    // Mail is sent on the thread pool and not awaited. A mail failure is only
                    // logged and does not stop submission, and it may finish before or after
                    // UpdateAuditor.
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            await GenericAuditService.Instance.SendMail(_auditInstanceDetails.Id, _isOnlyActions);
                        }
                        catch (Exception err)
                        {
                            LoggingManager.Error(err);
                        }
                    });

                    // The state is changed on the in-memory details first, so UpdateAuditor sends
                    // the instance already marked as submitted.
                    _auditInstanceDetails.StateKey = "Submitted";

                    await GenericAuditService.Instance.UpdateAuditor(_auditInstanceDetails);


                    // The success toast is shown before the summary is rebuilt; SubmitToaster
                    // swallows its own errors, so a toast failure does not stop SummaryHandler.
                    await SubmitToaster();
                    await SummaryHandler();
                    // The local refresh has its own try so that a failure here is only logged, and
                    // the UI lock below still runs.
                    try
                    {
                        // Fresh details are fetched from the server and written to local storage
                        // before they are read back.
                        var audInstDetails = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                        if (audInstDetails != null)
                        {
                            await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(audInstDetails);
                        }
                        // A null instance GUID string falls back to Guid.Empty, so the lookup and
                        // the string-table query never parse null.
                        Guid auditInstanceGuid = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                        var audInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, auditInstanceGuid);
                        if (audInstanceDetails != null)
                        {
                            // IsEditable is cleared on the object that is serialized just below,
                            // so the stored JSON row also marks the instance as no longer
                            // editable.
                            audInstanceDetails.IsEditable = false;
                            AuditSubmittedDate = audInstanceDetails.SubmittedDate?.ToString();
                            CheckForAuditreopenVisibiity();
                        }
                        var audJson = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                        if (audJson != null)
                        {
                            audJson.GenericAuditString = JsonConvert.SerializeObject(audInstanceDetails);

                            await LocalDatabaseService.Instance.UpdateAsync(audJson);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                    // Locks the editing controls. IsOverAllCommentBtnenable copies IsEditEnable,
                    // so it becomes false as well.
                    IsEditEnable = false;
                    IsFinalizedStackVisble = false;
                    IsOverAllCommentBtnenable = IsEditEnable;
                    IsPickerEnable = false;
                    IsRiskEnable = false;
                    CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    // Per-question edit flags are cleared on a thread-pool thread and not awaited,
                    // so the handler can return before every question is updated.
                    _ = Task.Run(() =>
                    {
                        try
                        {
                            if (Questions != null)
                            {
                                Questions.ForEach(x =>
                                {
                                    x.IsEditEnable = false;
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }

                    });
                }
                else
                {
                    // Reached when CheckComplete returned false while online.
                    await Helpers.Helper.InformUser("Please fill all the mandatory fields to submit the audit");
                }
                LoggingManager.Exit("SubmitCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter = 0;
            }
        }
        public async Task SubmitToaster()
        {
            try
            {
                LoggingManager.Enter("ShowAuditorToaster", _currentPage);
                var notificator = DependencyService.Get<IToastNotificator>();

                var options = new NotificationOptions()
                {
                    Title = "Success",
                    Description = "Audit Submitted Successfully",
                    DelayUntil = DateTime.Now.AddSeconds(1),

                };
                var notification = await notificator.Notify(options);
                LoggingManager.Exit("ShowAuditorToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        
                        
        /// <summary>
        /// Validates the text and connectivity, posts the comment, reloads the instance into local
        /// storage, clears the box and shows a toast. The finally block runs on the early
        /// validation returns too, so LoadAuditSummarydata is called even when nothing was saved.
        /// </summary>
        private async Task SaveoverAllCmdHandler()
        {
            try
            {
                LoggingManager.Enter("SaveoverAllCmdHandler", _currentPage);

                // The IsNullOrWhiteSpace test alone already covers null and empty text.
                if (string.IsNullOrEmpty(OverallComments) || string.IsNullOrWhiteSpace(OverallComments))
                {
                    await Helpers.Helper.InformUser("Please enter comments");
                    return;
                }

                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helpers.Helper.InformUser("You cannot add comment in offline");
                    return;
                }

                BusyCounter = 1;
                var comments = new Dtos.Audits.AuditInstanceCommentDto
                {
                    Content = OverallComments,
                    AuditInstanceId = _auditInstance.AuditInstanceId,
                };

                

                await GenericAuditService.Instance.SaveOverAllcomment(comments);

                // Reloads the instance after saving so the local copy includes the new comment.
                var auditInstanceDetails = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                if (auditInstanceDetails != null)
                {
                    await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(auditInstanceDetails);
                }
               
                // The text is cleared only after the save succeeds; on an exception it stays, so
                // the user can retry.
                OverallComments = string.Empty;
                var notificator = DependencyService.Get<IToastNotificator>();

                var options = new NotificationOptions()
                {
                    Title = "Success",
                    Description = "Comment for audit instance inserted successfully",
                    DelayUntil = DateTime.Now.AddSeconds(1),

                };
                var notification = await notificator.Notify(options);
                LoggingManager.Exit("SaveoverAllCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                await LoadAuditSummarydata();
                BusyCounter = 0;
            }
        }
         
        /// <summary>
        /// Needs a network connection and a local instance with a nonzero Id; otherwise it tells
        /// the user and leaves the visible sections unchanged.
        /// </summary>
        public async Task ViewAuditReportCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ViewAuditReportCommandHandler", _currentPage);

                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helpers.Helper.InformUser("You cannot see report in offline");
                    return;
                }

                var auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString()));
                if (auditInstanceDetails == null || auditInstanceDetails.Id == 0)
                {
                    await Helpers.Helper.InformUser("It seems the report is not synchronized.So you cannot view this report");
                    return;
                }

                BusyCounter = 1;

                // Hides every other section so only the report area shows.
                AuditDetailsVisibility = false;
                QuestionsVisibility = false;
                IsResidentDetailsVisibility = false;
                ManageActionsVisibility = false;
                AuditSummaryVisibility = false;
                AuditReportVisibility = true;


                // A new GUID per view gives each download its own file. The path is built from the
                // same Id, GUID and toggle passed to the download, as Id, "-", GUID, the toggle's
                // string form, then ".pdf".
                string unqGuid = Guid.NewGuid().ToString();
                await FileManager.DownloadAuditPdfDocumentsAsync(auditInstanceDetails.Id, OnlyActionsReportToggle, unqGuid);
                AuditReportUri = FileManager.GetFilePathFromRoot(auditInstanceDetails.Id + "-" + unqGuid + OnlyActionsReportToggle + ".pdf");
               
                // iOS gets its own report view; every other platform uses the Android view.
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    AuditIOSReportVisibility = true;
                    AuditAndroidReportVisibility = false;
                } else
                {
                    AuditIOSReportVisibility = false;
                    AuditAndroidReportVisibility = true;
                }

                BusyCounter = 0;

                LoggingManager.Exit("ViewAuditReportCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        
        /// <summary>
        /// Returns a relative description of dt compared with now, or null for errors and dates at
        /// least one whole day ahead. The casts truncate toward zero, so a date half a day in the
        /// future gives days 0 and negative seconds. That case returns " less than a minute ago".
        /// </summary>
        private string CalculateTimeSpan(DateTime dt)
        {
            try
            {
                LoggingManager.Enter("CalculateTimeSpan", _currentPage);
                DateTime createdDate = dt;

                TimeSpan span = DateTime.Now.Subtract(createdDate);

                int days = (int)span.TotalDays;
                int totalSeconds = (int)span.TotalSeconds;

                if (days < 0)
                {
                    return null;
                }

                if (days == 0)
                {
                    if (totalSeconds < 60)
                    {
                        return " less than a minute ago";
                    }
                    if (totalSeconds < 120)
                    {
                        return "1 minute ago";
                    }
                    if (totalSeconds < 3600)
                    {
                        // For example, 150 seconds gives Floor(2.5) = 2, so "2 minutes ago".
                        return string.Format("{0} minutes ago", Math.Floor((double)totalSeconds / 60));
                    }
                    if (totalSeconds < 7200)
                    {
                        return "1 hour ago";
                    }
                    if (totalSeconds < 86400)
                    {
                        // For example, 10000 seconds gives Floor(2.78) = 2, so "2 hours ago"; days
                        // 0 means under 86400 seconds, so one of the branches in this block always
                        // returns.
                        return string.Format("{0} hours ago", Math.Floor((double)totalSeconds / 3600));
                    }
                }

                if (days == 1)
                {
                    // Covers any span from one full day up to just under two days.
                    return "yesterday";
                }
                if (days < 7)
                {
                    return string.Format("{0} days ago", days);
                }
                if (days < 31)
                {
                    // Weeks are rounded up. For example, 8 days gives Ceiling(1.14) = 2 weeks, and
                    // 30 days gives 5 weeks.
                    return string.Format("{0} weeks ago", Math.Ceiling((double)days / 7));
                }

                if (days >= 31 && days < 365)
                {
                    // Months use the fractional day count over 30, rounded up. For example, 45
                    // days gives 2 months, and 364 days gives Ceiling(12.13) = 13 months.
                    return string.Format("{0} months ago", Math.Ceiling(span.TotalDays / 30));
                }
                if (days >= 365)
                {
                    // For example, 400 days gives Ceiling(1.096) = 2 years.
                    return string.Format("{0} years ago", Math.Ceiling(span.TotalDays / 365));
                }

                LoggingManager.Exit("CalculateTimeSpan", _currentPage);
                return null;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported to the caller as null, the same value used
                // for future dates.
                LoggingManager.Error(ex);
                return null;
            }
        }
    }
}
