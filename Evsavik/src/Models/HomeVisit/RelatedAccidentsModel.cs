/*
 * Plain data for one related accident, with no logic: its ids and flags, display strings for dates
 * and times, and the related DTO objects.
 */
using System;
using System.Collections.Generic;
using Evsavik.Dtos;

namespace Evsavik.Models.HomeVisit
{
    /// <summary>
    /// An accident related to an action, as listed on the action's page. Date and DatePublished
    /// are display text, and the created and published labels are formatted separately.
    /// </summary>
    public class RelatedAccidentsModel
    {
        #region Properties
        public int Id { get; set; }
        public string LogNo { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        /// <summary>
        /// Date and Time are strings, while DateOfBirth, DateCreated, LastUpdated and ClosedDate
        /// below are nullable DateTime values; nothing here converts between them.
        /// </summary>
        public string Date { get; set; }
        public string Time { get; set; }
        public int? ShiftId { get; set; }
        public int? AreaId { get; set; }
        public int? LocationId { get; set; }
        public int? PersonTypeId { get; set; }
        public string PersonInvolvedName { get; set; }
        public string RoomNumber { get; set; }
        public DateTime? DateOfBirth { get; set; }
        /// <summary>
        /// Nullable flags, so each can be true, false or null when no value was given.
        /// </summary>
        public bool? KinInformed { get; set; }
        public int? CreatorId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? DateCreated { get; set; }
        public string DatePublished { get; set; }
        public string AccidentCreatedDate { get; set; }
        public string AccidentPublishedDate { get; set; }
        public DateTime? LastUpdated { get; set; }
        public int? LastUpdatedById { get; set; }
        public bool? IsActive { get; set; }
        public int? AccidentTypeId { get; set; }
        public bool? Closed { get; set; }
        public DateTime? ClosedDate { get; set; }
        /// <summary>
        /// Related objects are not loaded here; each stays null until assigned, independent of its
        /// matching id such as HomeId or ShiftId.
        /// </summary>
        public Home Home { get; set; }
        public Shift Shift { get; set; }
        public RoomType Area { get; set; }
        public AccidentLocation Location { get; set; }
        public PersonType PersonType { get; set; }
        public Employee Creator { get; set; }
        public Employee LastUpdatedBy { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so readers can only enumerate it, and a deferred query assigned
        /// here runs again on each pass.
        /// </summary>
        public IEnumerable<AccidentAction> AccidentActions { get; set; }
        #endregion
    }
}
