namespace Evsavik.Dtos.SelectedPickerItem
{
    /// <summary>
    /// The home type chosen for a new local audit instance.
    /// </summary>
    public class SelectedHomeTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
