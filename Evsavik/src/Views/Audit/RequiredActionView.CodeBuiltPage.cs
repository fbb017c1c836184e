/*
 * Builds an action-entry form entirely in code and binds each control, by property-name string, to
 * whatever object is the page's BindingContext. That object supplies visibility, enabled state,
 * label colours, picker items and button commands. InitializeComponent wraps the form in a
 * ScrollView, then puts it in one grid row together with a popover and a busy indicator; these are
 * added after the form, so they draw above it. Small static helpers give shared label, editor,
 * frame and button styles and per-idiom sizes. The deadline picker's handlers take focus back
 * while its date is not after the current moment.
 */
using Evsavik.Controls;
using Evsavik.Controls.DatePickers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiredActionView : ContentPage
    {
        /// <summary>
        /// Shared by every framed editor so all multi-line fields share one border and fill.
        /// </summary>
        private static readonly Color FieldBorderColour = Color.FromHex("#D3D3D3");
        /// <summary>
        /// Fill colour inside every editor frame, used with the border colour above.
        /// </summary>
        private static readonly Color FieldBackgroundColour = Color.FromHex("#F0F0F0");
        /// <summary>
        /// Fixed colour for labels whose text colour is not bound, such as Lessons Learnt, Tip and
        /// Related KLOE.
        /// </summary>
        private static readonly Color LabelTextColour = Color.FromHex("#323232");

        /// <summary>
        /// Kept as a field because the date handlers call Unfocus on it.
        /// </summary>
        private MinimumDatePickerControl DueDate;
        /// <summary>
        /// Holds the likelihood label and picker and the risk-matrix control; it is shown only
        /// while RiskmatrixVisibility is true.
        /// </summary>
        private StackLayout RiskMatrixStack;
        /// <summary>
        /// Shares grid row 0 with the form and is added after it, so when KloeVisibility is true it
        /// covers the form.
        /// </summary>
        private RelatedKloePopOverControl KloePopOverControl;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RequiredActionView()
        {
            // Calls the code-built InitializeComponent below, which creates every control and sets
            // Content; the string bindings resolve only once a BindingContext is assigned.
            InitializeComponent();
        }

        /// <summary>
        /// When page becomes visible
        /// </summary>
        protected async override void OnAppearing()
        {
            // Only runs while the save button is disabled; the viewmodel's IsInsertButtonEnabled
            // decides which actions get this setup.
            if (this.BindingContext is RequiredActionViewModel viewModel
                && !viewModel.IsInsertButtonEnabled)
            {
                await Task.Delay(100); // delay to allow tab to load is complete
                viewModel.SetupInititalViewsIfExistingAction();
            }

            // Called after the awaited setup, so the base handler runs only once the delay has
            // finished.
            base.OnAppearing();
        }
        #endregion
        /// <summary>
        /// Unfocusing after a pick raises Unfocused, which runs the deadline check below.
        /// </summary>
        private void DueDate_DateSelected(object sender, EventArgs e)
        {
            // fix focus issue one we have selected date.
            DueDate.Unfocus();
        }

        /// <summary>
        /// Runs both after a pick, through DateSelected, and whenever the picker loses focus in
        /// another way.
        /// </summary>
        private void DueDate_Unfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Senders that are not a DatePicker fall through and nothing happens.
            if (sender is DatePicker picker)
            {
                // A date on or before the current moment pulls focus back, so the picker cannot be
                // left holding a past or same-day deadline; DateTime.Now includes the time, so
                // today's date always counts as past.
                if (picker.Date <= DateTime.Now)
                {
                    picker.Focus();
                    return;
                }
            }
        }

        #region Layout
        /// <summary>
        /// Builds the page layout
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Add Action";

            var form = new StackLayout { Padding = new Thickness(15d) };

            // Levels
            var levelsLabel = CreateFieldLabel("Levels:");
            levelsLabel.SetBinding(Label.TextColorProperty, "LevelFieldTextColour");
            var levelPicker = new Picker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Choose Level",
                FontSize = FieldFontSize()
            };
            levelPicker.SetBinding(Picker.SelectedItemProperty, "SelectedActionLevel");
            levelPicker.SetBinding(Picker.ItemsSourceProperty, "ActionLevels");
            var levelsStack = new StackLayout
            {
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { levelsLabel } },
                    levelPicker
                }
            };
            levelsStack.SetBinding(VisualElement.IsVisibleProperty, "IsActionLevelsVisible");
            form.Children.Add(levelsStack);
            form.Children.Add(CreateSpacer());

            // Action title
            var titleLabel = CreateFieldLabel("Action title:");
            titleLabel.SetBinding(Label.TextColorProperty, "ActionTitleFieldTextColour");
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { titleLabel, CreateRequiredMarker() }
            });
            var titleEntry = new Entry
            {
                MaxLength = 50,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = IdiomSize(30d, 40d, 40d, 45d, 45d, 45d),
                FontSize = FieldFontSize()
            };
            titleEntry.SetBinding(Entry.TextProperty, "ActionTitle");
            titleEntry.SetBinding(VisualElement.IsEnabledProperty, "IsUseExistingAction");
            form.Children.Add(titleEntry);

            var limitReachedLabel = new Label
            {
                Text = "Character limit reached. (50)",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = SmallFontSize(),
                TextColor = Color.Red
            };
            limitReachedLabel.SetBinding(VisualElement.IsVisibleProperty, "TitleExceededVisibility");
            form.Children.Add(limitReachedLabel);

            var totalCharactersLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = SmallFontSize(),
                TextColor = Color.Black
            };
            totalCharactersLabel.SetBinding(Label.TextProperty, "TotalCharactersText");
            form.Children.Add(totalCharactersLabel);
            form.Children.Add(CreateSpacer());

            // Short description
            var shortDescriptionLabel = CreateFieldLabel("Short description:");
            shortDescriptionLabel.SetBinding(Label.TextColorProperty, "ShortDescriptionTextColour");
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { shortDescriptionLabel, CreateRequiredMarker() }
            });
            var shortDescriptionEditor = CreateFieldEditor("ShortDescription");
            shortDescriptionEditor.SetBinding(VisualElement.IsEnabledProperty, "IsUseExistingAction");
            form.Children.Add(CreateEditorFrame(shortDescriptionEditor));
            form.Children.Add(CreateSpacer());

            // Lessons learnt
            var lessonsLearntLabel = CreateFieldLabel("Lessons Learnt:");
            lessonsLearntLabel.TextColor = LabelTextColour;
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lessonsLearntLabel }
            });
            form.Children.Add(CreateEditorFrame(CreateFieldEditor("LessonsLearnt")));

            // Regulator breach
            var breachSpacer = CreateSpacer();
            breachSpacer.SetBinding(VisualElement.IsVisibleProperty, "IsPermittedForCQCBreach");
            form.Children.Add(breachSpacer);
            var breachLabel = CreateFieldLabel("Does Action Relate to CQC Breach");
            breachLabel.TextColor = LabelTextColour;
            breachLabel.VerticalTextAlignment = TextAlignment.Center;
            var breachSwitch = new Switch
            {
                Scale = 0.6,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            breachSwitch.SetBinding(Switch.IsToggledProperty, "IsCqcBreachEnabled");
            var breachStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { breachLabel, breachSwitch }
            };
            breachStack.SetBinding(VisualElement.IsVisibleProperty, "IsPermittedForCQCBreach");
            form.Children.Add(breachStack);

            // Tip
            var tipLabel = CreateFieldLabel("Tip:");
            tipLabel.TextColor = LabelTextColour;
            var updatedByLabel = new Label
            {
                TextColor = Color.Red,
                FontSize = SmallFontSize(),
                HorizontalOptions = LayoutOptions.Start
            };
            updatedByLabel.SetBinding(Label.TextProperty, "UpdatedByName", stringFormat: "UpdatedBy{0}");
            var tipStack = new StackLayout
            {
                Children =
                {
                    CreateSpacer(),
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { tipLabel, updatedByLabel } },
                    CreateEditorFrame(CreateFieldEditor("ValvodexActionTipDescription"))
                }
            };
            tipStack.SetBinding(VisualElement.IsVisibleProperty, "IsTipRequired");
            form.Children.Add(tipStack);
            form.Children.Add(CreateSpacer());

            // Priority
            var priorityLabel = CreateFieldLabel("Priority:");
            priorityLabel.SetBinding(Label.TextColorProperty, "PriorityFieldTextColour");
            var priorityLabelStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { priorityLabel, CreateRequiredMarker() }
            };
            priorityLabelStack.SetBinding(VisualElement.IsVisibleProperty, "IsPriorityVisible");
            form.Children.Add(priorityLabelStack);
            var priorityPicker = new Picker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Choose Priority",
                FontSize = FieldFontSize()
            };
            priorityPicker.SetBinding(VisualElement.IsVisibleProperty, "IsPriorityVisible");
            priorityPicker.SetBinding(Picker.SelectedItemProperty, "Priority");
            priorityPicker.SetBinding(Picker.ItemsSourceProperty, "Priorities");
            priorityPicker.SetBinding(VisualElement.IsEnabledProperty, "IsUseExistingAction");
            form.Children.Add(priorityPicker);
            form.Children.Add(CreateSpacer());

            // Deadline
            var deadlineLabel = CreateFieldLabel("Deadline:");
            deadlineLabel.SetBinding(Label.TextColorProperty, "DeadlineFieldTextColour");
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { deadlineLabel, CreateRequiredMarker() }
            });
            DueDate = new MinimumDatePickerControl
            {
                Format = "dd-MM-yyyy",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            DueDate.SetBinding(DatePicker.DateProperty, "DueDate");
            DueDate.DateSelected += DueDate_DateSelected;
            DueDate.Unfocused += DueDate_Unfocused;
            form.Children.Add(DueDate);
            form.Children.Add(CreateSpacer());

            // Category
            var categoryLabel = CreateFieldLabel("Category:");
            categoryLabel.SetBinding(Label.TextColorProperty, "CategoryFieldTextColour");
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { categoryLabel, CreateRequiredMarker() }
            });
            var categoryPicker = new Picker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Choose Category",
                FontSize = FieldFontSize()
            };
            categoryPicker.SetBinding(Picker.SelectedItemProperty, "Category");
            categoryPicker.SetBinding(Picker.ItemsSourceProperty, "Categories");
            categoryPicker.SetBinding(VisualElement.IsEnabledProperty, "IsUseSuggestedActionAndCategoryAvailable");
            form.Children.Add(categoryPicker);
            form.Children.Add(CreateSpacer());

            // Related KLOE
            var kloeLabel = CreateFieldLabel("Related KLOE:");
            kloeLabel.TextColor = LabelTextColour;
            var kloeButton = new Button
            {
                TextColor = Color.Black,
                BackgroundColor = Color.FromHex("#E4E4E4"),
                HeightRequest = 40d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            kloeButton.SetBinding(Button.TextProperty, "SelectedKloeText");
            kloeButton.SetBinding(Button.CommandProperty, "KloeCommand");
            var kloeStack = new StackLayout { Children = { kloeLabel, kloeButton } };
            kloeStack.SetBinding(VisualElement.IsVisibleProperty, "KloesVisibility");
            form.Children.Add(kloeStack);

            // Owner
            var ownerLabel = CreateFieldLabel("Owner name:");
            ownerLabel.SetBinding(Label.TextColorProperty, "MandatoryOwnerTextColour");
            var ownerMarker = CreateRequiredMarker();
            ownerMarker.SetBinding(VisualElement.IsVisibleProperty, "OwnerNameMandatoryVisibility");
            var ownerLabelStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { ownerLabel, ownerMarker }
            };
            ownerLabelStack.SetBinding(VisualElement.IsVisibleProperty, "IsOwnerNameVisible");
            var ownerPicker = new Picker { FontSize = FieldFontSize() };
            ownerPicker.SetBinding(Picker.TitleProperty, "EmployeePickerTitle");
            ownerPicker.SetBinding(Picker.ItemsSourceProperty, "OwnerNames");
            ownerPicker.SetBinding(Picker.SelectedItemProperty, "OwnerName");
            ownerPicker.SetBinding(VisualElement.IsEnabledProperty, "IsEmployeePickerEnable");
            ownerPicker.SetBinding(VisualElement.IsVisibleProperty, "IsOwnerNameVisible");
            var ownerEntry = new Entry
            {
                Placeholder = "Enter Owner",
                HeightRequest = IdiomSize(40d, 40d, 40d, 45d, 45d, 45d),
                FontSize = IdiomSize(14d, 14d, 14d, 16d, 16d, 16d)
            };
            ownerEntry.SetBinding(Entry.TextProperty, "OwnerNameEntered");
            ownerEntry.SetBinding(VisualElement.IsVisibleProperty, "IsOwnerEntryVisible");
            var ownerStack = new StackLayout { Children = { ownerLabelStack, ownerPicker, ownerEntry } };
            ownerStack.SetBinding(VisualElement.IsVisibleProperty, "IsOwnerNameVisible");
            form.Children.Add(ownerStack);
            form.Children.Add(CreateSpacer());

            // Responsible
            var responsibleLabel = CreateFieldLabel(null);
            responsibleLabel.SetBinding(Label.TextProperty, "EmployeesLabelString", stringFormat: "Responsible {0}:");
            responsibleLabel.SetBinding(Label.TextColorProperty, "MandatoryEmployeeFieldTextColour");
            var responsibleMarker = CreateRequiredMarker();
            responsibleMarker.SetBinding(VisualElement.IsVisibleProperty, "ResponsibleNameMandatoryVisibility");
            var responsiblePicker = new Picker { FontSize = FieldFontSize() };
            responsiblePicker.SetBinding(Picker.TitleProperty, "EmployeePickerTitle");
            responsiblePicker.SetBinding(Picker.ItemsSourceProperty, "ResponsibleNames");
            responsiblePicker.SetBinding(Picker.SelectedItemProperty, "ResponsibleName");
            responsiblePicker.SetBinding(VisualElement.IsEnabledProperty, "IsEmployeePickerEnable");
            var responsibleEntry = new Entry
            {
                Placeholder = "Enter responsible",
                HeightRequest = IdiomSize(40d, 40d, 40d, 45d, 45d, 45d),
                FontSize = IdiomSize(14d, 14d, 14d, 16d, 16d, 16d)
            };
            responsibleEntry.SetBinding(Entry.TextProperty, "ResponsibleNameEntered");
            responsibleEntry.SetBinding(VisualElement.IsVisibleProperty, "IsResponsibleEntryVisble");
            var responsibleStack = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children = { responsibleLabel, responsibleMarker }
                    },
                    responsiblePicker,
                    responsibleEntry
                }
            };
            responsibleStack.SetBinding(VisualElement.IsVisibleProperty, "IsResponsibleEmployeeVisible");
            form.Children.Add(responsibleStack);
            form.Children.Add(CreateSpacer());

            // Action status
            var statusLabel = CreateFieldLabel("Action status:");
            statusLabel.SetBinding(Label.TextColorProperty, "ActionStatusFieldTextColour");
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { statusLabel, CreateRequiredMarker() }
            });
            var statusPicker = new Picker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = FieldFontSize()
            };
            statusPicker.SetBinding(Picker.SelectedItemProperty, "ActionStatus");
            statusPicker.SetBinding(Picker.ItemsSourceProperty, "ActionStatuses");
            form.Children.Add(statusPicker);

            // Validation
            var validatedEditor = CreateFieldEditor("ValidatedComments");
            validatedEditor.Placeholder = "Please enter a comment stating why the action is being validated";
            var outcomeEditor = CreateFieldEditor("OutComes");
            outcomeEditor.Placeholder = "Enter Action Outcome";
            var validatedStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { CreateEditorFrame(validatedEditor), CreateEditorFrame(outcomeEditor) }
            };
            validatedStack.SetBinding(VisualElement.IsVisibleProperty, "IsValidated");
            form.Children.Add(validatedStack);

            // Risk matrix
            var likelihoodLabel = CreateFieldLabel("Likelihood:");
            likelihoodLabel.SetBinding(Label.TextColorProperty, "ActionStatusFieldTextColour");
            var likelihoodPicker = new Picker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Description"),
                FontSize = FieldFontSize()
            };
            likelihoodPicker.SetBinding(Picker.SelectedItemProperty, "SelectedLikelyhood");
            likelihoodPicker.SetBinding(Picker.ItemsSourceProperty, "RiskLevelLikelihood");
            var riskMatrixHolder = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { new RiskmatrixControl() }
            };
            riskMatrixHolder.SetBinding(VisualElement.IsVisibleProperty, "RiskmatrixVisibility");
            RiskMatrixStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children = { likelihoodLabel }
                    },
                    likelihoodPicker,
                    riskMatrixHolder
                }
            };
            RiskMatrixStack.SetBinding(VisualElement.IsVisibleProperty, "RiskmatrixVisibility");
            form.Children.Add(RiskMatrixStack);

            // Buttons
            var cancelButton = CreateActionButton("Cancel", Color.FromHex("#EA5355"), "DiscardCommand");
            var saveButton = CreateActionButton("Save", Color.FromHex("#2CC44E"), "InsertActionCommand");
            saveButton.FontAttributes = FontAttributes.Bold;
            saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsInsertButtonEnabled");
            form.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { cancelButton, saveButton }
            });

            var formContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new ScrollView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = form
                    }
                }
            };
            Grid.SetRow(formContainer, 0);

            KloePopOverControl = new RelatedKloePopOverControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(KloePopOverControl, 0);
            KloePopOverControl.SetBinding(VisualElement.IsVisibleProperty, "KloeVisibility");

            var activityIndicator = new ActivityIndicatorControl();
            Grid.SetRow(activityIndicator, 0);
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } }
            };
            grid.Children.Add(formContainer);
            grid.Children.Add(KloePopOverControl);
            grid.Children.Add(activityIndicator);

            Content = grid;
        }

        private static double SmallFontSize()
        {
            // Resolves the platform's Small named size for a Label each time it is called.
            return Device.GetNamedSize(NamedSize.Small, typeof(Label));
        }

        private static double FieldFontSize()
        {
            // 13 on an iOS phone, 14 on other phones and 16 on every tablet.
            return IdiomSize(13d, 14d, 14d, 16d, 16d, 16d);
        }

        /// <summary>
        /// For example, IdiomSize(30, 40, 40, 45, 45, 45) gives 40 on an Android phone and 45 on an
        /// iOS tablet.
        /// </summary>
        private static double IdiomSize(double phoneIos, double phoneAndroid, double phoneWinPhone,
            double tabletIos, double tabletAndroid, double tabletWinPhone)
        {
            // The result converts implicitly to double for the current idiom and platform. Idioms
            // other than Phone and Tablet, such as Desktop, fall back to the default of 0.
            return new OnIdiom<double>
            {
                Phone = new OnPlatform<double> { iOS = phoneIos, Android = phoneAndroid, WinPhone = phoneWinPhone },
                Tablet = new OnPlatform<double> { iOS = tabletIos, Android = tabletAndroid, WinPhone = tabletWinPhone }
            };
        }

        private static Label CreateSpacer()
        {
            // An empty label 8 units tall used as a gap between fields; some callers bind its
            // IsVisible so the gap hides together with its field.
            return new Label { HeightRequest = 8d };
        }

        private static Label CreateFieldLabel(string text)
        {
            // Text may be null, as for the Responsible label, whose text comes from a formatted
            // binding.
            return new Label
            {
                Text = text,
                FontSize = SmallFontSize(),
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
        }

        private static Label CreateRequiredMarker()
        {
            // Red asterisk placed beside a field label; the owner and responsible markers bind
            // IsVisible, so they show only while those bound flags are true.
            return new Label
            {
                Text = "*",
                TextColor = Color.Red,
                FontSize = SmallFontSize(),
                HorizontalOptions = LayoutOptions.Start
            };
        }

        /// <summary>
        /// Editors are 70 tall on phones and 150 on tablets; the text binding path must match a
        /// viewmodel property name, or the editor stays empty with no error.
        /// </summary>
        private static Editor CreateFieldEditor(string textPath)
        {
            var editor = new Editor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = FieldFontSize(),
                HeightRequest = IdiomSize(70d, 70d, 70d, 150d, 150d, 150d)
            };
            editor.SetBinding(Editor.TextProperty, textPath);
            return editor;
        }

        private static Frame CreateEditorFrame(Editor editor)
        {
            // Wraps the editor in a shadowless frame with 2 units of padding and the shared
            // colours; the inner StackLayout lets the editor fill the frame.
            return new Frame
            {
                HasShadow = false,
                BorderColor = FieldBorderColour,
                BackgroundColor = FieldBackgroundColour,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(2d),
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { editor }
                }
            };
        }

        /// <summary>
        /// Arguments follow IdiomSize order: phone iOS, Android, WinPhone, then tablet iOS,
        /// Android, WinPhone.
        /// </summary>
        private static Button CreateActionButton(string text, Color backgroundColour, string commandPath)
        {
            // For example, an Android phone gets font 13, height 40 and width 100, while an iOS
            // tablet gets 18, 30 and 80.
            var button = new Button
            {
                Text = text,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                BackgroundColor = backgroundColour,
                FontSize = IdiomSize(15d, 13d, 13d, 18d, 15d, 15d),
                HeightRequest = IdiomSize(30d, 40d, 30d, 30d, 45d, 45d),
                WidthRequest = IdiomSize(80d, 100d, 16d, 80d, 150d, 150d)
            };
            // Cancel and Save run whichever DiscardCommand and InsertActionCommand the binding
            // context exposes; Save's enabled state is bound separately through
            // IsInsertButtonEnabled.
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
        #endregion
    }
}
