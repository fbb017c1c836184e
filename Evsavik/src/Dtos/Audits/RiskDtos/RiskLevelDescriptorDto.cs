/*
 * Models the risk-level matrix. A descriptor owns a list of impact descriptions, each pointing to
 * a descriptor id and an impact id, and an impact is also described by its own record.
 * RiskLevelDescriptorGroup is itself a list of impact descriptions, with the descriptor's fields
 * added on top.
 */
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;


namespace Evsavik.Dtos.Audits.RiskDtos
{
    public class RiskLevelDescriptor 
    {
        public int Id { get; set; }

        public string Description { get; set; }
        public int UserId { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool? IsActive { get; set; }
        public List<RiskLevelImpactDescription> RiskLevelImpactDescriptions { get; set; }
    }

    /// <summary>
    /// Derives from ViewModelBase so that Color, the only property here that calls
    /// OnPropertyChanged, can refresh bound views after the item is shown. Changes to the other
    /// properties are not announced.
    /// </summary>
    public class RiskLevelImpactDescription : ViewModelBase
    {
        public int Id { get; set; }
        public int RiskLevelDescriptorId { get; set; }
        public int RiskLevelImpactId { get; set; }
        public string Description { get; set; }
        public string Description1 { get; set; }
        public int UserId { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public bool? IsActive { get; set; }

        public string RiskLevelImpactName { get; set; }

        private string _color;

        public string Color
        {
            get { return _color; }
            set { this._color = value; OnPropertyChanged(nameof(Color)); }
        }
    }

    /// <summary>
    /// Because a group is a List, it holds its items directly. The RiskLevelImpactDescriptions
    /// field below is a separate list, so items added to one do not show up in the other.
    /// </summary>
    public class RiskLevelDescriptorGroup : List<RiskLevelImpactDescription>
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int UserId { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool? IsActive { get; set; }
        /// <summary>
        /// This is a public field, not a property, and it starts as an empty list rather than null.
        /// </summary>
        public List<RiskLevelImpactDescription> RiskLevelImpactDescriptions = new List<RiskLevelImpactDescription>();
    }

    public class RiskLevelImpact
    {        
        public int Id { get; set; }
        public string Description { get; set; }
        public int UserId { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool? IsActive { get; set; }
    }



}
