namespace Evsavik.Controls
{
    /// <summary>
    /// Entry whose keyboard return key can be chosen (Go, Next, Done ...): CustomEditor, which is
    /// already such an Entry (ReturnKeyType, defaulting to Done), under the name the pages use.
    /// </summary>
    public class CustomEntry : CustomEditor
    {
    }
}
