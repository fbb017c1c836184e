/*
 * Contract for Xamarin.Forms controls that expose border colour, radius and width together with a
 * validation flag and an Action<bool> hook.
 */
using System;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public interface ICanBeValidated
    {
        Color BorderColor { get; set; }

        double BorderRadius { get; set; }

        double BorderWidth { get; set; }
        bool IsValidated { get; set; }

        Action<bool> ValidateChange { get; set; }
    }
}
