namespace Evsavik.Models.FilePicker
{
    /// <summary>
    /// A file handled by IFilePicker: its name, where it is kept and its bytes.
    /// </summary>
    public class FileData
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] DataArray { get; set; }
    }
}
