/*
 * A label that works as a selectable filter field. Setting SelectedItem shows the chosen
 * TB_Filtro's Name in black; clearing it shows Titulo in gray. It also carries the field's
 * options, level and parent type id for the code that builds the filters. ButtonIOS only holds a
 * reference to one such field.
 */
using System.Collections.Generic;
using StoreExecution.Models;
using StoreExecution.Servicios;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class EntryFilter : Label
    {
        public bool EsFiltroHijo { get; set; }
        public bool EsObligatorio { get; set; }
        public string TipoFiltroId { get; set; }
        public string TipoFiltroPadreId { get; set; }
        public string Default { get; set; }
        public string IdTipoFiltro { get; set; }
        public int Nivel { get; set; }

        public TB_Filtro SelectedItem
        {
            get { return selecteditem; }
            set
            {
                // Null means no selection, so the placeholder title is shown instead. Titulo must
                // already be set, or the label shows no text.
                if (value == null)
                {
                    this.Text = Titulo;
                    this.TextColor = Color.Gray;
                }
                else
                {
                    this.Text = value.Name;
                    this.TextColor = Color.Black;
                }

                selecteditem = value;
            }
        }

        private TB_Filtro selecteditem;

        public List<TB_Filtro> DataSource;

        public string Delimiter;

        public string Titulo;
    }

    public class ButtonIOS : Button
    {
        public EntryFilter Combo { get; set; }
    }
}
