/*
 * Pairs a room type identifier with its name.
 */
namespace Evsavik.Dtos
{
    public class RoomType
    {
        public int Id { get; set; }
        public string RoomTypeName { get; set; }
    }
}
