/*
 * Table mapped with only an integer Id primary key.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class DiscusionSendToHospitalEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
