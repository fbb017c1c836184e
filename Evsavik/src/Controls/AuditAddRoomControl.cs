namespace Evsavik.Controls
{
    /// <summary>
    /// Pop-up of the mattress audit page for adding a room: the same pop-up as AddRoomControl
    /// (its number and mattress type go to MatressInformationViewModel, whose AddRoomCommand saves the room).
    /// </summary>
    public class AuditAddRoomControl : AddRoomControl
    {
    }
}
