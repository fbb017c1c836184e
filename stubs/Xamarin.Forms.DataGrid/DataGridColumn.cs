// Stand-in for the NuGet package Xamarin.Forms.DataGrid (not served here): only the members this app calls.
namespace Xamarin.Forms.DataGrid
{
    /// <summary>
    /// One column: its header, and either the property of the row item it shows as text or a
    /// template for its cells.
    /// </summary>
    public class DataGridColumn : BindableObject
    {
        public string Title { get; set; }

        public string PropertyName { get; set; }

        public GridLength Width { get; set; } = GridLength.Star;

        public LayoutOptions HorizontalContentAlignment { get; set; } = LayoutOptions.Center;

        public DataTemplate CellTemplate { get; set; }
    }
}
