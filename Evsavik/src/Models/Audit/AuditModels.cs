/*
 * Models for audit folder trees and audit sections that Xamarin.Forms views bind to.
 * AuditFoldersModel is itself a list of SubFoldersModel rows, so a folder can be bound as a group
 * header with its rows, and it also carries a separate SubFolders list of nested folders.
 * AuditSectionModel holds a section's prompt counts, action counts, ratings and scoring flags.
 * Only its two colours and PercentComplete raise change notifications through OnPropertyChanged;
 * the plain auto-properties raise none of their own. SectionImage is worked out from Id on every
 * read.
 */
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// The items held by this list are its SubFoldersModel rows, added through the inherited List
    /// methods; SubFolders is a different collection and is not filled by adding rows.
    /// </summary>
    public class AuditFoldersModel:List<SubFoldersModel>
    {
        public string FolderName { get; set; }
        public List<AuditFoldersModel> SubFolders { get; set; }

        /// <summary>
        /// Only the name is set, so a new folder has no rows and SubFolders stays null until
        /// someone assigns it.
        /// </summary>
        public AuditFoldersModel(string folderName)
        {
            FolderName = folderName;

        }

    }
    /// <summary>
    /// A single row under a folder, holding just the name it was built with.
    /// </summary>
    public class SubFoldersModel
    {
        public string SubFoldername { get; set; }

        public SubFoldersModel(string folderName)
        {
            SubFoldername = folderName;
        }
    }

    /// <summary>
    /// Bound section summary: counts and ratings are plain values set from outside, while the
    /// colours and percentage notify the view when they change.
    /// </summary>
    public class AuditSectionModel : ViewModelBase
    {
        public int Id { get; set; }
        public string LimiterHtml { get; set; }
        public int OrderNumber { get; set; }
        public IEnumerable<AuditPrompt> Prompts { get; set; }
        public IEnumerable<AuditRationaleRelation> RationaleRelations { get; set; }
        public string SectionDescription { get; set; }
        public string SectionMainQuestion { get; set; }
        public string SectionName { get; set; }
        public int? AuditId { get; set; }
        public int? SectionInfo { get; set; }
        public int? MandatoryPromptsTotal { get; set; }
        public int? MandatoryPromptsDone { get; set; }
        public string MandatoryPromptsText { get; set; }
        public int? OptionalPromptsComplete { get; set; }
        public int? OptionalPromptsTotal { get; set; }
        public string OptionalPromptsText { get; set; }
        public int? ActionsTotal { get; set; }
        public int? HighPriorityActions { get; set; }
        public int? MediumPriorityActions { get; set; }
        public int? LowPriorityActions { get; set; }
        public int OutStandingPrompts { get; set; }
        public int GoodPrompts { get; set; }
        public int RequiresImprovementPrompts { get; set; }
        public int InadequatePrompts { get; set; }
        public int NARatings { get; set; }
        public int RatedButNotIncluded { get; set; }
        public bool InadequateRuleApplies { get; set; }
        public bool RIdueToInadequateRuleApplies { get; set; }
        public bool RIRuleApplies { get; set; }
        public bool OutstandingRulesApplies { get; set; }
        public bool? AreaManagerAgreesWithScore { get; set; }
        public string AreaManagerRemarksOnScoring { get; set; }
        public int? PossibleRating { get; set; }
        public int? CurrentRating { get; set; }
        public string RatingName { get; set; }
        public int? WeightedRating { get; set; }
        public string WeightedRatingName { get; set; }
        public int? CalculatedRating { get; set; }
        public string CalculatedRatingName { get; set; }
        public string CalculatedRatingHexColor { get; set; }
        public string AdjustmentExplanation { get; set; }
        /// <summary>
        /// Has no setter and raises no notification, so a view that read it before Id changed keeps
        /// the old image until it reads again.
        /// </summary>
        public string SectionImage
        {
            get => GetSetionImge(Id);
        }

        private Color _ratingHexColor;
        public Color RatingHexColor
        {
            get => _ratingHexColor;
            // The notification fires on every assignment, even when the same colour is assigned
            // again.
            set
            {
                _ratingHexColor = value;
                OnPropertyChanged(nameof(RatingHexColor));
            }
        }
        private Color _weightedRatingHexColor;
        public Color WeightedRatingHexColor
        {
            get => _weightedRatingHexColor;
            set
            {
                _weightedRatingHexColor = value;
                OnPropertyChanged(nameof(WeightedRatingHexColor));
            }
        }
        private int _percentCompleted;
        /// <summary>
        /// The backing field is _percentCompleted; nothing here limits the value to 0 to 100.
        /// </summary>
        public int PercentComplete
        {
            get => _percentCompleted;
            set
            {
                _percentCompleted = value;
                OnPropertyChanged(nameof(PercentComplete));
            }
        }

        /// <summary>
        /// Maps section ids 1 to 5 to fixed image names; any other id, including 0 or a negative
        /// one, gives an empty string. For example, Id 3 gives "caring.png" and Id 6 gives "".
        /// </summary>
        private string GetSetionImge(int sectionId)
        {
            switch (sectionId)
            {
                case 1:
                    return "safe.png";
                case 2:
                    return "effective.png";
                case 3:
                    return "caring.png";
                case 4:
                    return "responsive.png";
                case 5:
                    return "wellLed.png";
                default:
                    return string.Empty;
            }
        }
    }
}
