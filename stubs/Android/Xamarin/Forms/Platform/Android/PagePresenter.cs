// Stands in for the page-showing part of Xamarin.Forms.Platform.Android (its Platform and page
// renderers): every element of the application counts as shown (IsPlatformEnabled, so alerts and
// navigation are not held back), the pages that come into view get Appearing and those that leave it
// Disappearing, and DisplayAlert / DisplayActionSheet become Android.App.AlertDialogs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms.Internals;
using XApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class PagePresenter : IDisposable
    {
        static readonly string[] ContainerProperties = { "CurrentPage", "Detail", "Master", "Flyout", "IsPresented" };
        readonly XApplication _application;
        readonly Context _context;
        List<Page> _visible = new List<Page>();
        List<Page> _watched = new List<Page>();

        public PagePresenter(XApplication application, Context context)
        {
            _application = application;
            _context = context;

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlertRequested);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheetRequested);

            _application.DescendantAdded += OnDescendantAdded;
            _application.ModalPushing += OnModalPushing;
            _application.ModalPushed += OnModalChanged;
            _application.ModalPopped += OnModalChanged;
            _application.PropertyChanged += OnApplicationPropertyChanged;

            Show(_application.MainPage);
            Update();
        }

        /// <summary>
        /// The pages in view, outermost first: the top modal page or MainPage, then the page each
        /// container shows (a MasterDetailPage shows its Master and its Detail).
        /// </summary>
        public IReadOnlyList<Page> VisiblePages => _visible;

        public Page CurrentPage => _visible.LastOrDefault();

        public bool SendBackButtonPressed()
        {
            var modal = _application.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (modal.SendBackButtonPressed())
                {
                    return true;
                }

                modal.Navigation.PopModalAsync();
                return true;
            }

            return _application.MainPage?.SendBackButtonPressed() == true;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            _application.DescendantAdded -= OnDescendantAdded;
            _application.ModalPushing -= OnModalPushing;
            _application.ModalPushed -= OnModalChanged;
            _application.ModalPopped -= OnModalChanged;
            _application.PropertyChanged -= OnApplicationPropertyChanged;
            Watch(new List<Page>());
        }

        #region Shown elements

        static void Show(Element element)
        {
            if (element == null)
            {
                return;
            }

            if (element is VisualElement visualElement)
            {
                // The flag is set on the whole element tree at once, whereas Xamarin.Forms sets it
                // as each element gets its renderer.
                visualElement.IsPlatformEnabled = true;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Show(child);
            }
        }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            Show(e.Element);
        }

        void OnModalPushing(object sender, ModalPushingEventArgs e)
        {
            Show(e.Modal);
        }

        #endregion

        #region Appearing and Disappearing

        void OnModalChanged(object sender, EventArgs e)
        {
            Update();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(XApplication.MainPage))
            {
                Show(_application.MainPage);
                Update();
            }
        }

        void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ContainerProperties.Contains(e.PropertyName))
            {
                Update();
            }
        }

        List<Page> FindVisiblePages()
        {
            var pages = new List<Page>();
            var page = _application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage;
            while (page != null)
            {
                pages.Add(page);
                switch (page)
                {
                    case MasterDetailPage masterDetailPage:
                        if (masterDetailPage.Master != null)
                        {
                            pages.Add(masterDetailPage.Master);
                        }

                        page = masterDetailPage.Detail;
                        break;
                    case FlyoutPage flyoutPage:
                        if (flyoutPage.Flyout != null)
                        {
                            pages.Add(flyoutPage.Flyout);
                        }

                        page = flyoutPage.Detail;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }

            return pages;
        }

        void Update()
        {
            var visible = FindVisiblePages();
            var previous = _visible;
            _visible = visible;
            Watch(visible);

            foreach (var page in previous.Where(p => !visible.Contains(p)).Reverse())
            {
                ((IPageController)page).SendDisappearing();
            }

            foreach (var page in visible.Where(p => !previous.Contains(p)))
            {
                ((IPageController)page).SendAppearing();
            }
        }

        void Watch(List<Page> pages)
        {
            foreach (var page in _watched)
            {
                page.PropertyChanged -= OnPagePropertyChanged;
            }

            _watched = pages.ToList();
            foreach (var page in _watched)
            {
                page.PropertyChanged += OnPagePropertyChanged;
            }
        }

        #endregion

        #region Alerts

        void OnAlertRequested(Page sender, AlertArguments arguments)
        {
            var builder = new AlertDialog.Builder(_context);
            builder.SetTitle(arguments.Title);
            builder.SetMessage(arguments.Message);
            if (arguments.Accept != null)
            {
                builder.SetPositiveButton(arguments.Accept, (o, args) => arguments.SetResult(true));
            }

            builder.SetNegativeButton(arguments.Cancel, (o, args) => arguments.SetResult(false));
            var dialog = builder.Create();
            dialog.CancelEvent += (o, args) => arguments.SetResult(false);
            dialog.Show();
        }

        void OnActionSheetRequested(Page sender, ActionSheetArguments arguments)
        {
            var builder = new AlertDialog.Builder(_context);
            builder.SetTitle(arguments.Title);
            var items = arguments.Buttons.ToArray();
            builder.SetItems(items, (o, args) => arguments.SetResult(items[args.Which]));
            if (arguments.Cancel != null)
            {
                builder.SetPositiveButton(arguments.Cancel, (o, args) => arguments.SetResult(arguments.Cancel));
            }

            if (arguments.Destruction != null)
            {
                builder.SetNegativeButton(arguments.Destruction, (o, args) => arguments.SetResult(arguments.Destruction));
            }

            var dialog = builder.Create();
            dialog.CancelEvent += (o, args) => arguments.SetResult(null);
            dialog.Show();
        }

        #endregion
    }
}
