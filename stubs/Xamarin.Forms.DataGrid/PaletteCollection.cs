// Stand-in for the NuGet package Xamarin.Forms.DataGrid (not served here): only the members this app calls.
namespace Xamarin.Forms.DataGrid
{
    using System.Collections.Generic;

    /// <summary>
    /// Colours that the rows take in turn.
    /// </summary>
    public class PaletteCollection : List<Color>
    {
        public Color GetColor(int rowIndex)
        {
            return Count == 0 ? Color.Default : this[rowIndex % Count];
        }
    }
}
