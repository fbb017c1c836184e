/*
 * Plain data for one room row of a mattress audit and for the audit instance a room audit is saved
 * under. It has no logic, so every value is only what the filling code assigns. Unassigned numbers
 * read 0, AuditDate reads DateTime.MinValue, and strings and lists read null.
 */
using System;
using System.Collections.Generic;
using Evsavik.Common.Enum;
using Evsavik.Dtos;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// A room of a home with its mattress, as listed for a mattress audit, and the details of the
    /// audit instance that a room audit is saved under.
    /// </summary>
    public class RoomDetailsModel
    {
        #region Room
        public int RoomId { get; set; }
        public string RoomGuId { get; set; }
        public int RoomNumber { get; set; }
        public int NumberOfBeds { get; set; }
        public int RoomSetUpId { get; set; }
        public int HomeId { get; set; }
        /// <summary>
        /// Nullable, so besides true and false the room can carry no active state at all; readers
        /// must handle null themselves.
        /// </summary>
        public bool? IsActive { get; set; }
        public int MattressTypeId { get; set; }
        public string MattressName { get; set; }
        public string MattressDescription { get; set; }
        public string MattressAuditStatus { get; set; }
        public string MattressAuditStatusKey { get; set; }
        #endregion

        #region Audit
        public int AuditInstanceId { get; set; }
        public DateTime AuditDate { get; set; }
        public int SelectedAuditType { get; set; }
        /// <summary>
        /// Held next to the int SelectedAuditType; nothing here keeps the two in step.
        /// </summary>
        public AuditType AuditType { get; set; }
        public string AuditTypeShort { get; set; }
        public string OfficeHouseName { get; set; }
        public string OverAllAuditNotes { get; set; }
        public int NoteId { get; set; }
        public string Signature { get; set; }
        public string SignatureName { get; set; }
        /// <summary>
        /// Neither list is created here, so both stay null until assigned.
        /// </summary>
        public List<ActionCategory> ActionCategories { get; set; }
        public List<ActionPriority> ActionPriorities { get; set; }
        #endregion

        #region Visibility
        /// <summary>
        /// Plain properties with no change notification, so a bound view reads them only when it is
        /// bound.
        /// </summary>
        public bool IsEditable { get; set; }
        public bool IsDeleteVisible { get; set; }
        public bool IsContinueVisible { get; set; }
        #endregion
    }
}
