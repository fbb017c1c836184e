// Stands in for Android.Text.InputTypes (Mono.Android).
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextFlagNoSuggestions = 524288
    }
}
