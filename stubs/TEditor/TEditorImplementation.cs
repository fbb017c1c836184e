// Stand-in for the NuGet package TEditor (not served here): only the members this app calls.
namespace TEditor
{
    using System.Threading.Tasks;
    using TEditor.Abstractions;
    using Xamarin.Forms;

    public class TEditorImplementation
    {
        /// <summary>
        /// Opens the editor over the current screen with the given HTML, and ends when the user
        /// saves or cancels.
        /// </summary>
        public async Task<TEditorResponse> ShowTEditor(string html)
        {
            var page = new TEditorPage(html);
            await Application.Current.MainPage.Navigation.PushModalAsync(page);
            return await page.Response;
        }
    }
}
