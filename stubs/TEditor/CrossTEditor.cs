// Stand-in for the NuGet package TEditor (not served here): only the members this app calls.
namespace TEditor
{
    public static class CrossTEditor
    {
        public static TEditorImplementation Current { get; } = new TEditorImplementation();
    }
}
