namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// External auditor lookup entry; inactive entries stay in the data with IsActive false.
    /// </summary>
    public class ExternalAuditorDto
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
        /// Is Active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name { get; set; }
    }
}
