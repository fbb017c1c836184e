/*
 * Represents an employee row for an sqlite-net table, keyed by the string EmployeeGuid and linked
 * to an audit instance by both its guid and its int id. Besides the person's details, it holds app
 * access and PIN fields, nullable timestamps, and a group of bool selection and validity flags
 * that start false.
 */
using System;
using SQLite;


namespace Evsavik.Dal.Entities.Audits
{
    public class NewEmployeeEntity
    {
        [PrimaryKey]
        public string EmployeeGuid { get; set; }
        /// <summary>
        /// Both the guid and the int id of the audit instance are kept, so a row can be matched to
        /// its instance by either one.
        /// </summary>
        public string AuditInstanceGuid { get; set; }
        public int AuditInstanceId { get; set; }
        public int Id { get; set; }
        public int Department { get; set; }
        public string Title { get; set; }
        public string Division { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Non-nullable, so an unset hire date reads as DateTime.MinValue, while the nullable
        /// BirthDate below reads as null.
        /// </summary>
        public DateTime HireDate { get; set; }
        public string PersonalProfile { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public int Prefix { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string Skype { get; set; }
        public DateTime? BirthDate { get; set; }
        public long? PictureId { get; set; }
        public string Address_Line { get; set; }
        public string Address_City { get; set; }
        public string Address_County { get; set; }
        public string Address_Area { get; set; }
        public string Address_PostCode { get; set; }
        public int? ProbationReasonId { get; set; }
        public int? HomeId { get; set; }
        public string Address_LocalAuthority { get; set; }
        public int? Grade { get; set; }
        public int? Gender { get; set; }
        public int? MaritalStatus { get; set; }
        public string NINumber { get; set; }
        public int? PayMethod { get; set; }
        public decimal? Rate { get; set; }
        public decimal? ContractedHours { get; set; }
        public int? Term { get; set; }
        public int? CRB { get; set; }
        public int? IDType { get; set; }
        public string IDReferenceNo { get; set; }
        public DateTime? IDExpiryDate { get; set; }
        public int? Nationality { get; set; }
        public int? Company { get; set; }
        public int? EmploymentTerms { get; set; }
        public int? IsOnLeave { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// An int rather than a bool, as with EmployeesEntity.LocalIsAdmin, so an unset value is 0.
        /// </summary>
        public int IsAdmin { get; set; }
        public int? MinisterId { get; set; }
        /// <summary>
        /// These bools are false when not set, while IsPinUptoDate is nullable and starts null.
        /// </summary>
        public bool MobileAppAccess { get; set; }
        public bool IsPinRequired { get; set; }
        public string PINNumber { get; set; }
        public bool? IsPinUptoDate { get; set; }
        public bool CQCRegistration { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Nullable timestamps, so null stands for a time that was never recorded.
        /// </summary>
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
        public DateTime? HmRegisteredDate { get; set; }
        public int? TotalEmployees { get; set; }
        public string HomeName { get; set; }
        public int? CourseId { get; set; }
        public string GradeTextual { get; set; }
        public string TrainingCourseName { get; set; }
        public int? RegionId { get; set; }
        /// <summary>
        /// Non-nullable, so a new object starts with 0 until it is assigned.
        /// </summary>
        public int UpdateFlag { get; set; }

        /// <summary>
        /// The initializers repeat the bool default, so each flag starts false on an object built
        /// in code. As ordinary public properties, sqlite-net also maps them to columns like the
        /// fields above.
        /// </summary>
        public bool IsUnderEmployeeSelected { get; set; } = false;
        public bool IsCloseEmployeeSelected { get; set; } = false;
        public bool IsUnderOrCloseEmployeeSelected { get; set; } = false;
        public bool IsInvestigationTabUserSelected { get; set; } = false;
        public bool IsSelected { get; set; } = false;
        /// <summary>
        /// A single string identifier kept beside the numeric Id and the EmployeeGuid key.
        /// </summary>
        public string EmployeeIdentifier { get; set; }
        public bool IsEmployeeValid { get; set; } = false;
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public string RoleName { get; set; }
        public bool IsUserValid { get; set; } = false;
        /// <summary>
        /// A single string column, even though the name refers to several grade ids.
        /// </summary>
        public string EmployeeGradeIdsString { get; set; }
    }
}
