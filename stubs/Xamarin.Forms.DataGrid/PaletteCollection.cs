// Stand-in for Xamarin.Forms.DataGrid (IColorProvider, PaletteCollection): the row colours, taken in turn.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public interface IColorProvider
    {
        Color GetColor(int rowIndex, object item);
    }

    public class PaletteCollection : List<Color>, IColorProvider
    {
        public Color GetColor(int rowIndex, object item)
        {
            return Count > 0 ? this[rowIndex % Count] : Color.White;
        }
    }
}
