/*
 * Represents one section of a generic audit for binding, with its tab, instructions, folder and
 * action details; only IsSectionCompleted raises a change notification, so other fields changed
 * after binding do not refresh the view.
 */
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using System.Collections.Generic;

namespace Evsavik.Models.Audit
{

    public class GenericAuditSectionModel : ViewModelBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int TabId { get; set; }
        public string TabName { get; set; }
        public string Instructions { get; set; }
        public int? FolderId { get; set; }

        private bool _isSectionCompleted;
        public bool IsSectionCompleted
        {
            get => _isSectionCompleted;
            set
            {
                _isSectionCompleted = value;
                OnPropertyChanged(nameof(IsSectionCompleted));
            }
        }

        public int? ActionId { get; set; }
        public string ActionGuid { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Null until assigned; this model does not create the list.
        /// </summary>
        public List<SectionActionRule> ActionRules { get; set; }
    }
}
