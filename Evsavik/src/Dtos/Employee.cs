/*
 * Flat data holder for an employee that mixes personal, address, employment, mobile-access and
 * account fields with list, selection and validation values. No field is derived from another
 * here, so callers must keep paired values consistent, such as FullName with the name parts or
 * EmployeeGradeIds with EmployeeGradeIdsString. There is no constructor, so every list starts
 * null.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class Employee
    {
        public int Id { get; set; }

        public int Department { get; set; }
        public string Title { get; set; }
        public string Division { get; set; }

        public int Status { get; set; }
       
        /// <summary>
        /// This is non-nullable, so an unset hire date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime HireDate { get; set; }

        public string PersonalProfile { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Stored apart from FirstName and LastName; nothing here builds it from them.
        /// </summary>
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
        
        /// <summary>
        /// HomeId and HomeName are independent, so setting one does not update the other.
        /// </summary>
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

        /// <summary>
        /// An int rather than a bool, so it can be null or hold values other than zero and one.
        /// </summary>
        public int? IsOnLeave { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// A non-nullable int that defaults to 0 when unset.
        /// </summary>
        public int IsAdmin { get; set; }

        public int? MinisterId { get; set; }

        public bool MobileAppAccess { get; set; }

        public bool IsPinRequired { get; set; }

        public string PINNumber { get; set; }

        public bool? IsPinUptoDate { get; set; }

        public bool CQCRegistration { get; set; }

        public string Comments { get; set; }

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
        /// EmployeeGradeIds and RemovedCourseIds are not initialised and stay null until assigned,
        /// so callers must check them before enumerating.
        /// </summary>
        public List<int> EmployeeGradeIds { get; set; }

        public List<int> RemovedCourseIds { get; set; }

        public int UpdateFlag { get; set; }

        public List<EmployeeStatusOverview> EmployeeStatuses { get; set; }

        public bool IsUnderEmployeeSelected { get; set; }

        public bool IsCloseEmployeeSelected { get; set; }

        public bool IsUnderOrCloseEmployeeSelected { get; set; }

        public bool IsInvestigationTabUserSelected { get; set; }

        public bool IsSelected { get; set; }

        public string EmployeeIdentifier { get; set; }
        /// <summary>
        /// Null until set; IsEmployeeValid and IsUserValid are separate flags that nothing in this
        /// class computes from it.
        /// </summary>
        public List<string> Messages { get; set; }

        public bool IsEmployeeValid { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        public string RoleName { get; set; }

        public bool IsUserValid { get; set; }

        /// <summary>
        /// Text form of the grade ids kept next to EmployeeGradeIds; this class does not convert
        /// between the two.
        /// </summary>
        public string EmployeeGradeIdsString { get; set; }

    }
}
