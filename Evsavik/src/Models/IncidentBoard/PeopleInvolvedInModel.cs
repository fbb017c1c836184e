/*
 * Represents a person involved in an incident, with body-map and medical-attention text and a
 * selection flag that notifies bound views when it changes. Only IsSelected raises change
 * notifications; the other properties are plain auto-properties.
 */
using Evsavik.ViewModel.Base;

namespace Evsavik.Models.IncidentBoard
{
    public class PeopleInvolvedInModel : ViewModelBase
    {
        private bool _isSelected;
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string ServiceUserIdentifier { get; set; }
        public string BodyMapDescription { get; set; }
        public string MedicalAttentionLevel { get; set; }
        public string BodyMapValues { get; set; }
        public string BodyMapNames { get; set; }
        public int PersonId { get; set; }
        public int TypeOfPeople { get; set; }
        public int PeopleInvolvedType { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Raised on every set, even when the value has not changed.
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
