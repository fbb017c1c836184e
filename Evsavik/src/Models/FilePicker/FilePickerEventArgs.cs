/*
 * Event data for a picked file. Each longer constructor first runs the shorter one, so the bytes
 * are always set and the name and path are added only when passed.
 */
using System;

namespace Evsavik.Models.FilePicker
{
    public class FilePickerEventArgs : EventArgs
    {
        public FilePickerEventArgs(byte[] fileByte)
        {
            FileByte = fileByte;
        }

        public FilePickerEventArgs(byte[] fileByte, string fileName) : this(fileByte)
        {
            FileName = fileName;
        }

        public FilePickerEventArgs(byte[] fileByte, string fileName, string filePath) : this(fileByte, fileName)
        {
            FilePath = filePath;
        }

        public byte[] FileByte { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
