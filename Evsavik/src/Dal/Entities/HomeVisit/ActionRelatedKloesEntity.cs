/*
 * Plain class with no key attribute that links an action to a section and KloeId, with a second
 * string action id in NewActionId.
 */
namespace Evsavik.Dal.Entities.HomeVisit
{
    public class ActionRelatedKloesEntity
    {
        
        public int Id { get; set; }
        public int ActionId { get; set; }
        public int SectionId { get; set; }
        public int KloeId { get; set; }
        public string NewActionId { get; set; }
    }
}
