// Stand-in for Xamarin.Forms.DataGrid (PaletteCollection): the row colours.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public class PaletteCollection : List<Color>
    {
    }
}
