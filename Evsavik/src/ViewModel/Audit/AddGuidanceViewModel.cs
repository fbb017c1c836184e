/*
 * Drives the guidance view for one audit question. It shows the question text, fetches the files
 * attached to that question instance, and splits them into an image list and a document list, with
 * matching visibility, alert and height values for the view. Loading runs in the background from
 * the constructor and again after each successful delete. While online, the fetched file count is
 * also written back onto the same question in the audit view model held by ApplicationContext. The
 * constructor flag chooses whether that view model's sub-question list or its main question list
 * is used.
 */
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Views.Audit;

namespace Evsavik.ViewModel.Audit
{
    public class AddGuidanceViewModel : Base.ViewModelBase
    {
        private string _question;
        private string _fileName;
        private string _webViewSource;
        private bool _attachmentsVisibility;
        private bool _alertVisibility;
        private bool _fileNameVisibility;
        private bool _imageVisibility;
        private bool _webViewVisibility;
        private bool _attachmentsPopUpVisibility;
        private bool _alertForNoImagesInList;
        private bool _alertForNoDocumentsInList;
        private bool _imagesListVisibility;
        private bool _documentsListVisibility;
        private bool _imageListVisible;
        private bool _androidWebViewVisibility;
        private bool _iOSWebViewVisibility;
        private bool _isEditable;
        private bool _canConductAudit;
        private decimal _attachmentsDatagridHeight;
        /// <summary>
        /// Question this view was opened for. InitializeData loads attachments only when it is set,
        /// and its QuestionInstanceId keys the file fetch.
        /// </summary>
        private QuestionModel _currentQuestion;
        /// <summary>
        /// Chooses which list of the shared audit view model LoadAttachments searches when writing
        /// back this question's file count.
        /// </summary>
        private bool _isFromSubQuestions;
        private List<GAQuestionInstanceFileModel> _attachments;
        private List<GAQuestionInstanceFileModel> _imagesList;

        public AddGuidanceViewModel(QuestionModel currentQuestion,bool isFromSubquestions = false)
        {
            try
            {
                LoggingManager.Enter("AddGuidanceViewModel-Constructor");
                _currentQuestion = currentQuestion;
                _isFromSubQuestions = isFromSubquestions;
                // With no question, editing is allowed by default.
                IsEditable = currentQuestion?.IsEditEnable ?? true;
                // Read once here, so later changes to the context's audit are not reflected in
                // CanConductAudit.
                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                // Not awaited: the constructor returns before the question and attachments are
                // loaded, and InitializeData logs its own failures.
                _ = Task.Run(InitializeData);
                CloseAttachmentsPopUp = new RelayCommand(CloseAttachmentsPopUpCmdhandler);
                LoggingManager.Exit("AddGuidanceViewModel-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        

        private void CloseAttachmentsPopUpCmdhandler()
        {
            try
            {
                AttachmentsPopUpVisiblity = false;
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
                // Unlike the other handlers here, a failure is logged and then rethrown to whoever
                // invoked the command.
                throw;
            }
        }

        #region  - Variable declarations -
        
        public RelayCommand CloseAttachmentsPopUp { get; set; }
        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        public bool CanConductAudit
        {
            get
            {
                return _canConductAudit;
            }
            set
            {
                _canConductAudit = value;
                OnPropertyChanged(nameof(CanConductAudit));
            }
        }

        public bool AttachmentsPopUpVisiblity
        {
            get
            {
                return _attachmentsPopUpVisibility;
            }
            set
            {
                _attachmentsPopUpVisibility = value;
                OnPropertyChanged(nameof(AttachmentsPopUpVisiblity));
            }
        }

        public bool AttachmentsVisibility
        {
            get
            {
                return _attachmentsVisibility;
            }
            set
            {
                _attachmentsVisibility = value;
                OnPropertyChanged(nameof(AttachmentsVisibility));
                // Keeps the alert flag the inverse of this one, but writes the field directly
                // without a change notification; this is why LoadAttachments also assigns
                // AlertVisibility through its property.
                _alertVisibility = !_attachmentsVisibility;
            }
        }

        public bool ImagesListVisibility
        {
            get
            {
                return _imagesListVisibility;
            }
            set
            {
                _imagesListVisibility = value;
                OnPropertyChanged(nameof(ImagesListVisibility));
            }
        }

        public bool ImageListVisibility
        {
            get
            {
                return _imageListVisible;
            }
            set
            {
                _imageListVisible = value;
                OnPropertyChanged(nameof(ImageListVisibility));
            }
        }

        public bool DocumentsListVisibility
        {
            get
            {
                return _documentsListVisibility;
            }
            set
            {
                _documentsListVisibility = value;
                OnPropertyChanged(nameof(DocumentsListVisibility));
            }
        }


        public bool AlertForNoImagesInList
        {
            get
            {
                return _alertForNoImagesInList;
            }
            set
            {
                _alertForNoImagesInList = value;
                OnPropertyChanged(nameof(AlertForNoImagesInList));
            }
        }

        public bool AlertForNoDocumentsInList
        {
            get
            {
                return _alertForNoDocumentsInList;
            }
            set
            {
                _alertForNoDocumentsInList = value;
                OnPropertyChanged(nameof(AlertForNoDocumentsInList));
            }
        }

        public bool AlertVisibility
        {
            get
            {
                return _alertVisibility;
            }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }

        public bool FileNameVisibility
        {
            get
            {
                return _fileNameVisibility;
            }
            set
            {
                _fileNameVisibility = value;
                OnPropertyChanged(nameof(FileNameVisibility));
            }
        }


        public bool ImageVisibility
        {
            get
            {
                return _imageVisibility;
            }
            set
            {
                _imageVisibility = value;
                OnPropertyChanged(nameof(ImageVisibility));
            }
        }

        public bool WebViewVisibility
        {
            get
            {
                return _webViewVisibility;
            }
            set
            {
                _webViewVisibility = value;
                OnPropertyChanged(nameof(WebViewVisibility));
            }
        }

        public bool AndroidWebViewVisibility
        {
            get
            {
                return _androidWebViewVisibility;
            }
            set
            {
                _androidWebViewVisibility = value;
                OnPropertyChanged(nameof(AndroidWebViewVisibility));
            }
        }

        public bool iOSWebViewVisibility
        {
            get
            {
                return _iOSWebViewVisibility;
            }
            set
            {
                _iOSWebViewVisibility = value;
                OnPropertyChanged(nameof(iOSWebViewVisibility));
            }
        }

        public string Question
        {
            get
            {
                return _question;
            }
            set
            {
                _question = value;
                OnPropertyChanged(nameof(Question));
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        public string WebViewSource
        {
            get
            {
                return _webViewSource;
            }
            set
            {
                _webViewSource = value;
                OnPropertyChanged(nameof(WebViewSource));
            }
        }

        /// <summary>
        /// Set by LoadAttachments from the number of documents; see the worked example there.
        /// </summary>
        public decimal AttachmentsDatagridHeight
        {
            get
            {
                return _attachmentsDatagridHeight;
            }
            set
            {
                _attachmentsDatagridHeight = value;
                OnPropertyChanged(nameof(AttachmentsDatagridHeight));
            }
        }

        public List<GAQuestionInstanceFileModel> Attachments
        {
            get
            {
                return _attachments;
            }
            set
            {
                _attachments = value;
                OnPropertyChanged(nameof(Attachments));
            }
        }

        public List<GAQuestionInstanceFileModel> ImagesList
        {
            get
            {
                return _imagesList;
            }
            set
            {
                _imagesList = value;
                OnPropertyChanged(nameof(ImagesList));
            }
        }
        #endregion

        #region Methods

        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("AddGuidanceViewModel-InitializeData");
                // Marks the view busy for the whole load. It is set back to 0 after attachments
                // load, and LoadAttachments catches its own errors, so that reset is normally
                // reached.
                BusyCounter = 1;
                await LoadConfiguredSoftLabels();
                // Without a question, only the soft labels load, and the question text and lists
                // keep their defaults.
                if (_currentQuestion != null)
                {
                    Question = _currentQuestion.Question;
                    // Alerts are cleared before the fetch so they do not show while it is in
                    // progress; LoadAttachments sets their final values.
                    AlertForNoDocumentsInList = false;
                    AlertForNoImagesInList = false;
                    await LoadAttachments();
                }
                BusyCounter = 0;
                LoggingManager.Exit("AddGuidanceViewModel-InitializeData");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public async Task LoadAttachments()
        {
            try
            {
                LoggingManager.Enter("LoadAttachments");
                // Fetches the files for this question instance; a null or empty result leaves both
                // lists empty below.
                var fileDtos = await GenericAuditService.Instance.GetAttachmentsForSelectedQuestion(_currentQuestion.QuestionInstanceId);
                List<GAQuestionInstanceFileModel> questionInstanceFileModels = new List<GAQuestionInstanceFileModel>();
                // Clears the bound documents list up front, so if a later step throws, the view
                // shows no documents rather than those from a previous load.
                Attachments = new List<GAQuestionInstanceFileModel>();
                if (fileDtos != null && fileDtos.Count > 0)
                {
                    foreach (var fileDto in fileDtos)
                    {
                        var fileModel = ConvertDtoToModel(fileDto);
                        questionInstanceFileModels.Add(fileModel);
                    }
                }

                // The count is written back only when a network connection is reported, so offline
                // the shared question keeps its existing FilesCount.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    if (_isFromSubQuestions)
                    {
                        // Finds the question with IndexOf on the shared list, so the same
                        // QuestionModel instance, or one that compares equal, must be present
                        // there.
                        var indexOfCurrnetQues = ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit.IndexOf(_currentQuestion);
                        // A null fetch result keeps the existing count; otherwise the count is the
                        // number of files returned, images and documents together. For example,
                        // two images and one PDF give 3.
                        ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit[indexOfCurrnetQues].FilesCount = fileDtos?.Count ?? ApplicationContext.GenericAuditViewModelViewModel.AllQuestionsForthisAudit[indexOfCurrnetQues].FilesCount;
                    }
                    else
                    {
                        var indexOfCurrnetQues = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.IndexOf(_currentQuestion);
                        ApplicationContext.GenericAuditViewModelViewModel.QuestionsList[indexOfCurrnetQues].FilesCount = fileDtos?.Count ?? ApplicationContext.GenericAuditViewModelViewModel.QuestionsList[indexOfCurrnetQues].FilesCount;
                    }
                }

                // Classifies by a case-sensitive substring test on the file name: any name
                // containing .jpg, .png or .jpeg anywhere is an image, and everything else is a
                // document. ConvertDtoToModel uses the same test to pick the document icon.
                List<GAQuestionInstanceFileModel> imagesList = questionInstanceFileModels.Where(x => x.Name.Contains(".jpg") || x.Name.Contains(".png") || x.Name.Contains(".jpeg")).ToList();
                ImagesList = imagesList;
                List<GAQuestionInstanceFileModel> documentsList = questionInstanceFileModels.Where(x => !(x.Name.Contains(".jpg") || x.Name.Contains(".png") || x.Name.Contains(".jpeg"))).ToList();
                Attachments = documentsList;
                // Each list's visibility flag and its empty-list alert are always set as
                // opposites.
                ImagesListVisibility = ImagesList.Any();
                AlertForNoImagesInList = !ImagesList.Any();
                DocumentsListVisibility = Attachments.Any();
                AlertForNoDocumentsInList = !Attachments.Any();
                AttachmentsVisibility = Attachments.Any();
                // Assigned through the property so the view is notified, since the
                // AttachmentsVisibility setter only updates the backing field.
                AlertVisibility = !AttachmentsVisibility;
                // Height grows by 30 per document on top of a base of 30: no documents give 30,
                // and three give 120.
                AttachmentsDatagridHeight = Attachments.Count * 30 + 30;
                LoggingManager.Exit("LoadAttachments");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public async Task DeleteSelectedAttachment(int fileId)
        {
            try
            {
                LoggingManager.Enter("DeleteSelectedAttachment");
                // The service result is converted to a boolean, and only true counts as a
                // successful delete.
                if (Convert.ToBoolean(await GenericAuditService.Instance.DeleteFileForSelectedQuestion(fileId)))
                {
                    await Helper.InformUser("File removed successfully");
                    // Reloading refreshes both lists, the alerts, the height and, when online, the
                    // question's FilesCount in the shared audit view model.
                    await LoadAttachments();
                }
                else
                {
                    // On failure the current lists are left untouched.
                    await Helper.InformUser("Error in removing file.Please try again later");
                }
                LoggingManager.Exit("DeleteSelectedAttachment");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the DTO field by field and picks the icon shown for a document row; ImageString
        /// stays empty for images.
        /// </summary>
        private GAQuestionInstanceFileModel ConvertDtoToModel(GAQuestionInstanceFileDto questionInstanceFileDto)
        {
            string attachmentsString = string.Empty;
            // Same image test as LoadAttachments. For example, audit.pdf gets pdfimage.png,
            // notes.docx gets documents.png, and site.jpg keeps an empty string.
            if (!(questionInstanceFileDto.Name.Contains(".jpg") || questionInstanceFileDto.Name.Contains(".png") || questionInstanceFileDto.Name.Contains(".jpeg")))
            {
                if (questionInstanceFileDto.Name.Contains(".pdf"))
                {
                    attachmentsString = "pdfimage.png";
                }
                else
                {
                    attachmentsString = "documents.png";
                }
            }
            // UploadedEmployeeName comes from the employee's first name and is null when the DTO
            // has no Employee.
            GAQuestionInstanceFileModel gAQuestionInstanceFileModel = new GAQuestionInstanceFileModel
            {
                Id = questionInstanceFileDto.Id,
                QuestionInstanceId = questionInstanceFileDto.QuestionInstanceId,
                Name = questionInstanceFileDto.Name,
                Uri = questionInstanceFileDto.Uri,
                Comment = questionInstanceFileDto.Comment,
                UploadedEmployeeId = questionInstanceFileDto.UploadedEmployeeId,
                Employee = questionInstanceFileDto.Employee,
                UploadedDateTime = questionInstanceFileDto.UploadedDateTime,
                Length = questionInstanceFileDto.Length,
                ContentType = questionInstanceFileDto.ContentType,
                IsActive = questionInstanceFileDto.IsActive,
                UploadedEmployeeName = questionInstanceFileDto.Employee?.FirstName,
                ImageString = attachmentsString
            };
            return gAQuestionInstanceFileModel;
        }
        #endregion
    }
}
