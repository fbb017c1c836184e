using System;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Generic audit instance question instance file.
    /// </summary>
    public class GAQuestionInstanceFileDto
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Question instance identifier.
        /// </summary>
        public int QuestionInstanceId { get; set; }

        /// <summary>
        /// File name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// File location.
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// Comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Uploaded employee identifier.
        /// </summary>
        public int UploadedEmployeeId { get; set; }

        /// <summary>
        /// Employee.
        /// </summary>
        public virtual Employee Employee { get; set; }

        /// <summary>
        /// Uploaded date and time.
        /// </summary>
        public DateTime UploadedDateTime { get; set; }

        /// <summary>
        /// Length.
        /// </summary>
        public long? Length { get; set; }

        /// <summary>
        /// Content type.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Is active?
        /// </summary>
        public bool IsActive { get; set; }
    }
}
