/*
 * Models a KLOE within an audit section: its question, order, mandatory and active flags, and its
 * prompts. Its two selection flags raise a property-changed notification on every set.
 */
using System.Collections.Generic;
using Evsavik.ViewModel.Base;

namespace Evsavik.Dtos
{
    public class AuditKLOE : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the two notifying properties below. Writing to them directly skips
        /// the notification.
        /// </summary>
        bool _tickMarkVisibility;
        bool _isKloeSelected;
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool IsMandatoryKLOE { get; set; }
        public string KLOEname { get; set; }
        public IEnumerable<AuditPrompt> KloePrompts { get; set; }
        public int OrderNumber { get; set; }
        public string Question { get; set; }
        public int SectionId { get; set; }
        public bool TickMarkVisibility
        {
            get { return _tickMarkVisibility; }
            set
            {
                // The notification is raised even when the new value equals the old one.
                _tickMarkVisibility = value;
                OnPropertyChanged(nameof(TickMarkVisibility));
            }
        }

        public bool IsKloeSelected
        {
            get { return _isKloeSelected; }
            set
            {
                _isKloeSelected = value;
                OnPropertyChanged(nameof(IsKloeSelected));
            }
        }
    }
}
