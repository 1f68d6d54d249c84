/*
 * Backs a searchable pick-list of filter options. The full list is kept aside, and setting
 * FiltroParcial replaces the bound ListaOpciones. It keeps the items whose Name contains the typed
 * text, ignoring case, or restores the full list when the text is empty. Choosing a non-null
 * FiltroSeleccionado raises Ev_seleccion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using StoreExecution.Models;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class PopupSeleccionFiltroViewModel : BaseViewModel
    {
        public event EventHandler Ev_seleccion;
        TB_Filtro filtroSeleccionado;        
        public TB_Filtro FiltroSeleccionado
        {
            get => filtroSeleccionado;
            set
            {
                filtroSeleccionado = value;
                OnPropertyChanged("FiltroSeleccionado");

                // The chosen item travels as the event's sender, with null arguments; clearing the
                // selection raises nothing.
                if (value != null)

                    Ev_seleccion?.Invoke(value, null);
            }
        }

        ObservableCollection<TB_Filtro> listaOpciones = new ObservableCollection<TB_Filtro>();
        public ObservableCollection<TB_Filtro> ListaOpciones { get => listaOpciones; set { listaOpciones = value; OnPropertyChanged("ListaOpciones"); } }

        /// <summary>
        /// The unfiltered options; every search rebuilds ListaOpciones from this list, never from
        /// the current filtered one.
        /// </summary>
        List<TB_Filtro> listaOpcionesTotal;

        string filtroParcial;
        public string FiltroParcial
        {
            get => filtroParcial;
            set
            {
                filtroParcial = value;
                OnPropertyChanged("FiltroParcial");

                if (!string.IsNullOrEmpty(filtroParcial))
                {
                    // Both sides are upper-cased, so typing "nor" keeps an option named "Zona
                    // Norte".
                    ListaOpciones = new ObservableCollection<TB_Filtro>(listaOpcionesTotal.Where(p => p.Name.ToUpper().Contains(filtroParcial.ToUpper())));
                }
                else
                    ListaOpciones = new ObservableCollection<TB_Filtro>(listaOpcionesTotal);

            }
        }

        string titulo;
        public string Titulo
        {
            get => titulo;
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        #region METODOS
        public PopupSeleccionFiltroViewModel(List<TB_Filtro> _listaOpciones, string strTitulo)
        {

            listaOpcionesTotal = _listaOpciones;
            // Only the text before the first '-' becomes the title, so "Ciudad-Nivel 2" shows
            // "Ciudad". A title without '-' is used whole, and a null title leaves Titulo unset.
            string[] partes = strTitulo?.Split('-');
            if (partes != null && partes.Length > 0)
                Titulo = partes[0];

            ListaOpciones = new ObservableCollection<TB_Filtro>(_listaOpciones);
        }
        #endregion
    }
}
