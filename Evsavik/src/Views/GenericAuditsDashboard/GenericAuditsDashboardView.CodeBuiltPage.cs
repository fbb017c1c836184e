/*
 * Builds the audits dashboard page entirely in code and binds it by property name to a
 * GenericAuditsListViewModel. The page has a filter toolbar button, four coloured status tiles
 * showing counts, a search bar, a grouped audit list, a "No audits available" message, a filter
 * popup and a busy overlay. Which regions show is driven by the view model's visibility
 * properties. Tile taps and list selections are forwarded to the view model.
 */
using System;
using System.Runtime.CompilerServices;
using Evsavik.Controls;
using Evsavik.Controls.GenericAuditControls;
using Evsavik.DataObjects;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAuditsDashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericAuditsDashboardView : ContentPage
    {
        /// <summary>
        /// The single view model, shared by the page's bindings and its event handlers.
        /// </summary>
        GenericAuditsListViewModel viewModel;

        public GenericAuditsDashboardView()
        {
            viewModel = new GenericAuditsListViewModel();
            // Every binding path used below is resolved against this object, which the child views
            // inherit as their BindingContext.
            BindingContext = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// All overlapping regions sit in row 1 of rootGrid. The filter popup and activity
        /// indicator span both rows and are added last, so they are drawn on top of everything
        /// else.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;
            Title = "Audits";

            var filterToolbarItem = new ToolbarItem
            {
                Icon = "newfilterimage.png",
                Order = ToolbarItemOrder.Primary
            };
            filterToolbarItem.SetBinding(MenuItem.CommandProperty, "FilterAuditsCommand");
            ToolbarItems.Add(filterToolbarItem);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var headerGrid = new Grid
            {
                ColumnSpacing = 5,
                Padding = new Thickness(5, 5, 5, 0)
            };
            Grid.SetRow(headerGrid, 0);
            for (int i = 0; i < 4; i++)
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            headerGrid.Children.Add(CreateStatusTile(0, Color.FromRgb(240, 80, 80), "OverDueAuditsTotalCount", "Overdue", "IsOverDue", OnOverDueStatusSelected));
            headerGrid.Children.Add(CreateStatusTile(1, Color.FromRgb(243, 202, 6), "NotStartedAuditsTotalCount", "Not Started", "IsNotStarted", OnNotStartedSelected));
            headerGrid.Children.Add(CreateStatusTile(2, Color.FromRgb(255, 144, 43), "InProgressAuditsTotalCount", "In Progress", "IsInProgress", OnInProgressSelected));
            headerGrid.Children.Add(CreateStatusTile(3, Color.FromRgb(39, 194, 76), "CompltedAuditsTotalCount", "Completed", "IsCompleted", OnCompletedSelected));

            var searchLayout = new StackLayout
            {
                Padding = new OnIdiom<Thickness>
                {
                    Phone = new OnPlatform<Thickness>
                    {
                        iOS = new Thickness(5, 5, 0, 5),
                        Android = new Thickness(0, 5, 0, 5),
                        WinPhone = new Thickness(20)
                    },
                    Tablet = new OnPlatform<Thickness>
                    {
                        iOS = new Thickness(5, 5, 0, 5),
                        Android = new Thickness(0, 5, 0, 5),
                        WinPhone = new Thickness(25)
                    }
                }
            };
            Grid.SetRow(searchLayout, 1);
            Grid.SetColumn(searchLayout, 0);
            Grid.SetColumnSpan(searchLayout, 4);

            seach = new CustomSearchBar
            {
                Placeholder = "Search",
                PlaceholderColor = Color.Black,
                FontSize = 12,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent
            };
            seach.SetBinding(SearchBar.TextProperty, "SearchAuditText");
            seach.SetBinding(VisualElement.IsVisibleProperty, "SearchEnabilitybility");
            searchLayout.Children.Add(seach);
            headerGrid.Children.Add(searchLayout);
            rootGrid.Children.Add(headerGrid);

            var listLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 0, 15, 15),
                BackgroundColor = Color.White
            };
            Grid.SetRow(listLayout, 1);
            listLayout.SetBinding(VisualElement.IsVisibleProperty, "AuditsListVisibility");

            FoldersListView = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                IsGroupingEnabled = true
            };
            FoldersListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "GroupedGenericAudits");
            FoldersListView.ItemSelected += OnAuditSelected;

            var groupHeaderLoader = new cd { root = this };
            var groupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] { groupHeaderTemplate, FoldersListView, listLayout, rootGrid, this };
            FoldersListView.GroupHeaderTemplate = groupHeaderTemplate;

            var itemLoader = new ce { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, FoldersListView, listLayout, rootGrid, this };
            FoldersListView.ItemTemplate = itemTemplate;

            listLayout.Children.Add(FoldersListView);
            rootGrid.Children.Add(listLayout);

            var alertLayout = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(alertLayout, 1);
            alertLayout.SetBinding(VisualElement.IsVisibleProperty, "AuditsAlertVisibility");
            alertLayout.Children.Add(new Label
            {
                Text = "No audits available",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double>
                {
                    Phone = new OnPlatform<double> { iOS = 12, Android = 13, WinPhone = 12 },
                    Tablet = new OnPlatform<double> { iOS = 15, Android = 17, WinPhone = 15 }
                }
            });
            rootGrid.Children.Add(alertLayout);

            var filtersControl = new MyAuditFiltersControl();
            Grid.SetRow(filtersControl, 0);
            Grid.SetRowSpan(filtersControl, 2);
            filtersControl.SetBinding(VisualElement.IsVisibleProperty, "FilterPopupVisibility");
            rootGrid.Children.Add(filtersControl);

            var activityIndicator = new ActivityIndicatorControl();
            Grid.SetRow(activityIndicator, 0);
            Grid.SetRowSpan(activityIndicator, 2);
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootGrid.Children.Add(activityIndicator);

            Content = rootGrid;
        }

        /// <summary>
        /// Returns a tile for row 0 of the header grid, placed at the given column. The countPath
        /// and selectedPath arguments are binding paths on the view model. For example, column 2
        /// binds InProgressAuditsTotalCount and shows its bar while IsInProgress is true.
        /// </summary>
        private StackLayout CreateStatusTile(int column, Color tileColor, string countPath, string title, string selectedPath, EventHandler onTapped)
        {
            var tile = new StackLayout();
            Grid.SetRow(tile, 0);
            Grid.SetColumn(tile, column);

            var tapGesture = new TapGestureRecognizer();
            // The recognizer is attached to the outer StackLayout, so a tap on the frame or on the
            // bar both trigger the handler.
            tapGesture.Tapped += onTapped;
            tile.GestureRecognizers.Add(tapGesture);

            var frame = new Frame
            {
                BackgroundColor = tileColor,
                HasShadow = false,
                CornerRadius = 3,
                Padding = new Thickness(2)
            };

            var content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var countLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            countLabel.SetBinding(Label.TextProperty, countPath);
            content.Children.Add(countLabel);

            content.Children.Add(new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Text = title,
                FontSize = new OnIdiom<double>
                {
                    Phone = new OnPlatform<double> { iOS = 11.5, Android = 15, WinPhone = 20 },
                    Tablet = new OnPlatform<double> { iOS = 16, Android = 16, WinPhone = 25 }
                }
            });

            frame.Content = content;
            tile.Children.Add(frame);

            var selectedIndicator = new BoxView
            {
                BackgroundColor = Color.FromRgb(54, 172, 232),
                HeightRequest = 5
            };
            // This 5-unit blue bar under the frame marks the currently selected status.
            selectedIndicator.SetBinding(VisualElement.IsVisibleProperty, selectedPath);
            tile.Children.Add(selectedIndicator);

            return tile;
        }

        private async void OnAuditSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises ItemSelected again with null. The type check
            // makes that second call do nothing.
            if (((ListView)sender).SelectedItem is GroupedGenericAudit selectedItem)
            {
                await viewModel.OnGenericAuditSelected(selectedItem);

                ((ListView)sender).SelectedItem = null;
            }

        }

        private async void OnOverDueStatusSelected(object sender, EventArgs e)
        {
            // A tile whose count is zero ignores taps, so an empty status can never be selected.
            if (viewModel.OverDueAuditsTotalCount == 0)
                return;

            await viewModel.OnStatusSelected(AuditStatusEnum.Overdue);
        }

        private async void OnNotStartedSelected(object sender, EventArgs e)
        {
            if (viewModel.NotStartedAuditsTotalCount == 0)
                return;

            await viewModel.OnStatusSelected(AuditStatusEnum.NotStarted);
        }

        private async void OnInProgressSelected(object sender, EventArgs e)
        {
            if (viewModel.InProgressAuditsTotalCount == 0)
                return;

            await viewModel.OnStatusSelected(AuditStatusEnum.InProgress);
        }

        private async void OnCompletedSelected(object sender, EventArgs e)
        {
            if (viewModel.CompltedAuditsTotalCount == 0)
                return;

            // The view model property is named CompltedAuditsTotalCount, matching the binding path
            // used for the Completed tile.
            await viewModel.OnStatusSelected(AuditStatusEnum.Completed);
        }
    }
}
