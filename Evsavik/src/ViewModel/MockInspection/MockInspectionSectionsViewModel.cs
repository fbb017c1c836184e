/*
 * Drives a mock-inspection screen for one audit: it builds the sorted section list, loads the tags
 * of the current section and turns their status weights into a percentage, a rating label and a
 * colour, and fills a per-section prompt overview on request. The constructor starts
 * InitializeData in the background. InitializeData picks the first section by name, loads its tags
 * through LoadAuditTags and, when online with a nonzero audit id, gathers every section's tags
 * into a local clone row for the home if none exists yet. Setting AuditTagsList always reruns
 * UpdatePercentageOfKloeWizard, so the rating follows every tag reload. BusyCounter is set to 1
 * during loads and back to 0 when they end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Evsavik.Common;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Base;
using Evsavik.Models.Audit;
using Evsavik.Dtos.Audits;
using Evsavik.Controls;
using Evsavik.Services;
using Xamarin.Forms;
using Newtonsoft.Json;
using Evsavik.Dal.Entities;
using Evsavik.Dal;

namespace Evsavik.ViewModel.MockInspection
{
    public class MockInspectionSectionsViewModel : ViewModelBase
    {
        private string _sectionName;
        private int _sectionId;
        private bool _auditKLOEStatusOverviewListVisibility;
        private string _ratingText;
        private Color _ratingColor;
        private double _ratingPercentage;
        private AuditV2 _auditDetails;
        private AuditInitialInfo _auditInitialInfo;
        private List<AuditKLOEStatusOverviewDto> _auditKLOEStatusOverviewDtos;
        private List<AuditSectionModel> _auditSections;
        private List<GroupedAuditTag> _auditTags;
        public MockInspectionSectionsViewModel(AuditV2 auditDetails)
        {
            try
            {
                _auditDetails = auditDetails;
                // Stored in the shared application context before the background load is started.
                Helpers.ApplicationContext.SelectedAuditDetails = _auditDetails;
                // Not awaited: the constructor returns at once and the bound properties fill in
                // later as InitializeData sets them. InitializeData catches its own errors, so
                // this catch only sees failures in starting the task.
                Task.Run(() => InitializeData());
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public Color RatingColor
        {
            get => _ratingColor; 
            set
            {
                _ratingColor = value;
                OnPropertyChanged(nameof(RatingColor));
            }
        }

        public double RatingPercentage
        {
            get => _ratingPercentage;
            set
            {
                _ratingPercentage = value;
                OnPropertyChanged(nameof(RatingPercentage));
            }
        }

        public List<GroupedAuditTag> AuditTagsList {
            get => _auditTags;
            set
            {
                _auditTags = value;
                OnPropertyChanged(nameof(AuditTagsList));
                // Every assignment recomputes the rating from the new tags, including the empty
                // list that LoadAuditTags sets first.
                UpdatePercentageOfKloeWizard();
            }
        }

        /// <summary>
        /// List of audit statuses
        /// </summary>
        public List<AuditKLOEStatusOverviewDto> AuditKLOEStatusOverviewList
        {
            get => _auditKLOEStatusOverviewDtos;
            set
            {
                _auditKLOEStatusOverviewDtos = value;
                OnPropertyChanged(nameof(AuditKLOEStatusOverviewList));
            }
        }

        public List<AuditSectionModel> SectionsList
        {
            get => _auditSections;
            set
            {
                _auditSections = value;
                OnPropertyChanged(nameof(SectionsList));
            }
        }

        public bool AuditKLOEStatusOverviewListVisibility
        {
            get => _auditKLOEStatusOverviewListVisibility;
            set
            {
                _auditKLOEStatusOverviewListVisibility = value;
                OnPropertyChanged(nameof(AuditKLOEStatusOverviewListVisibility));
            }
        }

        public string SectionName
        {
            get => _sectionName;
            set
            {
                _sectionName = value;
                OnPropertyChanged(nameof(SectionName));
            }
        }

        public int SectionId
        {
            get => _sectionId;
            set { 
                _sectionId = value;
                OnPropertyChanged(nameof(SectionId));
            }
        }

        public string RatingText
        {
            get => _ratingText;
            set
            {
                _ratingText = value;
                OnPropertyChanged(nameof(RatingText));
            }
        }

        /// <summary>
        /// Averages the status weights of all tags across all groups, turns the average into a 0 to
        /// 100 percentage, then picks one of four score bands for the label and colour.
        /// </summary>
        public void UpdatePercentageOfKloeWizard()
        {
            // With no groups the percentage drops to 0 and the method returns early, leaving
            // RatingText and RatingColor as they were.
            if (AuditTagsList == null || AuditTagsList.Count <= 0)
            {
                RatingPercentage = 0;
                return;
            }

            // Each GroupedAuditTag holds AuditTag items, so this flattens the groups into one list
            // and the average is taken over every tag.
            var auditTagsList = AuditTagsList.SelectMany(x => x).ToList();

            int weight = 0;
            for (int i = 0; i < auditTagsList.Count; i++)
            {
                weight += (auditTagsList[i].StatusWeight);
            }

            // Integer division truncates toward zero. Three tags weighted 1, 1 and -1 sum to 1,
            // giving 100 / 3 = 33. Weights -1, -1 and 1 give -100 / 3 = -33, which the clamp below
            // raises to 0.
            RatingPercentage = Convert.ToInt32((weight * 100) / auditTagsList.Count);

            if (RatingPercentage < 0)
                RatingPercentage = 0;
            else if (RatingPercentage > 100)
                RatingPercentage = 100;

            // The bands are: below 30 uses score 0, 30 to 59 score 1, 60 to 89 score 2, and 90 to
            // 100 score 3, so AppConstants.AuditScores needs at least four entries. The 33 from
            // the example above falls in score 1.
            if (RatingPercentage < 30)
            {
                RatingText = AppConstants.AuditScores[0].ScoreName.ToUpper();
                RatingColor = Color.FromHex(AppConstants.AuditScores[0].ScoreColor);
            }
            else if (RatingPercentage >= 30 && RatingPercentage < 60)
            {
                RatingText = AppConstants.AuditScores[1].ScoreName.ToUpper();
                RatingColor = Color.FromHex(AppConstants.AuditScores[1].ScoreColor);
            }
            else if (RatingPercentage >= 60 && RatingPercentage < 90)
            {
                RatingText = AppConstants.AuditScores[2].ScoreName.ToUpper();
                RatingColor = Color.FromHex(AppConstants.AuditScores[2].ScoreColor);
            }
            else
            {
                RatingText = AppConstants.AuditScores[3].ScoreName.ToUpper();
                RatingColor = Color.FromHex(AppConstants.AuditScores[3].ScoreColor);
            }
        }

        private async Task InitializeData()
        {
            try
            {
                // Raised for the whole load and cleared in finally on every exit path, including a
                // null result or an exception.
                BusyCounter = 1;
                AuditInitialInfo data = await GenericAuditService.Instance.GetInitialData(_auditDetails.Id);
                if (data != null)
                {
                    _auditInitialInfo = data;
                    if (data.AuditSections != null && data.AuditSections.ToList().Count > 0)
                    {
                        // The sections are round-tripped through JSON to copy them into
                        // AuditSectionModel objects, matched by property name.
                        var tmpAuditSections = JsonConvert.SerializeObject(data.AuditSections.ToList());
                        var sectionsList = JsonConvert.DeserializeObject<List<AuditSectionModel>>(tmpAuditSections);
                        if (sectionsList?.Count > 0)
                        {
                            //For initial loading, grey hex color.
                            sectionsList.ForEach(x => x.RatingHexColor = Color.FromHex("#e6e7e8"));
                            sectionsList.ForEach(x => x.WeightedRatingHexColor = Color.FromHex("#e6e7e8"));

                            // Sorted by name. The first section in that order becomes the current
                            // one, and its tags are loaded before the offline clone is built.
                            SectionsList = sectionsList.OrderBy(x => x.SectionName).ToList();
                            SectionName = SectionsList[0].SectionName;
                            SectionId = SectionsList[0].Id;
                            await LoadAuditTags(SectionsList[0].Id);

                            //Loading downloaded audit tags
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditDetails.Id != 0)
                            {
                                var auditTagsList = new List<AuditTag>();
                                // The loop takes its count from the sorted list but indexes the
                                // unsorted sectionsList. Both lists hold the same sections, so
                                // each section's tags are fetched once.
                                for (var i = 0; i < SectionsList.Count; i++)
                                {
                                    var tags = await GenericAuditService.Instance.GetTagsForAudit(_auditDetails, sectionsList[i].Id);
                                    auditTagsList.AddRange(tags);
                                }


                                //Save Mock Inspection to create for later.
                                var mockInspections = await LocalDatabaseService.Instance.MockInspectionCloneTable.Where(x => x.HomeId == _auditDetails.HomeId).FirstOrDefaultAsync();
                                // A row is inserted only when the home has no clone yet. An
                                // existing row for the same HomeId is left unchanged, so a later
                                // run does not overwrite it.
                                if (mockInspections == null)
                                {
                                    var mockInspectionClone = new MockInspectionCloneEntity
                                    {
                                        HomeId = _auditDetails.HomeId,
                                        AuditString = JsonConvert.SerializeObject(_auditDetails),
                                        AuditTagsString = JsonConvert.SerializeObject(auditTagsList)
                                    };
                                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(mockInspectionClone);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter = 0;
            }
        }


        public async Task LoadAuditTags(int sectionId)
        {
            try
            {
                // Clearing first resets the rating to 0 through the setter. If the fetch then
                // fails, the list stays empty instead of showing the previous section's tags.
                AuditTagsList = new List<GroupedAuditTag>();
                var data = await GenericAuditService.Instance.GetTagsForAudit(_auditDetails, sectionId);
                if (data != null && data.Any())
                {
                    // Tags are grouped by SectionId, so the tags of one requested section form one
                    // GroupedAuditTag, and ConvertDtoToModel converts each group.
                    var groupedTags = data.GroupBy(x => x.SectionId).ToList().Select(ConvertDtoToModel).ToList();
                    AuditTagsList = groupedTags;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Converts data transfer object ot model.
        /// </summary>
        /// <param name="arg">The argument.</param>
        private GroupedAuditTag ConvertDtoToModel(IGrouping<int, AuditTag> arg)
        {
            try
            {
                // The group's own fields are overwritten on each pass, so they end up holding the
                // values of the last tag.
                var tags = new GroupedAuditTag();

                // Keeps tags whose SectionId equals the group key. Because the groups come from
                // GroupBy on SectionId, this keeps every tag of the group.
                var sectionTags = arg.Where(x => x.SectionId == arg.Key);
                foreach (var tag in sectionTags)
                {
                    tags.Id = tag.Id;
                    tags.QuestionId = tag.QuestionId;
                    tags.TagQuestion = tag.TagQuestion;
                    tags.StatusId = tag.Id;
                    tags.StatusWeight = tag.StatusWeight;
                    tags.AuditId = tag.AuditId;
                    tags.SectionId = tag.SectionId;
                    tags.SectionName = tag.SectionName;
                    tags.KLOEId = tag.KLOEId;
                    tags.PossibleAnswers = tag.PossibleAnswers;

                    // Each image starts as its unanswered version, and the branches below switch
                    // at most one of them to its answered version.
                    tag.ThumbsUp = "thumbsUp1.png";
                    tag.ThumbsDown = "thumbsDown1.png";
                    tag.NotApplicable = "notApplicableUnAnswered.png";

                    // A weight of 1 takes answer 0 and a weight of -1 takes answer 1, so a
                    // negative tag gets a description only when it has at least two answers.
                    if (tag.StatusWeight == 1)
                    {
                        if (tag.PossibleAnswers.Count > 0)
                        {
                            tag.AnswerDescription = tag.PossibleAnswers[0]?.AuditAnswer;
                        }
                        tag.ThumbsUp = "thumbsUp2.png";
                    }
                    else if (tag.StatusWeight == -1)
                    {
                        if (tag.PossibleAnswers.Count > 1)
                        {
                            tag.AnswerDescription = tag.PossibleAnswers[1]?.AuditAnswer;
                        }
                        tag.ThumbsDown = "thumbsDown2.png";
                    }
                    else
                    {
                        // For weights other than 1 and -1, StatusId 2 shows the Not Applicable
                        // text and image, and any other id clears the description.
                        tag.AnswerDescription = tag.StatusId == 2 ? "Not Applicable" : string.Empty;
                        tag.NotApplicable = tag.StatusId == 2 ? "notApplicableAnswered.png" : "notApplicableUnAnswered.png";
                    }

                    // The question warning shows for any StatusId other than 1 and 2, and the
                    // general warning shows only for StatusId 3.
                    tag.QuestionWarningVisibility = tag.StatusId != 2 && tag.StatusId != 1;
                    tag.WarningVisibility = tag.StatusId == 3 ? true : false;

                    // The tag itself, updated in place, is added to the group, not a copy.
                    tags.Add(tag);
                }
                return tags;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Reached only after an error, in which case the caller's list receives a null entry
            // for this group.
            return null;
        }

        /// <summary>
        /// Loads the audit KLOE status overview.
        /// </summary>
        /// <param name="sectionId"></param>
        public async void LoadAuditKloeStatusOverview(int sectionId)
        {
            // Declared async void, so callers cannot await it. Errors are caught here, and
            // BusyCounter is reset on both the success and error paths.
            try
            {
                BusyCounter = 1;
                // Emptied before the fetch, so a failed or empty result leaves no prompts from an
                // earlier section.
                AuditKLOEStatusOverviewList = new List<AuditKLOEStatusOverviewDto>();
                var data = await GenericAuditService.Instance.GetPromptsForSection(_auditDetails.Id, sectionId);
                if (data?.Count > 0)
                {
                    // Each UpdateRatings call writes only to its own prompt, so the prompts can be
                    // coloured in parallel before the list is published.
                    Parallel.ForEach(data, prompts =>
                    {
                        UpdateRatings(prompts);
                    });
                    AuditKLOEStatusOverviewList = data;
                }
                // The overview is visible only when at least one prompt came back; a null or empty
                // result hides it.
                AuditKLOEStatusOverviewListVisibility = data?.Count > 0;
                BusyCounter = 0;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Updates AuditKloeWizard ratings
        /// </summary>
        /// <param name="prompts"></param>
        private void UpdateRatings(AuditKLOEStatusOverviewDto prompts)
        {
            try
            {
                // RAGStatusId 1 to 6 picks the one column that gets RAGHexColor, and the other
                // five become transparent. For example, id 3 colours only ImprovementBgColour. Any
                // other id leaves all six transparent.
                prompts.OutstandingBgColour = prompts.RAGStatusId == 1 ? Color.FromHex(prompts.RAGHexColor) : Color.Transparent;
                prompts.GoodBgColour = prompts.RAGStatusId == 2 ? Color.FromHex(prompts.RAGHexColor) : Color.Transparent;
                prompts.ImprovementBgColour = prompts.RAGStatusId == 3 ? Color.FromHex(prompts.RAGHexColor) : Color.Transparent;
                prompts.InadequateBgColour = prompts.RAGStatusId == 4 ? Color.FromHex(prompts.RAGHexColor) : Color.Transparent;
                prompts.NotApplicableBgColour = prompts.RAGStatusId == 5 ? Color.FromHex(prompts.RAGHexColor) : Color.Transparent;
                prompts.selectRatingBgColour = prompts.RAGStatusId == 6 ? Color.FromHex(prompts.RAGHexColor) : Color.Transparent;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// For each section it fetches the section's stored info and copies its rating colours and
        /// completion percentage onto the matching SectionsList entry.
        /// </summary>
        private async Task LoadSectionsDetails()
        {
            try
            {
                if (SectionsList?.Count > 0)
                {
                    Parallel.ForEach(SectionsList, async section =>
                    {
                        var auditSectionInfo =
                            await GenericAuditService.Instance.GetSectionInfoForAudit(_auditDetails.Id, section.Id);
                        if (auditSectionInfo != null)
                        {
                            // The section is looked up again by Id, and the first match is
                            // updated.
                            var auditSection = SectionsList.FirstOrDefault(x => x.Id == section.Id);
                            if (auditSection != null)
                            {
                                // A null hex value falls back to the same grey used at initial
                                // load, and a missing PercentComplete becomes 0.
                                auditSection.RatingHexColor = auditSectionInfo.RatingHexColor != null ? Color.FromHex(auditSectionInfo.RatingHexColor) : Color.FromHex("#e6e7e8");
                                auditSection.WeightedRatingHexColor = auditSectionInfo.WeightedRatingHexColor != null ? Color.FromHex(auditSectionInfo.WeightedRatingHexColor) : Color.FromHex("#e6e7e8");
                                auditSection.PercentComplete = auditSectionInfo.PercentComplete.GetValueOrDefault();
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
