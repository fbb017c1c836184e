/*
 * Fills a guidance screen from whichever of two question sources is supplied, and tracks a
 * three-way rating choice. The constructor stores both sources, wires three commands to their
 * handlers, marks all three choices unchecked and then starts InitializeData on a thread-pool task
 * without waiting for it. Question, GuidanceText and the media properties are therefore filled
 * after construction returns. InitializeData copies text from the first non-null source and uses
 * the extension of its FileSource to show either an image or a video. Each handler gives exactly
 * one radio property the checked image name and the other two the unchecked one, so at most one
 * choice is checked at a time.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Edit guidance view model.
    /// </summary>
    public class EditGuidanceViewModel : Base.ViewModelBase
    {
        #region Instance Variables       
        /// <summary>
        /// Preferred source: when it is non-null, InitializeData reads only from it and ignores
        /// _careplanModel.
        /// </summary>
        private readonly QuestionModel _questionsEntity;
        /// <summary>
        /// Fallback source, read only when _questionsEntity is null.
        /// </summary>
        private readonly CarePlanQuestionModel _careplanModel;
        private string _question;
        private string _guidance;
        /// <summary>
        /// The three radio fields hold image file names rather than booleans: "checkradio.png"
        /// marks the chosen option and "uncheckradio.png" marks the others.
        /// </summary>
        private string _usefulRadio;
        private string _notUsefulRadio;
        private string _notSureRadio;
        private string _imageSource;
        private string _videoSource;
        /// <summary>
        /// Both visibility flags start false and stay false unless FileSource has a listed
        /// extension, so a source with no media file or an unlisted type shows neither.
        /// </summary>
        private bool _imageVisibility;
        private bool _videoVisibility;
        /// <summary>
        /// Upper-case extensions with the leading dot, matched exactly against the upper-cased
        /// result of Path.GetExtension. For example, "scan.png" gives ".PNG", which matches; only
        /// these five spellings count as images.
        /// </summary>
        private static readonly List<string> ImageExtensions = new List<string>() { ".JPG", ".JPE", ".BMP", ".GIF", ".PNG" };
        /// <summary>
        /// Video uses the same exact-match rule, and an extension in neither list leaves both
        /// ImageSource and VideoSource unset.
        /// </summary>
        private static readonly List<string> VideoExtensions = new List<string>() { ".AVI", ".MP4", ".DIVX", ".WMV" };
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="EditGuidanceViewModel"/> class.
        /// </summary>
        public EditGuidanceViewModel(QuestionModel questionsEntity, CarePlanQuestionModel careplanModel)
        {
            // Any exception here is logged and swallowed, so the object is still created with
            // whatever fields were assigned before the failure.
            try
            {
                LoggingManager.Enter(nameof(EditGuidanceViewModel) + "-" + "Constructor");
                _questionsEntity = questionsEntity;
                _careplanModel = careplanModel;
                UsefulCommand = new RelayCommand(UsefulCommandHandler);
                NotUsefulCommand = new RelayCommand(NotUsefulCommandHandler);
                NotSureCommand = new RelayCommand(NotSureCommandHandler);
                // All three options start unchecked until a command picks one.
                UsefulRadio = "uncheckradio.png";
                NotUsefulRadio = "uncheckradio.png";
                NotSureRadio = "uncheckradio.png";
                // The constructor does not wait for this task, so bound properties start empty and
                // change later through notifications raised on the pool thread. An exception
                // rethrown by InitializeData is carried by the returned task, which is not kept,
                // rather than reaching the catch below.
                Task.Run(() => InitializeData());

                LoggingManager.Exit(nameof(EditGuidanceViewModel) + "-" + "Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Relay commands
        /// <summary>
        /// Gets or sets the useful command.
        /// </summary>
        /// <value>The useful command.</value>
        public RelayCommand UsefulCommand { get; set; }

        /// <summary>
        /// Gets or sets the not useful command.
        /// </summary>
        /// <value>The not useful command.</value>
        public RelayCommand NotUsefulCommand { get; set; }

        /// <summary>
        /// Gets or sets the not sure command.
        /// </summary>
        /// <value>The not sure command.</value>
        public RelayCommand NotSureCommand { get; set; }
        #endregion

        /// <summary>
        /// Gets or sets the question.
        /// </summary>
        /// <value>The question.</value>
        public string Question
        {
            get
            {
                return _question;
            }
            // Every assignment raises a change notification, even when the new value equals the
            // old one, and the same holds for each property below.
            set
            {
                _question = value;
                OnPropertyChanged(nameof(Question));
            }
        }
        /// <summary>
        /// Gets or sets the guidance text.
        /// </summary>
        /// <value>The guidance text.</value>
        public string GuidanceText
        {
            get
            {
                return _guidance;
            }
            set
            {
                _guidance = value;
                OnPropertyChanged(nameof(GuidanceText));
            }
        }
        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>The image source.</value>
        public string ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                _imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }
        /// <summary>
        /// Gets or sets the video source.
        /// </summary>
        /// <value>The video source.</value>
        public string VideoSource
        {
            get
            {
                return _videoSource;
            }
            set
            {
                _videoSource = value;
                OnPropertyChanged(nameof(VideoSource));
            }
        }
        /// <summary>
        /// Gets or sets the useful radio.
        /// </summary>
        /// <value>The useful radio.</value>
        public string UsefulRadio
        {
            get
            {
                return _usefulRadio;
            }
            set
            {
                _usefulRadio = value;
                OnPropertyChanged(nameof(UsefulRadio));
            }
        }
        /// <summary>
        /// Gets or sets the not useful radio.
        /// </summary>
        /// <value>The not useful radio.</value>
        public string NotUsefulRadio
        {
            get
            {
                return _notUsefulRadio;
            }
            set
            {
                _notUsefulRadio = value;
                OnPropertyChanged(nameof(NotUsefulRadio));
            }
        }
        /// <summary>
        /// Gets or sets the not sure radio.
        /// </summary>
        /// <value>The not sure radio.</value>
        public string NotSureRadio
        {
            get
            {
                return _notSureRadio;
            }
            set
            {
                _notSureRadio = value;
                OnPropertyChanged(nameof(NotSureRadio));
            }
        }
        /// <summary>
        /// Gets or sets the image visibility.
        /// </summary>
        /// <value>The image visibility.</value>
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
        /// <summary>
        /// Gets or sets the video visibility.
        /// </summary>
        /// <value>The video visibility.</value>
        public bool VideoVisibility
        {
            get
            {
                return _videoVisibility;
            }
            set
            {
                _videoVisibility = value;
                OnPropertyChanged(nameof(VideoVisibility));
            }
        }
        #region Private Methods       
        /// <summary>
        /// Initializes the data.
        /// </summary>
        /// <returns>The data.</returns>
        public override async Task InitializeData()
        {
            // The body contains no await, so it runs straight through before its task completes.
            try
            {
                LoggingManager.Enter(nameof(InitializeData));

                // _questionsEntity wins when both sources are supplied. If both are null, nothing
                // is set and only the unchecked radio defaults remain.
                if (_questionsEntity != null)
                {
                    Question = _questionsEntity.Question;
                    GuidanceText = _questionsEntity.GuidanceText;
                    // GetExtension returns the extension with its dot, so "clip.mp4" becomes
                    // ".MP4". A null FileSource stays null through ?., and an extensionless one
                    // gives an empty string. Neither value is in a list, so both branches are
                    // skipped.
                    var extenstion = Path.GetExtension(_questionsEntity.FileSource)?.ToUpperInvariant();
                    // Each matching path sets both flags, so exactly one of image or video is
                    // visible once an extension matches.
                    if (ImageExtensions.Contains(extenstion))
                    {
                        ImageVisibility = true;
                        VideoVisibility = false;
                        ImageSource = _questionsEntity.FileSource;
                    }
                    else if (VideoExtensions.Contains(extenstion))
                    {
                        ImageVisibility = false;
                        VideoVisibility = true;
                        VideoSource = _questionsEntity.FileSource;
                    }
                }
                else if (_careplanModel != null)
                {
                    // These are the same steps as above, applied to the care plan model. The
                    // branches differ only in which object supplies Question, GuidanceText and
                    // FileSource.
                    Question = _careplanModel.Question;
                    GuidanceText = _careplanModel.GuidanceText;
                    var extenstion = Path.GetExtension(_careplanModel.FileSource)?.ToUpperInvariant();
                    if (ImageExtensions.Contains(extenstion))
                    {
                        ImageVisibility = true;
                        VideoVisibility = false;
                        ImageSource = _careplanModel.FileSource;
                    }
                    else if (VideoExtensions.Contains(extenstion))
                    {
                        ImageVisibility = false;
                        VideoVisibility = true;
                        VideoSource = _careplanModel.FileSource;
                    }
                }
                LoggingManager.Exit(nameof(InitializeData));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Unlike the constructor and the handlers, this method rethrows after logging, so
                // a caller that awaits it sees the failure.
                throw;
            }
        }       

        /// <summary>
        /// Handles the not sure command.
        /// </summary>
        private void NotSureCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(NotSureCommandHandler));
                // Not sure: only NotSureRadio gets the checked image. Resetting the other two is
                // what keeps the three choices exclusive.
                UsefulRadio = "uncheckradio.png";
                NotUsefulRadio = "uncheckradio.png";
                NotSureRadio = "checkradio.png";

                LoggingManager.Exit(nameof(NotSureCommandHandler));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles the not useful command.
        /// </summary>
        private void NotUsefulCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(NotUsefulCommandHandler));
                // Not useful: the middle option is checked and both others are cleared, following
                // the same pattern as the other handlers.
                UsefulRadio = "uncheckradio.png";
                NotUsefulRadio = "checkradio.png";
                NotSureRadio = "uncheckradio.png";

                LoggingManager.Exit(nameof(NotUsefulCommandHandler));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles the useful command.
        /// </summary>
        private void UsefulCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(UsefulCommandHandler));
                // Useful: the first option is checked and the others cleared. Repeated calls
                // reassign the same names and raise the notifications again.
                UsefulRadio = "checkradio.png";
                NotUsefulRadio = "uncheckradio.png";
                NotSureRadio = "uncheckradio.png";

                LoggingManager.Exit(nameof(UsefulCommandHandler));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion
    }
}
