/*
 * A picker that holds a DescriptionView and asks it to reselect people for the body map,
 * swallowing any exception that call throws.
 */
using System;
using Evsavik.Views.IncidentBoard;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class BodyMapPicker : Picker
    {
        public DescriptionView DescriptionView { get; set; }

        public void UpdateSelectedPersonInPicker()
        {
            try
            {
                    DescriptionView.SelectPeopleForBodyMap();
            }
            catch (Exception)
            {
               return;
            }
        }
    }
}
