/*
 * Fills the audit summary screen. It loads the current and previous audit risk and rating details,
 * the timeline and its entry-type filters, and the risk dropdown lists. LoadSummaryData refreshes
 * the local store from the server when online, then always reads the summary from local storage.
 * It converts the DTOs through the three ConvertDtoToModel overloads, which are picked by
 * parameter type. Unfiltered copies are kept in _timeLineFilterListCopy2 for filter names and
 * TimrLineItemSourceCopy for entries, and the two search methods filter from these instead of from
 * the displayed lists. searchTimeLineFilters rebuilds the SelectedTimeLineFilterList of
 * ApplicationContext.QuestionDetailWithSectionsViewModel, and SearchTimeLine turns a selection
 * into the visible timeline, sorted newest first.
 */
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{

    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        #region private Methods
        /// <summary>
        /// Any exception anywhere in this method is logged by the catch below and stops the
        /// remaining steps, so the properties set before the failure keep their new values and
        /// later ones keep their old values.
        /// </summary>
        private async Task LoadSummaryData()
        {
            try
            {
                LoggingManager.Enter("LoadSummaryData", _currentPage);
                // The risk and overall-comment buttons follow the edit permission. Both answer
                // buttons are reset to the same #D3D3D3 color before any data arrives.
                IsRiskEnable = IsEditEnable;
                IsOverAllCommentBtnenable = IsEditEnable;
                YesBtnColor = Color.FromHex("#D3D3D3");
                   NoBtnColor = Color.FromHex("#D3D3D3");
                AuditSummaryDto auditSummaryDto = new AuditSummaryDto();
                // The server is called only when the network check passes and the instance already
                // has a server id. An instance with id 0 skips the server step and uses whatever
                // is stored locally under its GUID.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus()==true && _auditInstance.AuditInstanceId != 0)
                {
                    // The server copy is written to local storage keyed by the instance GUID, and
                    // the summary is then read back from there. Online and offline runs therefore
                    // fill the screen from the same source.
                    auditSummaryDto = await GenericAuditService.Instance.GetAuditSummary(_auditInstance.AuditInstanceId);

                    //load into local
                    await GenericAuditLocalServices.Instance.LoadAuditSummaryToLocal(auditSummaryDto, _auditInstance.AuditInstanceGuid);
                }

                //from local
                auditSummaryDto = await GenericAuditLocalServices.Instance.GetAuditSummaryFromLocal(_auditInstance.AuditInstanceGuid);
               
              
                // A null local summary skips every summary property and the timeline, but the
                // dropdown lists below are still loaded.
                if (auditSummaryDto != null)
                {                  
                    // Each field falls back when the current audit has no last risk: the status
                    // text becomes "no risk", the color comes from GetRsikFactorColor(null), and
                    // the detail values become null.
                    CurrentAuditStaus = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor ?? "no risk";
                    AuditStatusColor = GetRsikFactorColor(auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor);
                    Factor = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor;
                    Severity = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskSeverity;
                    CurrentAuditlikliHood = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskLikelihood;
                    Impacts = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.Impacts;
                    CategoryOfRisk = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskCategory;
                    // The details panel and the "no risk" alert are exact opposites, both keyed on
                    // whether a risk factor exists.
                    RiskDetailsOfCurrentAuditVisibility = auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor != null;
                    NoRiskDetailsAlertForCurrentAuditVisibility = !RiskDetailsOfCurrentAuditVisibility;
                    // The rating text and background come from the Outcome2 fields, falling back
                    // to "no rating" and #D3D3D3 when no current risk exists. The rating panel
                    // shows only for a non-blank Outcome2Name.
                    CurrentAuditRiskStatus = auditSummaryDto?.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2Name ?? "no rating";
                    CurrentAuditRateBackground = Color.FromHex(auditSummaryDto.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2HexColor ?? "#D3D3D3");
                    AuditRating = auditSummaryDto?.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2Name;
                    CurrentAuditRatingVisibility = !string.IsNullOrWhiteSpace(AuditRating);
                    NoratingAlertForCurrentAuditVisibility = !CurrentAuditRatingVisibility;
                     // The previous audit block repeats the current audit mapping, but the
                     // fallback text is "no risks" and its panel visibility is tested with
                     // IsNullOrWhiteSpace on the factor.
                     PreviousAuditStatus = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor ?? "no risks";
                    PreviousRiskLevelStatusColor = GetRsikFactorColor(auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor);
                    PreviousFactor = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor;
                    PreviousSeverity = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskSeverity;
                    PreviousLikelihood = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskLikelihood;
                    PreviousImpacts = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.Impacts;
                    PreviousCategory = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskCategory;
                    PreviousAuditRiskdetails = !string.IsNullOrWhiteSpace(PreviousFactor);
                    NoPreviousRiskVisibility = !PreviousAuditRiskdetails;
                    PreviousAuditatingSatus = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2Name ?? "no rating";
                    PreviousAuditRateBackgroundColor = Color.FromHex(auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2HexColor ?? "#D3D3D3");
                    PreviousAuditRating = auditSummaryDto.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2Name;
                    PreviousratingDetailsVisibility = !string.IsNullOrWhiteSpace(PreviousAuditRating);
                  NoRatingAlertForCurrentAuditVisibility  = !PreviousratingDetailsVisibility;
                    // When the summary has no entry types, TimeLineFilterItems keeps whatever it
                    // held before, and the next two lines read that older value.
                    if (auditSummaryDto.TimelineEntryTypes != null)
                    {
                        List<TimeLineFilterModel> timeLinefilterList = new List<TimeLineFilterModel>();
                        foreach (TimelineEntryTypeDto auditTimelineEntriesDto in auditSummaryDto.TimelineEntryTypes)
                        {
                            TimeLineFilterModel timeLineFilterModel = ConvertDtoToModel(auditTimelineEntriesDto);
                            timeLinefilterList.Add(timeLineFilterModel);

                        }
                        // The same list object is both shown and kept in _timeLineFilterListCopy2,
                        // which searchTimeLineFilters uses to restore the full filter set.
                        TimeLineFilterItems = timeLinefilterList;
                        _timeLineFilterListCopy2 = timeLinefilterList;
                    }
                    // Every filter model starts with IsSelected true, so all type names start
                    // selected. Each filter row takes 33 units of height, so 5 types give a height
                    // of 165.
                    SelectedTimeLineFilterList = TimeLineFilterItems.Select(x => x.Name).ToList();
                    TimeLinefilterHeight = TimeLineFilterItems.Count * 33;

                    List<TimeLineModel> timeLinelist = new List<TimeLineModel>();
                    // Each entry becomes a TimeLineModel with its display strings and section
                    // visibility already worked out.
                    foreach (AuditTimelineEntriesDto auditTimelineEntriesDto in auditSummaryDto.AuditTimelineEntries)
                    {
                        TimeLineModel timeLineModel = ConvertDtoToModel(auditTimelineEntriesDto);
                        timeLinelist.Add(timeLineModel);
                    }
                  
                    // TimrLineItemSourceCopy keeps the unsorted full list as the base for
                    // SearchTimeLine. The displayed source is a new list sorted by the shifted
                    // TimeOfEntry, newest first.
                    TimrLineItemSourceCopy = timeLinelist;
                    TimrLineItemSource = TimrLineItemSourceCopy;
                    TimrLineItemSource = TimrLineItemSource.OrderByDescending(x => x.TimeOfEntry).ToList();
                }

                //Dropdown values(categories, likehood, level of hazards)
                RiskOverviewDetailsDto riskOverviewDetailsDto = await GenericAuditLocalServices.Instance.GetRiskOverViewDetailsFromServer();
                // A null response or a null list here throws inside the foreach. The catch then
                // stops the method and leaves the remaining dropdowns unchanged.
                List<CategoriesDto> categoriesDtos = riskOverviewDetailsDto?.RiskCategories;
                // Only the Description of each category, likelihood and hazard is kept, so the
                // dropdowns hold plain strings in server order.
                List<string> categories = new List<string>();
                foreach (CategoriesDto categoriesDto in categoriesDtos)
                {
                    categories.Add(categoriesDto.Description);
                }
                Categories = categories;
                List<RiskLikelihoodDto> riskLikelihoodDtos = riskOverviewDetailsDto?.RiskLikelihoods;
                List<string> likehoods = new List<string>();
                foreach (RiskLikelihoodDto riskLikelihoodDto in riskLikelihoodDtos)
                {
                    likehoods.Add(riskLikelihoodDto.Description);
                }
                Likelihoods = likehoods;
                List<LevelOfHazardDto> levelOfHazardDtos = riskOverviewDetailsDto?.LevelOfHazards;
                List<string> hazards = new List<string>();
                foreach (LevelOfHazardDto levelOfHazardDto in levelOfHazardDtos)
                {
                    hazards.Add(levelOfHazardDto.Description);
                }
                Hazards = hazards;

                List<ImpactsDto> impactsDtos = riskOverviewDetailsDto?.Impacts;
                // Impacts become selectable models that all start unselected. _riskImpactsListCopy
                // keeps the full list, and ImpactsList is set to that same list.
                List<RiskImpactsModel> impacts = new List<RiskImpactsModel>();
                foreach (ImpactsDto impactsDto in impactsDtos)
                {
                    RiskImpactsModel riskImpactsModel = ConvertDtoToModel(impactsDto);
                    impacts.Add(riskImpactsModel);
                }

                _riskImpactsListCopy = impacts;
                ImpactsList = _riskImpactsListCopy;
                LoggingManager.Exit("LoadSummaryData", _currentPage);
            }

            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Matches the factor case-insensitively, so "HIGH", "High" and "high" all return #FF0000.
        /// Blank, null or any other text falls back to #D3D3D3.
        /// </summary>
        private Color GetRsikFactorColor(string riskFactor)
        {
            if (string.IsNullOrWhiteSpace(riskFactor))
            {
                return Color.FromHex("#D3D3D3");
            }

            // By this point riskFactor is known to be non-blank, so the plain ToLower call cannot
            // see null.
            if (riskFactor.ToLower() == "low")
            {
                return Color.FromHex("#228B22");
            }
            if (riskFactor?.ToLower() == "medium")
            {
                return Color.FromHex("#FFA500");
            }
            else if (riskFactor?.ToLower() == "high")
            {
                return Color.FromHex("#FF0000");
            }
            else
            {
                return Color.FromHex("#D3D3D3");
            }
        }


        /// <summary>
        /// Changes the shared view model in ApplicationContext rather than this instance. The
        /// method clears that selection first, so a search that finds no match leaves the selection
        /// empty.
        /// </summary>
        private void searchTimeLineFilters()
        {
            LoggingManager.Enter("searchTimeLineFilters", _currentPage);

            ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Clear();
            
            // Every search starts again from the full filter list, so narrowing "co" to "c" widens
            // the results again instead of searching inside the last result.
            _timeLineFilterListCopy = _timeLineFilterListCopy2;
            // An empty search text or the literal "None" counts as no search, and the else branch
            // restores all filter rows.
            if (!string.IsNullOrEmpty(TimeLineFilterSearchText) && TimeLineFilterItems != null && TimeLineFilterItems.Any() && TimeLineFilterSearchText != "None")
            {
                if (_timeLineFilterListCopy != null && _timeLineFilterListCopy.Count > 0)
                {



                    // Prefix match ignoring case: "com" matches "Comment" but not "Add Comment".
                    // When nothing matches, TimeLineFilterItems keeps its current rows.
                    var resultList = _timeLineFilterListCopy.Where(x => x.Name.ToLower().StartsWith(TimeLineFilterSearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    if (resultList.Count != 0)
                    {
                        TimeLineFilterItems = resultList;
                        foreach (var item in TimeLineFilterItems)
                        {
                            // Every matched filter name is added to the shared selection, so a
                            // search also selects what it finds.
                            ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Add(item.Name);

                        }

                        ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Distinct();
                        
                        

                    }
                }
            }
            else
            {
                // The full list is restored here, but the selection cleared above is not refilled.
                TimeLineFilterItems = _timeLineFilterListCopy2;
                
            }
            LoggingManager.Exit("searchTimeLineFilters", _currentPage);

        }

        /// <summary>
        /// Rebuilds the visible timeline from the full copy. Entries are kept when their
        /// EntryTypeDescription exactly equals one of the selected names, and the case must match.
        /// </summary>
        private void SearchTimeLine()
        {
            try
            {
                LoggingManager.Enter("SearchTimeLine", _currentPage);

               
                List<TimeLineModel> source = new List<TimeLineModel>();
                List<TimeLineModel> source1 = new List<TimeLineModel>();
                // An empty or null selection shows the alert and hides the list, and
                // TimrLineItemSource keeps its previous contents.
                if (SelectedTimeLineFilterList != null && SelectedTimeLineFilterList.Count > 0)
                {
                    foreach (var item in SelectedTimeLineFilterList)
                    {
                       // Each selected name adds its matches to source1. Listing a name twice adds
                       // its entries twice. Where gives an empty list rather than null when
                       // nothing matches.
                       var list= TimrLineItemSourceCopy.Where(x => x.EntryTypeDescription == item).ToList();
                        if (list!=null)
                        {
                            foreach (var timelinemodel in list)
                            {
                                source1.Add(timelinemodel);

                            }
                            
                        }
                        // source ends as the same list object as source1, so it holds the matches
                        // for every selected name.
                        source = source1;
                    }
                    if (source.Count > 0 && source != null && source.Any())
                    {
                        // For example, selecting "Comment" and "Risk" gives all comments and then
                        // all risks, and this sort mixes them into one list ordered newest first.
                        TimrLineItemSource = source.OrderByDescending(x => x.TimeOfEntry).ToList();
                        TimeLineAlertVisibility = false;
                        ActionTimeLineListVisibility = true;
                    }
                    else
                    {

                        TimeLineAlertVisibility = true;
                        ActionTimeLineListVisibility = false;
                    }

                }
                else
                {
                    TimeLineAlertVisibility = true;
                    ActionTimeLineListVisibility = false;
                }
                LoggingManager.Exit("SearchTimeLine", _currentPage);
            }

            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }




        }
        /// <summary>
        /// Builds one display row from a server timeline entry. Date strings, the relative
        /// TimeOffset and the branch below use the DTO time as received. TimeOfEntry itself is
        /// stored four hours earlier, and sorting uses that shifted value.
        /// </summary>
        private TimeLineModel ConvertDtoToModel(AuditTimelineEntriesDto auditTimelineEntriesDto)
        {
            LoggingManager.Enter("ConvertDtoToModel", _currentPage);
            TimeSpan timeSpan = new TimeSpan();
            DateTime d = DateTime.Now;
            timeSpan = d.Subtract(auditTimelineEntriesDto.TimeOfEntry.ToLocalTime());
            TimeLineModel timeLineModel = new TimeLineModel
            {

                Comment = auditTimelineEntriesDto.CommentTitle,
                CommentedBy = auditTimelineEntriesDto.UserName,
                DateOfComment = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                TimeOfComment = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                EntryTypeDescription = auditTimelineEntriesDto.EntryTypeDescription,
                RiskCategory = auditTimelineEntriesDto.RiskCategoryDescription,
                RiskCreatedBy = auditTimelineEntriesDto.UserName,
                RiskLevel = auditTimelineEntriesDto.RiskFactorDescription,
                RiskCreatedDate = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                RiskCreatedTime = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                Factor = auditTimelineEntriesDto.RiskFactorDescription,
                Severity = auditTimelineEntriesDto.RiskSeverityDescription,
                Likelihood = auditTimelineEntriesDto.RiskLikehoodDescription,
                Impacts = auditTimelineEntriesDto.Impacts,
                TimeOfCreation = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                CreatedOn = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                HeadingDetails = auditTimelineEntriesDto.EntryTypeDescription,
                DetailCreatedBy = auditTimelineEntriesDto.UserName,
                TimeOffset = CalculateTimeSpan(auditTimelineEntriesDto.TimeOfEntry),

                ActionId = auditTimelineEntriesDto.ActionId,
                ActionTitle = auditTimelineEntriesDto.ActionTitle,
                AuditInstanceId = auditTimelineEntriesDto.AuditInstanceId,
                CommentId = auditTimelineEntriesDto.CommentId,
                CommentTitle = auditTimelineEntriesDto.CommentTitle,
                EntryId = auditTimelineEntriesDto.EntryId,
                EntryTypeId = auditTimelineEntriesDto.EntryTypeId,
                Id = auditTimelineEntriesDto.Id,
                QuestionInstanceId = auditTimelineEntriesDto.QuestionInstanceId,
                RiskCategoryDescription = auditTimelineEntriesDto.RiskCategoryDescription,
                RiskCategoryId = auditTimelineEntriesDto.RiskCategoryId,
                RiskDescription = auditTimelineEntriesDto.RiskDescription,
                RiskFactorDescription = auditTimelineEntriesDto.RiskFactorDescription,
                RiskId = auditTimelineEntriesDto.RiskId,
                RiskLikehoodId = auditTimelineEntriesDto.RiskLikehoodId,
                RiskLikehoodDescription = auditTimelineEntriesDto.RiskLikehoodDescription,
                EntryDescription = auditTimelineEntriesDto.EntryDescription,
                RiskSeverity = auditTimelineEntriesDto.RiskSeverity,
                RiskSeverityDescription = auditTimelineEntriesDto.RiskSeverityDescription,
                RiskTitle = auditTimelineEntriesDto.RiskTitle,
                StateId = auditTimelineEntriesDto.StateId,
                StateName = auditTimelineEntriesDto.StateName,
                TabId = auditTimelineEntriesDto.TabId,
                TabName = auditTimelineEntriesDto.TabName,
                TimeLineComment = auditTimelineEntriesDto.TimeLineComment,
                TimeOfEntry = auditTimelineEntriesDto.TimeOfEntry.AddHours(-4),
                UserId = auditTimelineEntriesDto.UserId,
                UserName = auditTimelineEntriesDto.UserName



            };

            // EntryTypeDescription decides which one of the three sections is visible: Comment,
            // Risk, or the remaining details. The compare is exact and case-sensitive.
            if (auditTimelineEntriesDto.EntryTypeDescription == "Comment")
            {

                timeLineModel.CommentVisibility = true;
                timeLineModel.RiskVisibility = false;
                timeLineModel.RemainingDetailsVisibility = false;
            }
            else if (auditTimelineEntriesDto.EntryTypeDescription == "Risk")
            {
                timeLineModel.CommentVisibility = false;
                timeLineModel.RiskVisibility = true;
                timeLineModel.RemainingDetailsVisibility = false;
                // Only the exact strings "Low", "Medium" and "High" get a color. Any other factor
                // leaves RiskLevelBackgroundColor at its default, unlike GetRsikFactorColor, which
                // matches case-insensitively and has a fallback.
                if (auditTimelineEntriesDto.RiskFactorDescription == "Low")
                    timeLineModel.RiskLevelBackgroundColor = Color.FromHex("#228B22");
                else if (auditTimelineEntriesDto.RiskFactorDescription == "Medium")
                    timeLineModel.RiskLevelBackgroundColor = Color.FromHex("#FFA500");
                else if (auditTimelineEntriesDto.RiskFactorDescription == "High")
                    timeLineModel.RiskLevelBackgroundColor = Color.FromHex("#FF0000");
            }


            else
            {

                // A null EntryDescription throws here. Nothing in this method catches it, so it
                // ends in the catch of LoadSummaryData.
                if (auditTimelineEntriesDto.EntryDescription.Contains("Changed"))
                {
                    // State changes read as one sentence. "Status Changed" with StateName "Closed"
                    // gives "Status Changed to Closed".
                    timeLineModel.DetailsMessage = auditTimelineEntriesDto.EntryDescription + " to " + auditTimelineEntriesDto?.StateName;
                }
                else
                {
                    // Other entries show the description as the action name and the action title
                    // as the message.
                    timeLineModel.ActionName = auditTimelineEntriesDto.EntryDescription;
                    timeLineModel.DetailsMessage = auditTimelineEntriesDto.ActionTitle;
                }
                timeLineModel.CommentVisibility = false;
                timeLineModel.RiskVisibility = false;
                timeLineModel.RemainingDetailsVisibility = true;


            }
            LoggingManager.Exit("ConvertDtoToModel", _currentPage);
            return timeLineModel;
        }

        /// <summary>
        /// Turns a past time into relative text by comparing it with the local clock. The day count
        /// is truncated, so 47 hours is 1 day and shows "yesterday".
        /// </summary>
        private string CalculateTimeSpan(DateTime dt)
        {
            try
            {
                LoggingManager.Enter("CalculateTimeSpan", _currentPage);
                DateTime pointInTime = dt;
                TimeSpan ts = DateTime.Now.Subtract(pointInTime);
                Int32 deltaDays = (Int32)ts.TotalDays;
                Int32 deltaSeconds = (Int32)ts.TotalSeconds;

                // Only times at least a full day ahead return null. A time a few hours ahead
                // truncates to 0 days and has negative seconds, so it reads "less than a minute
                // ago".
                if (deltaDays < 0)
                {
                    return null;
                }
                else
                {
                    // On day 0 the seconds are always below 86400, so one of these five branches
                    // always returns. 90 s gives "1 minute ago", 3000 s gives "50 minutes ago",
                    // and 10000 s gives "2 hours ago".
                    if (deltaDays == 0)
                    {
                        if (deltaSeconds < 60)
                        {
                            return "less than a minute ago";
                        }
                        if (deltaSeconds < 120)
                        {
                            return "1 minute ago";
                        }
                        if (deltaSeconds < 3600)
                        {
                            return string.Format("{0} minutes ago", Math.Floor((double)deltaSeconds / 60));
                        }
                        if (deltaSeconds < 7200)
                        {
                            return "1 hour ago";
                        }
                        if (deltaSeconds < 86400)
                        {
                            return string.Format("{0} hours ago", Math.Floor((double)deltaSeconds / 3600));
                        }
                    }
                    if (deltaDays == 1)
                    {
                        return "yesterday";
                    }
                    // Days 2 to 6 show as days. The following ranges round up, so 20 days gives
                    // ceil(20/7) = 3, which reads "3 weeks ago".
                    if (deltaDays < 7)
                    {
                        return string.Format("{0} days ago", deltaDays);
                    }

                    if (deltaDays < 31)
                    {
                        return string.Format("{0} weeks ago", Math.Ceiling((double)deltaDays / 7));
                    }

                    // Months use 30-day blocks on the exact fractional day count, rounded up, so
                    // 45 days gives ceil(1.5) = 2, which reads "2 months ago".
                    if (deltaDays >= 31 && deltaDays < 365)
                    {
                        return string.Format("{0} months ago", Math.Ceiling(ts.TotalDays / 30));
                    }

                    // Years also round up, so 400 days gives ceil(1.096) = 2, which reads "2 years
                    // ago".
                    if (deltaDays >= 365)
                    {
                        return string.Format("{0} years ago", Math.Ceiling(ts.TotalDays / 365));
                    }
                }
                LoggingManager.Exit("CalculateTimeSpan", _currentPage);
                return null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Impacts start unselected, so the impact list opens with nothing chosen.
        /// </summary>
        private RiskImpactsModel ConvertDtoToModel(ImpactsDto impactsDto)
        {
            RiskImpactsModel riskImpactsModel = new RiskImpactsModel
            {
                Name = impactsDto.Name,
                Id = impactsDto.Id,
                IsSelected = false,
                Description = impactsDto.Description
            };
            return riskImpactsModel;
        }

        /// <summary>
        /// Filters start selected, which matches LoadSummaryData placing every type name in
        /// SelectedTimeLineFilterList.
        /// </summary>
        private TimeLineFilterModel ConvertDtoToModel(TimelineEntryTypeDto timelineEntryTypeDto)
        {
            TimeLineFilterModel timeLineFilterModel = new TimeLineFilterModel
            {
                Id = timelineEntryTypeDto.Id,
                Name = timelineEntryTypeDto.Name,
                Description = timelineEntryTypeDto.Description,
                IsSelected = true
            };
            return timeLineFilterModel;

        }
        #endregion
    }
}
