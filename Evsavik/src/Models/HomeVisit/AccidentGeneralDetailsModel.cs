/*
 * Plain data for one accident's general details. Most links come as a virtual object paired with a
 * nullable id, for example Area with AreaId; nothing here keeps the pair matched.
 */
using Evsavik.Dtos;
using System;
using System.Collections.Generic;

namespace Evsavik.Models.HomeVisit
{
    public class AccidentGeneralDetailsModel
    {
        public virtual IEnumerable<AccidentAction> AccidentActions { get; set; }

        /// <summary>
        /// Created and published dates are held as strings here and again as DateCreated and
        /// DatePublished; the two forms are set separately.
        /// </summary>
        public string AccidentCreatedDate { get; set; }
        public string AccidentPublishedDate { get; set; }
        public int? AccidentTypeId { get; set; }
        public virtual RoomType Area { get; set; }
        public int? AreaId { get; set; }
        public bool? Closed { get; set; }
        public DateTime? ClosedDate { get; set; }
        public string CreatedBy { get; set; }
        public virtual Employee Creator { get; set; }
        public int? CreatorId { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public DateTime? DatePublished { get; set; }
        public virtual Home Home { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        public int Id { get; set; }
        public bool? IsActive { get; set; }
        public bool? KinInformed { get; set; }
        /// <summary>
        /// Non-nullable, unlike the other dates, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastUpdated { get; set; }
        public virtual Employee LastUpdatedBy { get; set; }
        public int? LastUpdatedById { get; set; }
        public virtual AccidentLocation Location { get; set; }
        public int? LocationId { get; set; }
        public string LogNo { get; set; }
        public string PersonInvolvedName { get; set; }
        public virtual PersonType PersonType { get; set; }
        public int? PersonTypeId { get; set; }
        public string RoomNumber { get; set; }
        public virtual Shift Shift { get; set; }
        public int? ShiftId { get; set; }
        /// <summary>
        /// Kept as a string apart from Date; nothing here joins them.
        /// </summary>
        public string Time { get; set; }

    }
}
