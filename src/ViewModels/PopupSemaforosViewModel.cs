/*
 * Loads the semaphore ranges for a selected tile and groups them by category into rows for
 * display. MT_GetSemaforoAsync first reads the ranges from the local database. If none are stored,
 * it calls FiltrosAPI.PostSemaforsInfo under a loading dialog and reads again. Each Categoria
 * group becomes a Cl_lineaSemaforo whose Botones hold that group's items, and the rows are
 * appended to ListaLineasSemaforo. The method returns false when there is no connection or the
 * refreshed list is empty.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using StoreExecution.Servicios;
using StoreExecution.Code;
using Acr.UserDialogs;

namespace StoreExecution.ViewModels
{ 
    public class PopupSemaforosViewModel : BaseViewModel
    {        
       
        ObservableCollection<Cl_lineaSemaforo> listaLineasSemaforo;
        public ObservableCollection<Cl_lineaSemaforo> ListaLineasSemaforo
        {
            get => listaLineasSemaforo;
            set
            {
                listaLineasSemaforo = value;
                OnPropertyChanged("ListaLineasSemaforo");
            }
        }

        #region METODOS
        public PopupSemaforosViewModel()
        {
            // Set on the field without a notification; later rows are appended to this same
            // instance.
            listaLineasSemaforo = new ObservableCollection<Cl_lineaSemaforo>();                        
        }       
         
        public async Task<bool> MT_GetSemaforoAsync(string NombreTileSeleccionado)
        {
            // The connection is checked before the local data, so offline calls return false even
            // when ranges are already stored.
            if (!DNUtils.ValidarConexion())
                return false;
           
            List<Models.TB_Semaforos> semaforos = App.DbUtiles.Obtener_RangosSemaforo(NombreTileSeleccionado);

            // A null or empty local result triggers the server refresh; the refresh happens at
            // most once per call.
            if (semaforos == null || (semaforos != null && !semaforos.Any()))
            {
                using (UserDialogs.Instance.Loading("Consultando semáforos"))
                {
                    var apiFiltros = new FiltrosAPI();
                    await apiFiltros.PostSemaforsInfo();
                }
                
                semaforos = App.DbUtiles.Obtener_RangosSemaforo(NombreTileSeleccionado);
            }

            // An empty list after the refresh ends the call with false.
            if (semaforos?.Count == 0)
                return false;

            // Ranges with Categoria A, A, B give two rows: A with two buttons, then B with one, in
            // order of first appearance.
            var grupoBotonesSemaforo = semaforos.GroupBy(semaforo => semaforo.Categoria);

            if (grupoBotonesSemaforo.Any())
            {
                foreach (var grupo in grupoBotonesSemaforo)
                {
                    Cl_lineaSemaforo ObjCl_lineaSemaforo = new Cl_lineaSemaforo();
                    ObjCl_lineaSemaforo.TituloCategoria = grupo.Key;
                    ObjCl_lineaSemaforo.Botones = new ObservableCollection<Models.TB_Semaforos>();

                    foreach (var item in grupo)
                    {
                        ObjCl_lineaSemaforo.Botones.Add(item);
                    }

                    // Rows are appended to whatever the collection already holds.
                    listaLineasSemaforo.Add(ObjCl_lineaSemaforo);
                }
                // The collection already raises an event for each Add; this extra notification
                // refreshes bindings on the property itself.
                OnPropertyChanged("ListaLineasSemaforo");

            }
                        
            return true;
                        
        }
        #endregion
    }

    /// <summary>
    /// One display row: a category title and its ranges. TituloCategoria raises no change
    /// notification, so it is set before the row is added.
    /// </summary>
    public class Cl_lineaSemaforo : BaseViewModel
    {
        public string TituloCategoria { get; set; }

        ObservableCollection<Models.TB_Semaforos> botones;        
        public ObservableCollection<Models.TB_Semaforos> Botones { get => botones; set { botones = value; OnPropertyChanged("Botones"); } }
    }
}
