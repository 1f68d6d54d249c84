/*
 * Downloads the per-screen filter configuration for the current study and rebuilds the local
 * filter-by-screen and filter-dependency tables. PostFiltrosInfo posts the study request, clears
 * both tables, and hands each of the first four screens to MT_PersisteFiltros_x_Pantalla. That
 * method stores the screen's grouping settings, its dependency rows and its filter rows. When the
 * caller passes the previously stored filters, their selected values are copied onto matching new
 * rows; otherwise initial breadcrumbs are created. The constructor reads App.CurrentUser and
 * App.DNSettings without null checks, so both must be set first.
 */
using StoreExecution.Models;
using StoreExecution.Models.RequestFILTROS_X_PANTALLA;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;


namespace StoreExecution.Servicios
{
    public class Filtros_x_PantallaAPI : BaseAPI
    {
        #region Constructor
        public Filtros_x_PantallaAPI()
        {
            #region Carga
            _objRequest = Mt_CreaQR_Filtros();
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlPantallas;
            #endregion
        }
        #endregion

        #region Variables
        private string _tokenId;
        private QueryRequest _objRequest;
        private string _Result;
        private string UrlServicio;
        #endregion
        #region Methods

        /// <summary>
        /// Returns "OK" when the response is null or was processed, or the exception message when
        /// parsing or storing throws. Only indices 0 to 3 are read, so a five-screen response
        /// stores four screens. A null element, or one with no Setting, is skipped.
        /// </summary>
        public async Task<string> PostFiltrosInfo(List<TB_Filtros_X_Pantalla> filtrosActualizados = null)
        {
            _Result = await Post(UrlServicio, _tokenId, _objRequest);
            if (_Result != null)
            {

                try
                {                   
                    var ResultadoFilter = RequestFiltrosXPantalla.FromJson(_Result.ToString());

                    if (ResultadoFilter != null)
                    {
                            // Both tables are cleared only after the response parsed, and before
                            // any screen is written.
                            App.DbUtiles.LimpiarTB_Filtros_X_Pantalla();
                            App.DbUtiles.Limpiar_TB_Dependencias_x_Filtro();
                            if (ResultadoFilter.Length > 0)
                            {
                                if (ResultadoFilter[0] != null && ResultadoFilter[0].Setting != null)
                                {
                                    MT_PersisteFiltros_x_Pantalla(ResultadoFilter[0], filtrosActualizados);

                                }
                            }
                            if (ResultadoFilter.Length > 1)
                            {
                                if(ResultadoFilter[1] != null && ResultadoFilter[1].Setting != null)
                                {

                                    MT_PersisteFiltros_x_Pantalla(ResultadoFilter[1], filtrosActualizados);
                                }



                            }
                            if (ResultadoFilter.Length > 2)
                            {

                                if (ResultadoFilter[2] != null && ResultadoFilter[2].Setting != null)
                                {
                                    MT_PersisteFiltros_x_Pantalla(ResultadoFilter[2], filtrosActualizados);
                                }
                            }
                            if (ResultadoFilter.Length > 3)
                            {

                                if (ResultadoFilter[3] != null && ResultadoFilter[3].Setting != null)
                                {
                                    MT_PersisteFiltros_x_Pantalla(ResultadoFilter[3], filtrosActualizados);
                                }
                            }
                            // Called once, after every screen has been written and before
                            // breadcrumbs are built.
                            App.DbUtiles.Mt_ActualizarParents();
                        
                    }

                    else
                    {
                        // A null parse result leaves both tables as they were and only notifies
                        // the user.
                        DNUtils.Notificar("Configuración de pantallas recibida incorrecta", 5);

                    }
                    // Initial breadcrumbs are built only when no previous selections were passed
                    // in.
                    if (filtrosActualizados == null)
                    {
                        App.DbUtiles.MT_CrearBreadCrumbs_iniciales();
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message.ToString();

                }
            }
            return "OK";

        }


        /// <summary>
        /// Crear modelo
        /// </summary>
        /// <returns></returns>
        private static QueryRequest Mt_CreaQR_Filtros()
        {


            return new QueryRequest
            {
                Filters = new List<EntityDto> { },
                EstudioId = App.DNSettings.P_EstudioId
            };



        }

        /// <summary>
        /// Errors are written to the console and swallowed, so a bad Setting stops only the
        /// remaining filters of that screen; the other screens are still processed by the caller.
        /// </summary>
        private void MT_PersisteFiltros_x_Pantalla(RequestFiltrosXPantalla _Pantalla, List<TB_Filtros_X_Pantalla> filtrosActualizados = null)
        {
            // The screen's order, stored on every filter row this screen produces.
            short NuOrdenFiltroPantalla = Convert.ToInt16(_Pantalla.Orden);
            try
            {
                var ObjSettings = DetalleFiltros.FromJson(_Pantalla.Setting);
                // A grouping entry overwrites the grouper id and name in the shared settings;
                // across several screens, the last screen that has one wins.
                if(ObjSettings.Agrupador != null)
                {
                    var Settin = App.DNSettings;
                    Settin.P_AgrupadorId = ObjSettings.Agrupador.ObjectTypeId.ToString();
                    Settin.P_AgrupadorNombre = ObjSettings.Agrupador.Name;
                    App.DbUtiles.Mt_Update_Settings(Settin);
                }

                if(ObjSettings.Filters != null)
                {
                    foreach (var item in ObjSettings.Filters)
                    {

                        if (item.Dependencies != null)
                        {
                            var Hijo = item.ObjectTypeId;
                            // One dependency row per parent type of the filter, recorded with the
                            // screen name, child type, filter id and level.
                            foreach (var Padre in item.Dependencies)
                            {
                                var ObjInsertD = new TB_Dependencias_x_Filtro() { Pantalla = _Pantalla.Name, TipoHijo = Hijo.ToString(), Id = item.Id, TipoPadre = Padre.ObjectTypeId.ToString(), Nivel = Convert.ToInt32(item.Nivel) };
                                App.DbUtiles.Mt_Insert_TB_Dependencias_x_Filtro(ObjInsertD);

                            }
                        }

                        var ObjInsert = new TB_Filtros_X_Pantalla()
                        {
                            Cof_Pantalla = _Pantalla.Name,
                            Cof_OrdenFiltroPantalla = Convert.ToInt16(item.Order),
                            ObjectType = (item.ObjectTypeId.ToString()).Trim(),
                            ParentType = "",
                            Text = item.Text,
                            Enable = item.Enable,
                            FilterRequiered = item.FilterRequired,
                            Visible = item.Visible,
                            ID = item.Id,
                            Nivel = item.Nivel.ToString(),
                            Type = item.Type,
                            Alcance = item.Default,
                            Cof_OrdenPantalla = NuOrdenFiltroPantalla
                        };
                        // A previous selection carries over when type, object type and screen name
                        // all match; the first match wins.
                        if (filtrosActualizados != null)
                        {
                            var itemFiltroEnTmp = filtrosActualizados.FirstOrDefault(f => f.Type == ObjInsert.Type && f.ObjectType == ObjInsert.ObjectType && f.Cof_Pantalla == ObjInsert.Cof_Pantalla);
                            if (itemFiltroEnTmp != null)
                                ObjInsert.ValorSeleccionado = itemFiltroEnTmp.ValorSeleccionado;
                        }
                        App.DbUtiles.Mt_Update_TB_Filtros_X_Pantalla(ObjInsert);

                    }
                }
               

            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        #endregion
    }
}
