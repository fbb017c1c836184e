/*
 * Household within a home, holding both a Home reference and a non-nullable HomeId that reads as 0
 * when unset, plus a lookup key and a name.
 */
using System.ComponentModel.DataAnnotations;

namespace Evsavik.Dtos
{
    public class Household
    {
        public string Description { get; set; }
        public virtual Home Home { get; set; }
        public int HomeId { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
    }
}
