/*
 * Describes one employee row for an sqlite-net table, where each public property becomes a column
 * and Guid is the primary key. Every field carries a Local prefix. Most of the fields match
 * NewEmployeeEntity's fields without that prefix, but this class lacks that class's access, PIN,
 * timestamp and selection fields.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class EmployeesEntity
    {
        /// <summary>
        /// The key is a string, so several rows may share one LocalId value. With sqlite-net, a
        /// plain insert of a second row with the same Guid fails, while InsertOrReplace overwrites
        /// the existing row.
        /// </summary>
        [PrimaryKey]
        public string Guid { get; set; }
        /// <summary>
        /// Nullable, unlike LocalDepartment and LocalStatus below, so a row can exist whose numeric
        /// id is still NULL.
        /// </summary>
        public int? LocalId { get; set; }
        public int LocalDepartment { get; set; }
        public string LocalTitle { get; set; }
        public int LocalStatus { get; set; }
        /// <summary>
        /// Not nullable, so an unset hire date reads as DateTime.MinValue rather than null, unlike
        /// the nullable LocalBirthDate.
        /// </summary>
        public DateTime LocalHireDate { get; set; }
        public string LocalPersonalProfile { get; set; }
        public string LocalFirstName { get; set; }
        public string LocalLastName { get; set; }
        public string LocalFullName { get; set; }
        public int LocalPrefix { get; set; }
        public string LocalHomePhone { get; set; }
        public string LocalMobilePhone { get; set; }
        public string LocalEmail { get; set; }
        public string LocalSkype { get; set; }
        public DateTime? LocalBirthDate { get; set; }
        public long? LocalPictureId { get; set; }
        public string LocalAddress_Line { get; set; }
        public string LocalAddress_City { get; set; }
        public string LocalAddress_County { get; set; }
        public string LocalAddress_Area { get; set; }
        public string LocalAddress_PostCode { get; set; }
        public int? LocalProbationReasonId { get; set; }
        public int? LocalHomeId { get; set; }
        public string LocalAddress_LocalAuthority { get; set; }
        public int? LocalGrade { get; set; }
        public int? LocalGender { get; set; }
        public int? LocalMaritalStatus { get; set; }
        public string LocalNINumber { get; set; }
        public int? LocalPayMethod { get; set; }
        public decimal? LocalRate { get; set; }
        public decimal? LocalContractedHours { get; set; }
        public int? LocalTerm { get; set; }
        public int? LocalCRB { get; set; }
        public int? LocalIDType { get; set; }
        public string LocalIDReferenceNo { get; set; }
        public DateTime? LocalIDExpiryDate { get; set; }
        public int? LocalNationality { get; set; }
        public int? LocalCompany { get; set; }
        public int? LocalEmploymentTerms { get; set; }
        public int? LocalIsOnLeave { get; set; }
        public string LocalUserId { get; set; }
        /// <summary>
        /// Held as a plain int rather than bool or int?, so an unset value is 0 and cannot be told
        /// apart from a stored 0.
        /// </summary>
        public int LocalIsAdmin { get; set; }
        public int? LocalMinisterId { get; set; }
        public int? LocalTotalEmployees { get; set; }
        public string LocalHomeName { get; set; }
        public int? LocalCourseId { get; set; }
        public string LocalGradeTextual { get; set; }
        public string LocalTrainingCourseName { get; set; }
        /// <summary>
        /// Non-nullable, so an entity built in code starts with 0 here until it is assigned.
        /// </summary>
        public int LocalUpdateFlag { get; set; }
    }
}
