// Stand-in for the NuGet package TEditor (not served here): only the members this app calls.
namespace TEditor.Abstractions
{
    /// <summary>
    /// How the editor was closed, and the text it held.
    /// </summary>
    public class TEditorResponse
    {
        /// <summary>
        /// True when the user saved, false when the user cancelled.
        /// </summary>
        public bool IsSave { get; set; }

        public string HTML { get; set; }
    }
}
