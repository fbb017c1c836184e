namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Report status lookup; Order sets the display order of statuses.
    /// </summary>
    public class ExternalReportStatusDto
    {
        /// <summary>
        /// Description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Is Active?
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Order.
        /// </summary>
        public int Order { get; set; }
    }
}
