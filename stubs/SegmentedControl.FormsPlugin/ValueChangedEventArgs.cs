// Stand-in for the NuGet package SegmentedControl.FormsPlugin (not served here): only the members this app calls.
namespace SegmentedControl.FormsPlugin.Abstractions
{
    using System;

    /// <summary>
    /// The index of the segment that is selected now.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }
}
