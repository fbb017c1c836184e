// Stand-in for the NuGet package TEditor (not served here): only the members this app calls.
namespace TEditor
{
    using System;
    using System.Threading.Tasks;
    using TEditor.Abstractions;
    using Xamarin.Forms;

    /// <summary>
    /// The editor screen: the HTML text in an editor, with Save and Cancel.
    /// </summary>
    public class TEditorPage : ContentPage
    {
        private readonly Editor _editor;
        private readonly TaskCompletionSource<TEditorResponse> _response = new TaskCompletionSource<TEditorResponse>();

        public TEditorPage(string html)
        {
            Title = "Edit";
            // Here the HTML is edited as plain source text in a plain Editor, whereas the real
            // TEditor shows a rich-text editor with a formatting toolbar.
            _editor = new Editor { Text = html, VerticalOptions = LayoutOptions.FillAndExpand };
            var saveButton = new Button { Text = "Save" };
            saveButton.Clicked += SaveClicked;
            var cancelButton = new Button { Text = "Cancel" };
            cancelButton.Clicked += CancelClicked;
            Content = new StackLayout
            {
                Children =
                {
                    _editor,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancelButton, saveButton } }
                }
            };
        }

        /// <summary>
        /// Ends when the page is closed.
        /// </summary>
        public Task<TEditorResponse> Response
        {
            get { return _response.Task; }
        }

        protected override bool OnBackButtonPressed()
        {
            Close(false);
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _response.TrySetResult(new TEditorResponse { IsSave = false, HTML = _editor.Text });
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            Close(true);
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            Close(false);
        }

        private async void Close(bool isSave)
        {
            if (_response.TrySetResult(new TEditorResponse { IsSave = isSave, HTML = _editor.Text }))
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
