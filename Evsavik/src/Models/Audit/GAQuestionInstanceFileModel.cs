/*
 * Holds one file attached to a question instance: its name, Uri and comment, who uploaded it and
 * when, its size, content type, active flag and an image string, with no behaviour of its own.
 */
using Evsavik.Dtos;
using System;

namespace Evsavik.Models.Audit
{
    public class GAQuestionInstanceFileModel
    {
        public int Id { get; set; }
        public int QuestionInstanceId { get; set; }
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Comment { get; set; }
        public int UploadedEmployeeId { get; set; }
        public virtual Employee Employee { get; set; }
        public DateTime UploadedDateTime { get; set; }
        /// <summary>
        /// Nullable, so an unknown size can stay null instead of reading as 0.
        /// </summary>
        public long? Length { get; set; }
        public string ContentType { get; set; }
        public bool IsActive { get; set; }
        public string UploadedEmployeeName { get; set; }
        public string ImageString { get; set; }
    }
}
