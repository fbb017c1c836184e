/*
 * Carries one accident log entry related to an audit, holding both the raw foreign-key ids and the
 * objects they refer to. Nearly every field is nullable, so a missing id, date or flag must be
 * read as unknown rather than as zero or false.
 */
using System;
using System.Collections.Generic;


namespace Evsavik.Dtos.Audits
{
    public  class RelatedAccidentsDto
    {       
        public int Id { get; set; }
        public string LogNo { get; set; }     
        public int? HomeId { get; set; }     
        public DateTime? Date { get; set; }
        /// <summary>
        /// Time is stored as text apart from Date, and nothing in this class combines or checks the
        /// two.
        /// </summary>
        public string Time { get; set; }
        public int? ShiftId { get; set; }
        public int? AreaId { get; set; }
        public int? LocationId { get; set; }
        public int? PersonTypeId { get; set; }        
        public string PersonInvolvedName { get; set; }       
        public string RoomNumber { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public bool? KinInformed { get; set; }
        public int? CreatorId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DatePublished { get; set; }
        public DateTime? LastUpdated { get; set; }
        public int? LastUpdatedById { get; set; }
        public bool? IsActive { get; set; }
        public int? AccidentTypeId { get; set; }
        public bool? Closed { get; set; }
        public DateTime? ClosedDate { get; set; }
        /// <summary>
        /// Each navigation property pairs with an id above it: Home with HomeId, Area with AreaId,
        /// Creator with CreatorId, and so on. Nothing here keeps the pair in step, so one may be
        /// set while the other is null.
        /// </summary>
        public virtual Home Home { get; set; }
        public virtual Shift Shift { get; set; }
        public virtual RoomType Area { get; set; }
        public virtual AccidentLocation Location { get; set; }
        public virtual PersonType PersonType { get; set; }
        public virtual Employee Creator { get; set; }
        public virtual Employee LastUpdatedBy { get; set; }
        public virtual IEnumerable<AccidentAction> AccidentActions { get; set; }
    }
}
