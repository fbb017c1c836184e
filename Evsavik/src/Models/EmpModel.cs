/*
 * Describes one employee for selection: name, position, two image strings and a selected flag.
 */
using Xamarin.Forms;

namespace Evsavik.Models
{
    public class EmpModel
    {
        public string EmpName { get; set; }

        public string ImageSource { get; set; }

        public bool IsSelected { get; set; }

        public string PersonImage { get; set; }

        public string Position { get; set; }


    }
}
