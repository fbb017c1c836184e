/*
 * Plain data for one timeline row, with no logic. Besides the copied entry fields it keeps
 * preformatted date and time strings, three flags that pick the row's layout, and a Color for the
 * risk level. Nothing raises change notifications, so a bound row shows the values present when it
 * is bound.
 */
using System;
using Xamarin.Forms;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// One entry of an audit's timeline. The entry fields are copied from the timeline DTO; the
    /// date and time texts are preformatted, and the three visibility flags choose the comment,
    /// risk or details layout of the row.
    /// </summary>
    public class TimeLineModel
    {
        #region Entry
        public int Id { get; set; }
        public int EntryId { get; set; }
        public int EntryTypeId { get; set; }
        public string EntryTypeDescription { get; set; }
        public string EntryDescription { get; set; }
        /// <summary>
        /// Nullable ids, so an entry can leave any of them unset as null instead of 0; readers must
        /// check each before use.
        /// </summary>
        public int? AuditInstanceId { get; set; }
        public int? QuestionInstanceId { get; set; }
        public int? ActionId { get; set; }
        public string ActionTitle { get; set; }
        public string ActionName { get; set; }
        public int? CommentId { get; set; }
        public string CommentTitle { get; set; }
        public string Comment { get; set; }
        public string CommentedBy { get; set; }
        public string TimeLineComment { get; set; }
        public int? RiskId { get; set; }
        public string RiskTitle { get; set; }
        public string RiskDescription { get; set; }
        public int? RiskCategoryId { get; set; }
        public string RiskCategory { get; set; }
        public string RiskCategoryDescription { get; set; }
        public string RiskLevel { get; set; }
        public string RiskFactorDescription { get; set; }
        public int? RiskLikehoodId { get; set; }
        public string RiskLikehoodDescription { get; set; }
        /// <summary>
        /// Numeric severity, held apart from RiskSeverityDescription and the Severity string below;
        /// nothing here derives one from another.
        /// </summary>
        public int? RiskSeverity { get; set; }
        public string RiskSeverityDescription { get; set; }
        public string RiskCreatedBy { get; set; }
        public string Factor { get; set; }
        public string Severity { get; set; }
        public string Likelihood { get; set; }
        public string Impacts { get; set; }
        public int? StateId { get; set; }
        public string StateName { get; set; }
        public int? TabId { get; set; }
        public string TabName { get; set; }
        /// <summary>
        /// Unlike the nullable ids above, UserId is a plain int and reads 0 when never set.
        /// </summary>
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string HeadingDetails { get; set; }
        public string DetailsMessage { get; set; }
        public string DetailCreatedBy { get; set; }
        #endregion

        #region Time
        /// <summary>
        /// The one DateTime of the entry; the time strings below are separate values, so changing
        /// this does not reformat them.
        /// </summary>
        public DateTime TimeOfEntry { get; set; }
        /// <summary>
        /// How long ago the entry was made, as display text.
        /// </summary>
        public string TimeOffset { get; set; }
        public string DateOfComment { get; set; }
        public string TimeOfComment { get; set; }
        public string RiskCreatedDate { get; set; }
        public string RiskCreatedTime { get; set; }
        public string TimeOfCreation { get; set; }
        public string CreatedOn { get; set; }
        #endregion

        #region Visibility
        /// <summary>
        /// Independent flags: nothing here stops more than one of them being true, so the filling
        /// code must set each one.
        /// </summary>
        public bool CommentVisibility { get; set; }
        public bool RiskVisibility { get; set; }
        public bool RemainingDetailsVisibility { get; set; }
        /// <summary>
        /// A Xamarin.Forms Color rather than colour text, so it can bind straight to a Color-typed
        /// background property.
        /// </summary>
        public Color RiskLevelBackgroundColor { get; set; }
        #endregion
    }
}
