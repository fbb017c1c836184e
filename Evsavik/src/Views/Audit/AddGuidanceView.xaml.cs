/*
 * Lets an auditor attach photos or documents to one audit question, delete them, and download
 * them, acting as the code-behind for a page bound to an AddGuidanceViewModel. Each handler
 * follows the same pattern: check connectivity or permissions, set the view model's BusyCounter to
 * 1, call either the server service or the local store, tell the user the outcome, refresh the
 * view model, and reset BusyCounter to 0 on both the success and the catch paths. Uploads go to
 * the server only when the device is online and the question belongs to an audit with a non-zero
 * AuditInstanceId; otherwise they are queued locally. Downloads take a different route on Android
 * than on other platforms.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Audit;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddGuidanceView : ContentPage
    {
        /// <summary>
        /// Bound as the page's BindingContext; every handler drives the busy indicator and list
        /// refreshes through it.
        /// </summary>
        private AddGuidanceViewModel _addGuidanceViewModel;
        /// <summary>
        /// Supplies the ids that tie each upload or delete to a question (QuestionInstanceId,
        /// QuestionInstanceGuid, AuditInstanceId) and the IsEditEnable flag that gates deletion.
        /// </summary>
        private QuestionModel _currentQuestion;
        /// <summary>
        /// Holds the last picked document; it is overwritten on each document pick and is not used
        /// by the photo path.
        /// </summary>
        private AuditFileDetailsDto _auditFileDetails;
        readonly IDownloader downloader;

        /// <summary>
        /// Everything runs inside one try block, so an exception is logged rather than thrown, and
        /// fields assigned after the failing line keep their defaults.
        /// </summary>
        public AddGuidanceView(QuestionModel currentQuestion, bool isFromSubquestions = false)
        {
            try
            {
                LoggingManager.Enter("AddGuidanceView-Constructor");
                InitializeComponent();
                downloader = DependencyService.Get<IDownloader>();
                // Save results raised by the platform downloader are reported to the user through
                // OnFileDownloaded.
                downloader.OnFileDownloaded += OnFileDownloaded;
                NavigationPage.SetBackButtonTitle(this, "Back");
                _currentQuestion = currentQuestion;
                _addGuidanceViewModel = new AddGuidanceViewModel(currentQuestion, isFromSubquestions);
                BindingContext = _addGuidanceViewModel;
                LoggingManager.Exit("AddGuidanceView-Constructor");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Only reports the outcome; whether the file was saved is decided by the downloader that
        /// raises the event.
        /// </summary>
        private async void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                await Helper.InformUser("File Saved Successfully");
            }
            else
            {
                await Helper.InformUser("Error occurred while downloading file");
            }
        }

        /// <summary>
        /// Checks run in order: offline blocks the delete, then it proceeds only for an editable
        /// question whose attachment has a non-zero Id, and only after the user confirms. An
        /// attachment with Id 0, or a context that is not a GAQuestionInstanceFileModel, gets the
        /// "cannot delete" message.
        /// </summary>
        private async void DeleteAttachmentClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("DeleteAttachmentClicked");
                var selectedFileDetails = ((MenuItem)sender).BindingContext as GAQuestionInstanceFileModel;
                // A null selection skips this offline check and falls through to the "cannot
                // delete" branch below.
                if (selectedFileDetails != null && !NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot delete attachments without internet");
                    ((ListView)sender).SelectedItem = null;
                    return;
                }
                _addGuidanceViewModel.BusyCounter = 1;
                if (selectedFileDetails != null && selectedFileDetails.Id != 0 && _currentQuestion.IsEditEnable)
                {
                    if (await Helper.AskUserYesOrNo("Delete File", "Do you want to delete the selected file?"))
                    {
                        await GenericAuditService.Instance.DeleteFileForSelectedQuestion(selectedFileDetails.Id);
                    }
                }
                else
                {
                    await Helper.InformUser("You cannot delete attachments");
                }
                // The list is reloaded even when the user declined or deletion was refused, so the
                // view always reflects the server's state after the action.
                await _addGuidanceViewModel.LoadAttachments();
                LoggingManager.Exit("DeleteAttachmentClicked");
                _addGuidanceViewModel.BusyCounter = 0;
            }
            catch (Exception exception)
            {
                _addGuidanceViewModel.BusyCounter = 0;
                LoggingManager.Error(exception);
                await Helper.InformUser(exception.Message);
            }
        }

        /// <summary>
        /// Adds an attachment from the camera or the file picker. Photos and documents go to local
        /// storage when offline or when the audit has no server Id yet (AuditInstanceId 0).
        /// </summary>
        private async void MenuItem_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // The closed-schedule check comes before the action sheet, so no picker opens when
                // the audit cannot be conducted.
                if (!ApplicationContext.CurrentGenericAuditsModel.CanConduct)
                {
                    await Helper.InformUser("You cannot add attachments to a question when the schedule is closed.");
                    return;
                }

                // DisplayActionSheet returns the text of the tapped button, so "Cancel" or a
                // dismissal (null) matches neither branch and nothing happens.
                var action = await Application.Current.MainPage.DisplayActionSheet(null, "Cancel", null, "Add Photo", "Add Document");

                if (action == "Add Photo")
                {
                    // Initialize has to complete before the availability flags and TakePhotoAsync
                    // are read.
                    await CrossMedia.Current.Initialize();

                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await Helper.InformUser("No camera available");
                        _addGuidanceViewModel.BusyCounter = 0;
                        return;
                    }

                    // Resolves to null when the user backs out of the camera; that case is handled
                    // right after the busy flag is set.
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        DefaultCamera = CameraDevice.Rear,
                        PhotoSize = PhotoSize.Custom,
                        CustomPhotoSize = 90,
                        CompressionQuality = 92,
                        SaveToAlbum = true
                    });

                    // The busy flag is set only after the camera returns, so the indicator does
                    // not cover the camera screen.
                    _addGuidanceViewModel.BusyCounter = 1;
                    if (file == null)
                    {
                        _addGuidanceViewModel.BusyCounter = 0;
                        return;
                    }
                    var fileBytes = DependencyService.Get<IFileSystemHelper>().ReadAllBytes(file.Path);
                    var fileName = Path.GetFileName(file.Path);
                    var fileExtension = Path.GetExtension(file.Path);
                    var dto = new AuditFileDetailsDto
                    {
                        FileStream = fileBytes,
                        FileName = fileName,
                        QuestionInstanceId = _currentQuestion.QuestionInstanceId,
                        FileType = fileExtension
                    };
                    var response = string.Empty;
                    // For example, online with AuditInstanceId 0 saves locally, because the server
                    // has no audit to attach the file to; online with AuditInstanceId 42 uploads.
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus() || _currentQuestion.AuditInstanceId == 0)
                    {
                        response = await GenericAuditLocalServices.Instance.SaveAttachmentsToLocal(dto, _currentQuestion.QuestionInstanceGuid);
                    }
                    else
                    {
                        response = await GenericAuditService.Instance.UploadAttachmentForSelectedQuestion(dto);
                    }
                    // Only null counts as failure, so an empty response string is reported as a
                    // successful upload.
                    if (response != null)
                    {
                        await Helper.InformUser("Image Uploaded Successfully");
                        // Connectivity is checked again: after a local save made while online
                        // (AuditInstanceId 0), the view model reloads instead of showing the sync
                        // message.
                        if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            await Helper.InformUser("You can see the uploaded attachments after the synchronization of the audit");
                        }
                        else
                        {
                            await _addGuidanceViewModel.InitializeData();
                        }
                    }
                    else
                    {
                        await Helper.InformUser("Something went wrong");
                    }
                    _addGuidanceViewModel.BusyCounter = 0;
                }
                else if (action == "Add Document")
                {
                    // Errors in the document path are caught here, so the outer catch only sees
                    // failures from the schedule check, the action sheet or the photo path.
                    try
                    {
                        LoggingManager.Enter("AddFileClicked");

                        var result = await FilePicker.PickAsync();

                        // Returning before BusyCounter is set means a cancelled picker leaves
                        // nothing to reset.
                        if (result == null)
                        {
                            return;
                        }
                        _addGuidanceViewModel.BusyCounter = 1;

                        if (result != null)
                        {
                            byte[] dataArray = null;

                            // The whole file is buffered into a byte array because the DTO carries
                            // content as bytes; the memory stream is disposed when this block
                            // ends.
                            using var memoryStream = new MemoryStream();
                            (await result.OpenReadAsync()).CopyTo(memoryStream);
                            dataArray = memoryStream.ToArray();

                            var filePath = result.FullPath;
                            var fileName = Path.GetFileName(filePath);
                            var fileExtension = Path.GetExtension(filePath);
                            _auditFileDetails = new AuditFileDetailsDto
                            {
                                FileStream = dataArray,
                                FileName = fileName,
                                QuestionInstanceId = _currentQuestion.QuestionInstanceId,
                                FileType = fileExtension
                            };
                            // The picked file's name stays visible while the upload or local save
                            // runs and is cleared once it finishes.
                            _addGuidanceViewModel.FileName = _auditFileDetails.FileName;
                            _addGuidanceViewModel.FileNameVisibility = true;
                            // This is the exact inverse of the photo path's local-save condition,
                            // so both paths route files the same way.
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _currentQuestion.AuditInstanceId != 0)
                            {
                                // As in the photo path, only a null response counts as failure.
                                var uploadResponse = await GenericAuditService.Instance.UploadAttachmentForSelectedQuestion(_auditFileDetails);
                                if (uploadResponse != null)
                                {
                                    await Helper.InformUser("File uploaded successfully");
                                }
                                else
                                {
                                    await Helper.InformUser("Something went wrong");
                                }
                            }
                            else
                            {
                                // The local save's return value is not checked, so the sync
                                // message is shown whatever that call returns.
                                await GenericAuditLocalServices.Instance.SaveAttachmentsToLocal(_auditFileDetails, _currentQuestion.QuestionInstanceGuid);
                                await Helper.InformUser("You can see the uploaded attachments after the synchronization of the audit");
                            }
                            _addGuidanceViewModel.FileName = string.Empty;
                            _addGuidanceViewModel.FileNameVisibility = false;
                            // The view model reloads after both the server and the local branch,
                            // unlike the photo path, which reloads only when online.
                            await _addGuidanceViewModel.InitializeData();
                        }
                        _addGuidanceViewModel.BusyCounter = 0;
                        LoggingManager.Exit("AddFileClicked");
                    }
                    catch (Exception exception)
                    {
                        _addGuidanceViewModel.BusyCounter = 0;
                        LoggingManager.Error(exception);
                        await Helper.InformUser(exception.Message);
                    }
                }
            }
            catch (Exception exception)
            {
                _addGuidanceViewModel.BusyCounter = 0;
                LoggingManager.Error(exception);
                await Helper.InformUser(exception.Message);
            }
        }

        /// <summary>
        /// Works as the list's ItemSelected handler. Clearing SelectedItem at the end raises the
        /// event again with a null item, and that call passes the null checks without doing
        /// anything except toggling BusyCounter.
        /// </summary>
        private async void OnImageTapped(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedFile = e.SelectedItem as GAQuestionInstanceFileModel;
                if (selectedFile != null && !NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot download attachments without internet");
                    ((ListView)sender).SelectedItem = null;
                    return;
                }
                _addGuidanceViewModel.BusyCounter = 1;
                if (selectedFile != null)
                {
                    // A download needs both the stored file name and a server-side
                    // QuestionInstanceId; without either the server cannot be queried.
                    if (!string.IsNullOrWhiteSpace(selectedFile?.Name) && selectedFile.QuestionInstanceId != 0)
                    {
                        // On Android the file bytes are fetched and written by FileManager. Other
                        // platforms get a URL instead, which is passed to FileManager with null
                        // bytes.
                        if (Device.RuntimePlatform == "Android")
                        {
                            var fileBytes = await GenericAuditService.Instance.GetAttachmentUrlFromServer(selectedFile.Name, selectedFile.QuestionInstanceId);
                            if (fileBytes != null && fileBytes.Length > 0)
                            {
                                var isDownloaded = await FileManager.DowloadAttachmentToLocal(selectedFile?.Name, fileBytes);
                                // FileManager signals failure with a null, empty or whitespace
                                // string; any other value counts as a successful download.
                                if (string.IsNullOrWhiteSpace(isDownloaded))
                                {
                                    await Helper.InformUser("Something went wrong, please verify app storage permissions");
                                }
                                else
                                    await Helper.InformUser("File downloaded successfully");
                            }
                            else
                            {
                                await Helper.InformUser("Something went wrong");
                            }
                        }
                        else
                        {
                            var fileUrl = await GenericAuditService.Instance.GetAttachmentUrlFromServerForiOS(selectedFile.Name, selectedFile.QuestionInstanceId);
                            if (fileUrl != null && fileUrl.Length > 0)
                            {
                                var isDownloaded = await FileManager.DowloadAttachmentToLocal(selectedFile?.Name, null, fileUrl);
                                if (string.IsNullOrWhiteSpace(isDownloaded))
                                {
                                    await Helper.InformUser("Something went wrong");
                                }
                                else
                                    await Helper.InformUser("File downloaded successfully");
                            }
                            else
                            {
                                await Helper.InformUser("Something went wrong");
                            }
                        }
                    }
                    else
                    {
                        await Helper.InformUser("You cannot download this file");
                    }
                }
                ((ListView)sender).SelectedItem = null;
                _addGuidanceViewModel.BusyCounter = 0;
            }
            catch (Exception exception)
            {
                // Unlike the other handlers, an exception here is only logged, and the list
                // selection is left as it was.
                _addGuidanceViewModel.BusyCounter = 0;
                LoggingManager.Error(exception);
            }
        }
    }
}
