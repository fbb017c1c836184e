/*
 * Welcome page that runs a zooming two-image slideshow while it is shown and, on the Go button,
 * routes the user from values saved in application properties. _isLoopRunning and _isLoopStopped
 * are shared between the lifecycle overrides and the slideshow: OnDisappearing sets the stop flag,
 * which the loop reads only at the end of a full pass, and OnAppearing starts the loop only when
 * no pass is in progress. OnGoClicked resumes a saved, unexpired session straight into the
 * dashboard, and otherwise sends the user to the company namespace page.
 */
using FFImageLoading.Forms;
using Evsavik.Helpers;
using Evsavik.Views.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Dashboard
{
    public partial class WelcomeView : ViewBase
    {
        /// <summary>
        /// Set on disappear and cleared on appear; read only after both images of a pass are shown,
        /// so the slideshow stops up to one pass, about six seconds, late.
        /// </summary>
        private bool _isLoopStopped;
        /// <summary>
        /// True from the start of a pass until the loop ends or fails; keeps OnAppearing from
        /// starting a second, parallel slideshow.
        /// </summary>
        private bool _isLoopRunning;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _isLoopStopped = false;
            // The constructor has already started a pass, and LoadBackgroundImages sets
            // _isLoopRunning before its first await, so on first display this check skips a second
            // start.
            if (!_isLoopRunning)
            {
                LoadBackgroundImages(true);
            }
        }

        protected override void OnDisappearing()
        {
            _isLoopStopped = true;
            base.OnDisappearing();
        }

        public WelcomeView()
        {
            try
            {
                InitializeComponent();

                Image.HeightRequest = ApplicationContext.ScreenHeight + 5;
                Image.WidthRequest = ApplicationContext.ScreenWidth + 5;

                NavigationPage.SetHasNavigationBar(this, false);
                LoadBackgroundImages(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This starts a slideshow that runs while the page is shown: each pass shows welcome1 and then welcome2, and
        /// RepeatLoop starts the next pass. Being async void, errors never reach the caller and are
        /// only logged here.
        /// </summary>
        private async void LoadBackgroundImages(bool isLoadFirstImage)
        {
            try
            {
                _isLoopRunning = true;
                Image.Source = "welcome1.jpg";
                await LoadAnimations(isLoadFirstImage);
                Image.Source = "welcome2.jpg";
                await LoadAnimations(isLoadFirstImage);
                if (_isLoopStopped)
                {
                    _isLoopRunning = false;
                }
                else
                {
                    RepeatLoop(isLoadFirstImage);
                }
            }
            catch (Exception e)
            {
                _isLoopRunning = false;
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Starts the next pass as a new async void call; that call returns once its first
        /// animation is pending, so passes follow one another rather than nesting.
        /// </summary>
        private void RepeatLoop(bool isLoadFirstImage)
        {
            try
            {
                LoadBackgroundImages(isLoadFirstImage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private async Task LoadAnimations(bool isZoomOut)
        {
            try
            {
                // With true the image grows to 1.1 times its size over 3000 ms, then snaps back to
                // 1 in 2 ms, so each image takes about 3 seconds; false scales to 1 over 3000 ms.
                if (isZoomOut)
                {
                    await Image.ScaleTo(1.1, 3000, Easing.Linear);
                    await Image.ScaleTo(1, 2, null);
                }
                else
                {
                    await Image.ScaleTo(1, 3000, Easing.Linear);
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private async void OnGoClicked(object sender, EventArgs e)
        {
            try
            {
                // Both keys must exist to try to resume; if either is missing the user goes
                // straight to the company namespace page.
                if (Application.Current.Properties.ContainsKey("isLogged")
                    && Application.Current.Properties.ContainsKey("CurrentCompanyUrl"))
                {
                    if ((bool)Application.Current.Properties["isLogged"])
                    {
                        // ExpireTime, AccessToken, CurrentLoggedInUserId and CurrentUserName are
                        // read by indexer, so a missing key throws, is logged below, and no
                        // navigation happens. A null expiry converts to DateTime.MinValue and so
                        // counts as expired.
                        DateTime experyTime = Convert.ToDateTime(Application.Current.Properties["ExpireTime"]);
                        string currentCompanyUrl = Convert.ToString(Application.Current.Properties["CurrentCompanyUrl"]);

                        // Resumes only when the session has not expired and the URL is not blank;
                        // an expiry one minute in the past falls to the else branch and the
                        // company namespace page.
                        if (DateTime.Now < experyTime && !string.IsNullOrWhiteSpace(currentCompanyUrl))
                        {
                            //AppContext start
                            ApplicationContext.AccessToken = Application.Current.Properties["AccessToken"].ToString();
                            ApplicationContext.CurrentLoggedInUsedId = Convert.ToInt32(Application.Current.Properties["CurrentLoggedInUserId"]);
                            ApplicationContext.CurrentLoggedUserName = Application.Current.Properties["CurrentUserName"].ToString();
                            ApplicationContext.CurrentCompanyUrl = currentCompanyUrl;
                            // Once the context is filled, MainPage is replaced outright rather
                            // than pushed, so the welcome page is not kept behind the dashboard.
                            ApplicationContext.CurrentCompanyLogo = Convert.ToString(Application.Current.Properties["CompanyLogo"]);
                            //AppContext end
                            Application.Current.MainPage = new DashBoardMainView();
                        }
                        else
                        {
                            //AppContext start
                            ApplicationContext.CurrentCompanyUrl = currentCompanyUrl;
                            // In the expired or blank-URL case the saved URL and logo are still
                            // copied into the context before the company namespace page opens.
                            ApplicationContext.CurrentCompanyLogo = Convert.ToString(Application.Current.Properties["CompanyLogo"]);
                            //AppContext end
                            await Helper.NavigateToMainPage(new Account.CompanyNameSpaceView());
                        }
                    }
                    else
                    {
                        string currentCompanyUrl = Convert.ToString(Application.Current.Properties["CurrentCompanyUrl"]);
                        // With a blank URL the context is left unchanged; both branches end on the
                        // same company namespace page.
                        if (!string.IsNullOrWhiteSpace(currentCompanyUrl))
                        {
                            //AppContext start
                            ApplicationContext.CurrentCompanyUrl = currentCompanyUrl;
                            ApplicationContext.CurrentCompanyLogo = Convert.ToString(Application.Current.Properties["CompanyLogo"]);
                            //AppContext end
                            await Helper.NavigateToMainPage(new Account.CompanyNameSpaceView());
                        }
                        else
                        {
                            await Helper.NavigateToMainPage(new Account.CompanyNameSpaceView());
                        }
                    }
                }
                else
                {
                    await Helper.NavigateToMainPage(new Account.CompanyNameSpaceView());
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a stored isLogged that is not a bool or a missing key,
                // is only logged and leaves the user on the welcome page.
                LoggingManager.Error(ex);
            }
        }
    }
}
