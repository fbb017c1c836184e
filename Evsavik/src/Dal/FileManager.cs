/*
 * Downloads report PDFs through two API wrappers and writes them, along with attachment bytes,
 * into local app storage. Each download method builds a file name from the report id, gets a
 * MemoryStream from its wrapper and passes it to SaveFileAsync. SaveFileAsync replaces any
 * existing file of that name in the documents folder, which the static constructor looks up once.
 * Attachments take another route: their folder comes from a dependency-service lookup, and how the
 * bytes are written depends on the platform. GetFilePathFromRoot builds the same path that
 * SaveFileAsync writes to, so a saved PDF can be found again by its name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Evsavik.Interfaces;
using Xamarin.Forms;
using System.Net.Http;
using Evsavik.Common.ApiWrappers;
using Evsavik.Helpers;

namespace Evsavik.Dal
{
    public static class FileManager
    {
        private static readonly string LocalFolder;

        static FileManager()
        {
            LocalFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public static async Task DownloadDocumentsAsync(int reportId)
        {
            // Ids of zero or below are skipped without notice: no request is made, no file is
            // written, and the caller gets no sign of it.
            if (reportId <= 0)
                return;

            // Example: report 42 is saved as 42.pdf, so a later download of the same report
            // overwrites the earlier file.
            var filename = reportId + ".pdf";

            var outputStream = await ApiWrapperForHomeVisit.DownloadFilePdf($"api/ManagerHomeVisitReport/GeneratePDFPreviewById?SMRId={reportId}&reportId={null}&actionsForReportOnly={false}");
            await SaveFileAsync(filename, outputStream);
        }

        public static async Task SaveFileAsync(string fileName, MemoryStream inputStream)
        {
            var fileFullPath = Path.Combine(LocalFolder, fileName);
            // The delete is needed because File.OpenWrite does not truncate. Without it, a shorter
            // PDF written over a longer one would leave the old file's trailing bytes behind.
            if (File.Exists(fileFullPath))
            {
                File.Delete(fileFullPath);
            }

            using (var outFileStream = File.OpenWrite(fileFullPath))
            {
                // The stream is rewound because CopyToAsync copies only from the current position,
                // and a stream that was just filled may still sit at its end.
                if (inputStream.CanSeek)
                    inputStream.Position = 0;

                await inputStream.CopyToAsync(outFileStream);
            }
        }
        public static async Task<string> DowloadAttachmentToLocal(string fileName, byte[] byteArray,string DataString =null)
        {
            try
            {
                // Attachments go to the path reported by the SQLite service rather than to
                // LocalFolder, so GetFilePathFromRoot does not point at them.
                var path = DependencyService.Get<ISqLite>().GetLocalPath();
                var fullpath = Path.Combine(path, fileName);
                // On Android the file picker service writes byteArray, and the path it returns
                // becomes the result. On other platforms byteArray is ignored and DataString must
                // hold base64 text.
                if(Device.RuntimePlatform == Device.Android)
                    fullpath = await Xamarin.Forms.DependencyService.Get<IFilePicker>().WriteBytesToFile(byteArray, fullpath, null);
                else
                {
                    await Task.Run(() => File.WriteAllBytes(fullpath, Convert.FromBase64String(DataString)));
                }          
                return fullpath;
            }
            catch (global::System.Exception ex)
            {
                // Any failure, including a null or non-base64 DataString, is logged and returned
                // as a null path instead of being thrown.
                LoggingManager.Error(ex);
                return null;
            }
     
        }
        public static string GetFilePathFromRoot(string fileName)
        {
            return Path.Combine(LocalFolder, fileName);
        }

        public static async Task DownloadAuditPdfDocumentsAsync(int reportId,bool onliActions,string uniqueString)
        {
            if (reportId <= 0)
                return;

            // Example: id 7, uniqueString "abc" and onliActions true give 7-abcTrue.pdf, so the
            // actions-only and full versions of one audit are stored as separate files.
            var filename = reportId + "-"+ uniqueString + onliActions.ToString()+ ".pdf";

            var outputStream = await ApiWrapperForAuditApp.DownloadFile($"api/GenericAudit/GetPdf?instanceId={reportId}&download=false&onlyRelatedActions={onliActions}");
            await SaveFileAsync(filename, outputStream);
        }
    }
}
