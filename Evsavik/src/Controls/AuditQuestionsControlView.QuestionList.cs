using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Helpers;
using Evsavik.Models;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// The parts of the questions list control that its other pieces use: the built view's
    /// elements, the question card template, the list's selection handler and the scroll to a
    /// section's first question.
    /// </summary>
    public partial class AuditQuestionsControlView : ContentView
    {
        #region Fields

        private ListView QuestionsListView;
        private Picker OptionsStack;
        private SubQuestionsPopOverControl SubQuestionsPopOverControl;

        /// <summary>
        /// The question whose answer is being picked in the shared answer picker.
        /// </summary>
        private QuestionModel questionModel;

        /// <summary>
        /// The control that saves a picked answer (SaveAnswerForQuestion).
        /// </summary>
        private AuditQuestionsControlView rootPage;

        #endregion

        #region Constructor

        public AuditQuestionsControlView()
        {
            try
            {
                rootPage = this;
                InitializeComponent();
                SubQuestionsPopOverControl = new SubQuestionsPopOverControl { IsVisible = false };
                if (Content is Grid grid)
                {
                    grid.Children.Add(SubQuestionsPopOverControl);
                }
                OptionsStack.IsVisible = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Scrolls the list to the first question of the selected section.
        /// </summary>
        public void ScrollToFirstQuestionInSection()
        {
            try
            {
                var firstQuestion = (QuestionsListView.ItemsSource as IEnumerable<QuestionModel>)?.FirstOrDefault();
                if (firstQuestion != null)
                {
                    QuestionsListView.ScrollTo(firstQuestion, ScrollToPosition.Start, false);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// One question card: its id and text, the not met button of a met question, the answer
        /// entry of a pick-list question (answered through the shared picker) and the frame of a
        /// multi-answer question that opens its sub-questions.
        /// </summary>
        private object CreateQuestionTemplate()
        {
            var idLabel = new Label { TextColor = Color.Black, FontAttributes = FontAttributes.Bold };
            idLabel.SetBinding(Label.TextProperty, "Id");

            var questionLabel = new Label { TextColor = Color.Black };
            questionLabel.SetBinding(Label.TextProperty, "Question");

            var notMetButton = new Button { Text = "NOT MET", TextColor = Color.Black };
            notMetButton.SetBinding(VisualElement.BackgroundColorProperty, "AnswerThreeColor");
            notMetButton.SetBinding(VisualElement.IsVisibleProperty, "IsMetStackVisibility");
            notMetButton.Clicked += NotmetBtnClicked;

            var answerEntry = new Entry { Placeholder = "Select answer" };
            answerEntry.SetBinding(Entry.TextProperty, "TextValue");
            answerEntry.Focused += OnAbuseTextBoxFocused;
            var answerFrame = new Frame { Padding = new Thickness(5), HasShadow = false, Content = answerEntry };
            answerFrame.SetBinding(VisualElement.IsVisibleProperty, "AbuseTypeQuestionVisibility");
            var entryFrameTap = new TapGestureRecognizer();
            entryFrameTap.Tapped += OnEntryframeTapped;
            answerFrame.GestureRecognizers.Add(entryFrameTap);

            var multiAnswerLabel = new Label { Text = "Answer sub questions", TextColor = Color.FromHex("#36ACE8") };
            var multiAnswerStack = new StackLayout { Children = { multiAnswerLabel } };
            multiAnswerStack.SetBinding(VisualElement.IsVisibleProperty, "MultiAnswerTypeQuestionVisibility");
            var multiAnswerTap = new TapGestureRecognizer();
            multiAnswerTap.Tapped += OnMultiAnswerTypeQuestionClicked;
            multiAnswerStack.GestureRecognizers.Add(multiAnswerTap);

            var card = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children = { idLabel, questionLabel, notMetButton, answerFrame, multiAnswerStack }
            };
            card.SetBinding(VisualElement.IsVisibleProperty, "IsMainQuestionquestion");

            return new ViewCell { View = card };
        }

        /// <summary>
        /// Answers are given on the card, so a selected row is only cleared.
        /// </summary>
        private void OnQuestionGridSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
