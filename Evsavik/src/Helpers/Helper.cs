/*
 * Static helpers for page navigation, user alerts and display text in a Xamarin.Forms app. When no
 * INavigation is passed, the navigation methods take it from Application.Current.MainPage cast to
 * NavigationPage, so the app root has to be one. Several methods copy NavigationStack into a list
 * before calling RemovePage, because removal changes the live stack and would shift its indexes.
 * The command factories and AsyncGoToPage go through NavigateToAsync and report failures via
 * LoggingManager.Error and ErrorNotify. The rest map priorities and due dates to labels and colour
 * names, and change the letter casing of strings.
 */
using Evsavik.Views.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.Toasts;
using Xamarin.Forms;


namespace Evsavik.Helpers
{
    public static class Helper
    {
        public static async Task NavigateToAsync(Page firstPageToNavigate, INavigation navigation = null)
        {
            if (navigation == null)
            {
                // The cast throws InvalidCastException when MainPage is not a NavigationPage; a
                // null MainPage causes a NullReferenceException on the next line.
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }

            // Pushes without animation on Android and with animation on other platforms.
            if (Device.RuntimePlatform == Device.Android)
            {
                await navigation.PushAsync(firstPageToNavigate, false);
            }
            else
            {
                await navigation.PushAsync(firstPageToNavigate, true);
            }
        }
        
         /// <summary>
         /// After the push, index 0 is the old root, and removing it makes the stack start at the
         /// page after it. For A, B, pushing P gives B, P; only the root is dropped.
         /// </summary>
         public static async Task NavigateToMainPage(Page firstPageToNavigate, INavigation navigation = null)
        {
            if (navigation == null)
            {
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }
            
            
                await navigation.PushAsync(firstPageToNavigate, true);
                var list = navigation.NavigationStack.ToList();
                navigation.RemovePage(list[0]);

            
        }
        
        /// <summary>
        /// Starts PushAsync without awaiting it, so this returns before the push completes and a
        /// caller cannot sequence work after it.
        /// </summary>
        public static void NavigateTo(Page firstPageToNavigate, INavigation navigation = null)
        {
            try
            {
                if (navigation == null)
                {
                    var page = ((NavigationPage)Application.Current.MainPage);
                    navigation = page.Navigation;
                }
                navigation.PushAsync(firstPageToNavigate);


            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears every page above the root. firstPageToNavigate is not pushed here; only its back
        /// button is hidden, when it is a ViewBase.
        /// </summary>
        public static void RemoveHistory(Page firstPageToNavigate, INavigation navigation = null)
        {
            if (navigation == null)
            {
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }
            if (firstPageToNavigate is ViewBase vbaase)
            {
                vbaase.BackButtonVisible = false;
            }
            var list = navigation.NavigationStack.ToList();
            // Starting at 1 keeps the root at index 0; indexes come from the snapshot, so removals
            // do not shift them.
            for (int i = 1; i < list.Count; i++)
            {
                navigation.RemovePage(list[i]);
            }
        }

        /// <summary>
        /// Trims the old stack to its root, then replaces MainPage with a new NavigationPage
        /// holding only firstPageToNavigate, so back navigation cannot reach the old pages.
        /// </summary>
        public static void NavigateAndRemoveHistory(Page firstPageToNavigate, INavigation navigation = null)
        {
            if (navigation == null)
            {
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }
            if (firstPageToNavigate is ViewBase vbaase)
            {
                vbaase.BackButtonVisible = false;
            }
            var list = navigation.NavigationStack.ToList();
            for (int i = 1; i < list.Count; i++)
            {
                navigation.RemovePage(list[i]);
            }
            Application.Current.MainPage = new NavigationPage(firstPageToNavigate);


        }
        

        /// <summary>
        /// Removes the top itemsToRemove pages from a snapshot, then pushes the new page. With A,
        /// B, C, D and 2, it removes D then C and pushes P, giving A, B, P. itemsToRemove must not
        /// exceed the stack size, or list.Count - i falls below zero. Nothing is awaited, including
        /// the push in NavigateTo.
        /// </summary>
        public static async Task NavigateAndRemoveNItems(Page firstPageToNavigate, int itemsToRemove, INavigation navigation = null)
        {
            if (navigation == null)
            {
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }
            if (firstPageToNavigate is ViewBase vbaase)
            {
                vbaase.BackButtonVisible = false;
            }
            var list = navigation.NavigationStack.ToList();
            for (int i = 1; i <= itemsToRemove; i++)
            {
                navigation.RemovePage(list[list.Count - i]);
            }
            NavigateTo(firstPageToNavigate, navigation);
        }

        /// <summary>
        /// Pops one page at a time, awaiting each so the next pop sees the updated stack. A zero or
        /// negative count pops nothing.
        /// </summary>
        public static async Task PopNItems(int itemsToPop, INavigation navigation = null)
        {
            if (navigation == null)
            {
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }
            while (itemsToPop > 0)
            {
                await navigation.PopAsync();
                itemsToPop--;
            }
        }

        /// <summary>
        /// First cuts the stack to its first two pages with RemovePage, then pops itemsToPop times.
        /// With A, B, C, D and 1, D and C are removed and B is popped, leaving A.
        /// </summary>
        public static async Task PopNItemsWithOutAsync(int itemsToPop, INavigation navigation = null)
        {
            if (navigation == null)
            {
                var page = ((NavigationPage)Application.Current.MainPage);
                navigation = page.Navigation;
            }
            var list = navigation.NavigationStack.ToList();
            while (list.Count > 2)
            {
                navigation.RemovePage(list[list.Count - 1]);
                // Keeps the snapshot in step with the stack so that Count reflects the pages left.
                list.RemoveAt(list.Count - 1);
            }
            while (itemsToPop > 0)
            {
                LoggingManager.Info(itemsToPop.ToString());
                await navigation.PopAsync();
                itemsToPop--;
            }
        }

        /// <summary>
        /// Trims the stack to its first two pages without pushing anything: A, B, C, D becomes A,
        /// B. A stack of two or fewer pages is left as is.
        /// </summary>
        public static async Task RemoveHistoryAndMoveToIncidentDashboard(INavigation navigation = null)
        {
            if (navigation == null)
            {
                navigation = ((NavigationPage)Application.Current.MainPage).Navigation;
            }
            var list = navigation.NavigationStack.ToList();
            var length = list.Count;



            while (length > 2)
            {
                navigation.RemovePage(list[length - 1]);
                length--;
            }
        }

        /// <summary>
        /// Reads Navigation straight from MainPage without the NavigationPage cast and removes the
        /// two topmost pages. The snapshot still holds them afterwards, so their titles can be
        /// logged. With exactly one page, index Count - 2 is -1 and the List indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static async Task RemoveEmployeeRelatedScreens()
        {
            var navigation = Application.Current.MainPage.Navigation;
            var list = navigation.NavigationStack.ToList();
            if (list.Count > 0)
            {
                navigation.RemovePage(list[list.Count - 1]);
                LoggingManager.Info(list[list.Count - 1].Title);
                navigation.RemovePage(list[list.Count - 2]);
                LoggingManager.Info(list[list.Count - 2].Title);
            }
        }


        public static async Task ErrorNotify(string error)
        {
            var navigation = ((NavigationPage)Application.Current.MainPage).Navigation;
            // The alert appears on the topmost page of the stack, titled Error.
            var currentPage = navigation.NavigationStack[navigation.NavigationStack.ToList().Count - 1 ];
            await currentPage.DisplayAlert("Error", error, "OK");
        }

        public static async Task InformUser(string information)
        {
            // Shown on the root MainPage with an empty title, whereas ErrorNotify and
            // DisplaySuccessMessage use the top page.
            await Application.Current.MainPage.DisplayAlert("", information, "OK");
        }

        public static async Task DisplaySuccessMessage(string information)
        {
            var navigation = ((NavigationPage)Application.Current.MainPage).Navigation;
            var currentPage = navigation.NavigationStack[navigation.NavigationStack.ToList().Count - 1 ];
            await currentPage.DisplayAlert("Alert", information, "OK");
        }

        public static async Task<bool> AskUserYesOrNo(string title, string information)
        {
            // True when the user taps Yes, false for No.
            return  await Application.Current.MainPage.DisplayAlert(title, information, "Yes", "No");

        }

        /// <summary>
        /// Returns the number of pages on the stack, or 1 when MainPage is not yet set. Passing
        /// this value to ReturnToStackAsIndex later returns the stack to that depth.
        /// </summary>
        public static int GetCurrentStackIndex()
        {
            if (Application.Current.MainPage == null)
            {
                return 1;
            }

            var navigation = ((NavigationPage)Application.Current.MainPage).Navigation;
            return navigation.NavigationStack.Count;

        }

        /// <summary>
        /// Removes pages from index tobePoppedStackIndex up to, but not including, the top, then
        /// pops the top, leaving the first tobePoppedStackIndex pages. With a saved count of 3 and
        /// A to F on the stack, D and E are removed and F is popped, leaving A, B, C. A negative
        /// index does nothing, and the final pop is not awaited.
        /// </summary>
        public static void ReturnToStackAsIndex(int tobePoppedStackIndex)
        {
            if (tobePoppedStackIndex < 0)
            {
                return;
            }

            var navigation = ((NavigationPage)Application.Current.MainPage).Navigation;
            var list = navigation.NavigationStack.ToList();

            for (int i = tobePoppedStackIndex; i < list.Count - 1; i++)
            {
                navigation.RemovePage(list[i]);
            }
            navigation.PopAsync(true);
        }
        /// <summary>
        /// Does nothing when navigation is null. Otherwise it pops tobePoppedStackIndex pages one
        /// by one, awaiting each, then pushes page with animation.
        /// </summary>
        public static async Task RemoveNItemsAndGoToPage(int tobePoppedStackIndex, Page page, INavigation navigation)
        {
            if (navigation != null)
            {
                while (tobePoppedStackIndex > 0)
                {
                    await navigation.PopAsync();
                    tobePoppedStackIndex--;
                }
                await navigation.PushAsync(page, true);



            }

        }

        /// <summary>
        /// The returned command calls pageFactory on each execution, so every run gets a fresh
        /// page. The page is pushed before InitializeData runs, so it appears before its data
        /// loads. Any exception from the factory, the push or initialisation is logged and shown
        /// through ErrorNotify.
        /// </summary>
        public static AsyncRelayCommand AsyncGoToPageCommand(Func<ViewBase> pageFactory)
        {
            return new AsyncRelayCommand((async () =>
            {
                try
                {
                    ViewBase pageToNavigate = pageFactory.Invoke();

                    await NavigateToAsync(pageToNavigate);
                    var pages = Application.Current.MainPage.Navigation.NavigationStack;
                    var current = pages.Last().ToString();
                    if (pageToNavigate is ViewModel.Base.ICanBeInitialized pageInitialized)
                    {
                        await pageInitialized.InitializeData();
                    }


                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                    await Helper.ErrorNotify(ex.Message);
                }
                return;
            }));
        }
        
        /// <summary>
        /// Follows the same sequence as AsyncGoToPageCommand, run directly on the given navigation;
        /// NavigateToAsync falls back to the MainPage navigation when it is null.
        /// </summary>
        public static async Task AsyncGoToPage(Func<ViewBase> pageFactory,INavigation naviation)
        {
            try
            {
                ViewBase pageToNavigate = pageFactory.Invoke();

                await NavigateToAsync(pageToNavigate,naviation);
                if (pageToNavigate is ViewModel.Base.ICanBeInitialized pageInitialized)
                {
                    await pageInitialized.InitializeData();
                }


            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                await Helper.ErrorNotify(ex.Message);
            }
            
        }

        /// <summary>
        /// A command that pops one page from the MainPage stack and logs and shows any error.
        /// </summary>
        public static AsyncRelayCommand AsyncGoBackPageCommand()
        {
            return new AsyncRelayCommand((async () =>
            {
                try
                {
                    await PopNItems(1);
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                    await Helper.ErrorNotify(ex.Message);
                }
                return;
            }));
        }

        public static async Task ShowToasterNotification(string title, string information)
        {
            try
            {
                // The toast work is queued to the UI thread and not awaited, so this task
                // completes before the toast appears. The surrounding catch covers only the
                // queuing call, not code inside the queued lambda.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var notificator = DependencyService.Get<IToastNotificator>();
                    var result = await notificator.Notify(new NotificationOptions()
                    {
                        Title = title,
                        Description = information,
                        DelayUntil = DateTime.Now.AddSeconds(2),
                    });
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }


        /// <summary>
        /// Matches are exact and case-sensitive, so anything other than Low or Medium, including
        /// null or low, maps to H.
        /// </summary>
        public static string GetPriorityLabel(string priority)
        {
            string label;

            if (priority == "Low")
            {
                label = "L";
            }
            else if (priority == "Medium")
            {
                label = "M";
            }
            else
            {
                label = "H";
            }
            return label;
        }
        /// <summary>
        /// Uses the same matching as GetPriorityLabel, so unrecognised values, including null, give
        /// Red.
        /// </summary>
        public static string GetPriorityLabelColor(string priority)
        {
            string color;

            if (priority == "Low")
            {
                color = "Green";
            }
            else if (priority == "Medium")
            {
                color = "Orange";
            }
            else
            {
                color = "Red";
            }
            return color;
        }

        public static string GetDueDaysColor(DateTime dueDate)
        {
            string color;

            // Compares full timestamps, so a due date later today is Green and one earlier today
            // is Red.
            if (dueDate > DateTime.Now)
            {
                color = "Green";
            }
            else if (dueDate == DateTime.Now)
            {
                color = "Orange";
            }
            else
            {
                color = "Red";
            }
            return color;
        }

        /// <summary>
        /// TimeSpan.Days counts whole days truncated toward zero, so a due date 36 hours ahead
        /// gives due in 1 days.
        /// </summary>
        public static string GetDueDays(DateTime dueDate)
        {
            string days;

            if (dueDate > DateTime.Now)
            {
                TimeSpan difference = dueDate - DateTime.Now;
                days = difference.Days.ToString();
                days = days.Replace('-', ' ');
                days = "due in " + days + " days";
                return days;

            }
            if (dueDate == DateTime.Now)
            {
                days = "due today";
                return days;
            }
            if (dueDate < DateTime.Now)
            {
                days = (dueDate - DateTime.Now).Days.ToString();
                // The minus sign is replaced by a space rather than removed. Being 2.5 days
                // overdue gives Days = -2, then " 2 days overdue" with a leading space; less than
                // a day overdue gives "0 days overdue".
                days = days.Replace('-', ' ');
                days = days + " days overdue";
                return days;
            }
            return null;
        }
        
        
        /// <summary>
        /// Uppercases the input and splits on single spaces, so repeated spaces leave empty words
        /// that Join restores. A null input throws NullReferenceException.
        /// </summary>
        public static string ConvertStringToSentanceCase(this string s)
        {
            string[] source = s.ToUpper().Split(' ');
            string[] articles = { "ON", "IN", "AT", "OFF", "WITH", "TO", "AS", "BY", "THE", "A", "OTHER", "ANOTHER", "AND", "BUT", "ALSO", "ELSE", "FOR", "IF" };
            string[] abbvs = {  "UK", "USA", "US", "BBC", "TV"};
            if (abbvs.Contains(source[0]))
            {
                source[0] = source[0].ToUpper();
            }
            else
            {
                // A non-abbreviation first word becomes mixed case here and no longer matches the
                // uppercase lists in the case-sensitive Contains below, so it stays capitalised
                // even when it is an article: the bbc in uk becomes The BBC in UK.
                source[0] = source[0].ToPascalCase();
            }

            for (int i = 0; i < source.Length; i++)
            {
                if (articles.Contains(source[i]))
                {
                    source[i] = source[i].ToLower();
                }
                else if (abbvs.Contains(source[i]))
                {
                    source[i] = source[i].ToUpper();
                }
                else
                {
                    source[i] = source[i].ToPascalCase();
                }
            }

            return String.Join(" ", source);
        }

        /// <summary>
        /// Runs the same steps as ConvertStringToSentanceCase and gives identical output for any
        /// input.
        /// </summary>
        public static string ConvertStringToTitleCase(this string s)
        {
            string[] source = s.ToUpper().Split(' ');
            string[] articles = { "ON", "IN", "AT", "OFF", "WITH", "TO", "AS", "BY", "THE", "A", "OTHER", "ANOTHER", "AND", "BUT", "ALSO", "ELSE", "FOR", "IF" };
            string[] abbvs = {  "UK", "USA", "US", "BBC", "TV"};
            if (abbvs.Contains(source[0]))
            {
                source[0] = source[0].ToUpper();
            }
            else
            {
                source[0] = source[0].ToPascalCase();
            }

            for (int i = 0; i < source.Length; i++)
            {
                if (articles.Contains(source[i]))
                {
                    source[i] = source[i].ToLower();
                }
                else if (abbvs.Contains(source[i]))
                {
                    source[i] = source[i].ToUpper();
                }
                else
                {
                    source[i] = source[i].ToPascalCase();
                }
            }

            return String.Join(" ", source);
        }

        public static string ToPascalCase(this string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // Makes the first character upper case and the rest lower case: mIXED becomes
                // Mixed. Null or empty input gives an empty string.
                return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();

            }
            return String.Empty;
        }

        /// <summary>
        /// Uppercases only the first character and leaves the rest as given: mIXED becomes MIXED.
        /// </summary>
        public static string GetPascalCasingTest(string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;

            char[] letters = source.ToCharArray();
            letters[0] = char.ToUpper(letters[0]);
            return new string(letters);
        }

        public static string GetAllInUpperCase(string source)
        {
            // A null source throws NullReferenceException.
            return source.ToUpper();
        }
    }
}
