namespace Evsavik.Dtos.Common
{
    /// <summary>
    /// Reply of the client lookup: result holds the company address, or the unknown-client text.
    /// </summary>
    public class ClientUrlResultDto
    {
        public string result { get; set; }
    }
}
