/*
 * Date picker that forwards a picked date to whichever of two views is attached, with its
 * Placeholder text choosing which field of the service user view receives the date.
 */
using System;
using Xamarin.Forms;

namespace Evsavik.Controls.DatePickers
{
    public class DatePickerControl : Xamarin.Forms.DatePicker, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under the name Placeholder, while the Placeholder property below reads and
        /// writes _placeholder and announces each change by name.
        /// </summary>
        public static readonly BindableProperty EnterTextProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(DatePickerControl), default(string),
            BindingMode.TwoWay);

        private string _placeholder;

        public string Placeholder
        {
            get
            {
                return _placeholder;
            }
            set
            {
                _placeholder = value;
                OnPropertyChanged(nameof(Placeholder));
            }
        }

        /// <summary>
        /// IncidentDetailsView takes priority when both views are set. With only
        /// CreateServiceUserView, the exact Placeholder text picks which save runs, and any other
        /// text, or no view at all, drops the date.
        /// </summary>
        public void UpdateDate(DateTime dateTime)
        {
            if (IncidentDetailsView is not null)
            {
                IncidentDetailsView.UpdateDueDate(dateTime);
                return;
            }

            if(CreateServiceUserView is not null)
            {
                if (Placeholder  == "Enter date of birth")
                {
                    CreateServiceUserView.SaveDateOfBirth(dateTime);
                }
                else if (Placeholder == "Enter date began to use service")
                {
                    CreateServiceUserView.SaveDateOfBegin(dateTime);
                }
            }
        }

        public Views.IncidentBoard.IncidentDetailsView IncidentDetailsView { get; set; }
        public Views.IncidentBoard.CreateServiceUserView CreateServiceUserView { get; set; }
        public DatePickerControl()
        {

        }
    }
}
