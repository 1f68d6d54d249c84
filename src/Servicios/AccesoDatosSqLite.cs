using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SQLite;
using StoreExecution.Interfaces;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.TABLEROGESTIONAUDITORIAS;
using Xamarin.Forms;

namespace StoreExecution.Servicios
{
    /// <summary>
    /// Disposing an instance closes its connection and sets it to null, so every method that checks
    /// m_conexion afterwards takes its early return instead of touching the database.
    /// </summary>
    public class AccesoDatosSqLite : IDisposable
    {


        #region "Declaraciones"
        /// <summary>
        /// Set once by the constructor and cleared only by Dispose; nearly every public method
        /// tests it for null first and then returns null, 0, false, an empty list or a placeholder,
        /// depending on its return type.
        /// </summary>
        private SQLiteConnection m_conexion;
        /// <summary>
        /// Static, so one lock serializes database work across every instance, including the
        /// App.DbUtiles instance that some methods here call into. Monitor locks are re-entrant, so
        /// a method that holds the lock can call another locking method on the same thread without
        /// blocking itself.
        /// </summary>
        private static readonly object m_ControlBloqueo = new object();
        /// <summary>
        /// Guards Dispose(bool) so the connection is released at most once per instance, even when
        /// Dispose is called repeatedly.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Shared placeholder audit handed out by the map and lookup methods when nothing is found
        /// or a query fails. The same object is returned each time, so a caller that changes its
        /// fields changes what later callers receive. Its dates are DateTime's default value and
        /// its coordinates are the text "0".
        /// </summary>
        private readonly TB_MyDashboard_Auditorias dummyTBMyDashboardAuditorias = new TB_MyDashboard_Auditorias() { Latitud = "0", Longitud = "0", Color = "#FBC02D", Nombre = "No data", Alertas = "0", Canal = "0", Distancia = 0, EsNuevo = true, Fecha = new DateTime().Date.ToString(), Id = "0", Nota = 0, interviewId = "0", Vendedor = "0", TipoTienda = "0", TB_MyDashboard_AuditoriasId = 0, Thumbnail = "", FechaAuditoria = new DateTime().Date, Fecha_Comparar = new DateTime().Date };
        #endregion "Declaraciones"
        #region "Constructor"

        /// <summary>
        /// Builds a ready store: first the platform connection, then the schema. Any exception from
        /// either step propagates to whoever creates the instance, so construction either yields a
        /// working store or throws.
        /// </summary>
        public AccesoDatosSqLite()
        {
            try
            {
                // ISQLitePlatform is resolved through Xamarin's DependencyService, so each
                // platform project supplies the database file and its connection. If no
                // implementation is registered, Get returns null and the GetConnection call
                // throws.
                m_conexion = DependencyService.Get<ISQLitePlatform>().GetConnection();

                // Tables are created before the constructor returns, so every other method can
                // assume its table exists, unless MT_EliminarTablas has dropped the tables in the
                // meantime.
                MT_CrearTablas();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region "Usuario"
        /// <summary>
        /// Copies every TB_Usuario row into a new list. Returns null only when there is no
        /// connection, and an empty list when the table has no rows; query errors are rethrown.
        /// </summary>
        public List<TB_Usuario> ObtenerUsuarios()
        {
            List<TB_Usuario> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE USUARIOS
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = new List<TB_Usuario>(m_conexion.Table<TB_Usuario>());
                }


                catch (Exception er)
                {
                    throw;
                }
            }

            return val;

        }

        public TB_Usuario ObtenerUsuarioId(Int32 _UsuarioId)
        {
            TB_Usuario val = null;
            if (m_conexion is null)
                return val;

            lock (m_ControlBloqueo)
            {
                try
                {
                    // Returns the first user whose UsuarioId equals the argument, or null when
                    // none matches.
                    val = m_conexion.Table<TB_Usuario>().Where(t => t.UsuarioId == _UsuarioId).FirstOrDefault();
                }


                catch (Exception er)
                {
                    throw;
                }
            }

            return val;

        }
        public TB_Usuario Mt_GetFirstUser()
        {
            TB_Usuario item = null;
            if (m_conexion is null)
                return item;

            lock (m_ControlBloqueo)
            {
                try
                {
                    // Sorting by ExpirationTime descending picks the user whose expiration is
                    // latest: with rows expiring at 10:00 and 12:00, the 12:00 row comes back.
                    // Returns null when the table is empty.
                    item = m_conexion.Table<TB_Usuario>().OrderByDescending(t => t.ExpirationTime).Select(t => { return t; }).FirstOrDefault();
                }
                catch (Exception er)
                {
                    throw;
                }
            }

            return item;

        }




        /// <summary>
        /// Looks up a filter definition for one object type, type and screen. All three values must
        /// match exactly, and when several rows qualify the first one returned wins. Returns null
        /// when nothing matches.
        /// </summary>
        public TB_Filtros_X_Pantalla ConsularFiltroXPantalla(string objectype, string type, string pantalla)
        {
            TB_Filtros_X_Pantalla val = null;
            if (m_conexion is null)
                return val;

            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_Filtros_X_Pantalla>().FirstOrDefault(f => f.ObjectType == objectype && f.Type == type && f.Cof_Pantalla == pantalla);
                }


                catch (Exception er)
                {
                    throw;
                }
            }

            return val;
        }
        /// <summary>
        /// Updates an existing user and returns its UsuarioId. Returns 0 when the connection or
        /// argument is null, or when Update touched no row, for example a user whose key is not yet
        /// in the table. Unlike Mt_Insertar_Usuario, this method never inserts.
        /// </summary>
        public int Mt_Update_TB_Usuario(TB_Usuario parameter)
        {
            int indentity = 0, resultado = 0, error = 0;
            if (m_conexion is null || parameter == null)
                return indentity;

            try
            {
                lock (m_ControlBloqueo)
                {

                    //resultado 
                    resultado = m_conexion.Update(parameter);
                }

                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    indentity = parameter.UsuarioId;
            }

            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return indentity;
            else
                return 0;
        }

        /// <summary>
        /// Works as an upsert keyed on UsuarioId. On success it returns the same object, and it
        /// returns null when the affected-row count is 0. When the connection or argument is null
        /// it returns the argument unchanged, so the return value alone cannot tell that case apart
        /// from success.
        /// </summary>
        public TB_Usuario Mt_Insertar_Usuario(TB_Usuario ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                // A zero key is treated as a new record and goes to Insert. A nonzero key that is
                // absent from the table updates 0 rows and therefore yields a null result rather
                // than an insert.
                if (ObjInsertar.UsuarioId != 0)
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Update(ObjInsertar);
                    }

                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        _ = ObjInsertar.UsuarioId;
                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(ObjInsertar);
                    }

                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        _ = ObjInsertar.UsuarioId;
                }

            }
            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Deletes every user row. resultado is never assigned after it is initialised, so the
        /// method returns true whenever DeleteAll does not throw and false only when there is no
        /// connection. The other Limpiar methods below follow the same shape.
        /// </summary>
        public bool LimpiarTB_Usuario()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Usuario>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }
        #endregion "Usuario"

        #region "CategoriaEstudio"
        /// <summary>
        /// Reports how many study categories are stored, and serves as a has-data check. A result
        /// of 0 means the table is empty or there is no connection.
        /// </summary>
        public int YaConsultada_TB_CategoriasEstudio()
        {
            int val = 0;
            if (m_conexion is null)
                return val;

            lock (m_ControlBloqueo)
            {
                try
                {
                    // The count is taken twice. With 7 rows the test passes and the second count
                    // returns 7; with an empty table val simply stays 0.
                    if (m_conexion.Table<TB_CategoriasEstudio>().Count() > 0)
                    {
                        val = m_conexion.Table<TB_CategoriasEstudio>().Count();
                    }
                }


                catch (Exception er)
                {
                    throw;
                }
            }
            return val;
        }
        #endregion "CategoriaEstudio"

        #region "CategoriaEstudio"
        /// <summary>
        /// Upsert keyed on TB_CategoriasEstudioId: a nonzero key updates, a zero key inserts.
        /// Returns the key read from the object afterwards, or 0 when no row was affected or the
        /// input or connection is null. A 0 result therefore does not by itself separate failure
        /// from an insert whose object still carries key 0.
        /// </summary>
        public int Mt_Update_TB_CategoriasEstudio(TB_CategoriasEstudio parameter)
        {
            int indentity = 0, resultado = 0, error = 0;
            if (m_conexion is null || parameter == null)
                return indentity;

            //ACA DEBO TENER LA LISTA DE CategoriaEstudio
            try
            {
                if (parameter.TB_CategoriasEstudioId != 0)
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Update(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_CategoriasEstudioId;
                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_CategoriasEstudioId;
                }
            }

            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return indentity;
            else
                return 0;
        }

        /// <summary>
        /// Returns the categories whose TB_EstudioId equals the argument. The result is an empty
        /// list when none match and null only when there is no connection.
        /// </summary>
        public List<TB_CategoriasEstudio> Obtener_TB_CategoriasEstudio_x_EstudioId(long _EstudioId)
        {
            List<TB_CategoriasEstudio> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE CategoriaEstudio
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = new List<TB_CategoriasEstudio>(m_conexion.Table<TB_CategoriasEstudio>().Where(p => p.TB_EstudioId == _EstudioId));
                }


                catch (Exception er)
                {
                    throw;
                }
            }

            return val;

        }

        /// <summary>
        /// Removes all category rows. Returns true unless there is no connection, and rethrows any
        /// delete failure.
        /// </summary>
        public bool LimpiarTB_CategoriasEstudio()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_CategoriasEstudio>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }



        #endregion "CategoriaEstudio"

        #region "TB_ItemsEstudio"

        /// <summary>
        /// Returns the items of one category, matched on TB_CategoriasEstudioId, or an empty list
        /// when the category has none.
        /// </summary>
        public List<TB_ItemsCategoriaEstudio> Obtener_TB_ItemsCategoriaEstudio_x_Categoria(int _CategoriaId)
        {
            List<TB_ItemsCategoriaEstudio> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_ItemsCategoriaEstudio
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = new List<TB_ItemsCategoriaEstudio>(m_conexion.Table<TB_ItemsCategoriaEstudio>().Where(p => p.TB_CategoriasEstudioId == _CategoriaId));
                }


                catch (Exception er)
                {
                    throw;
                }
            }

            return val;

        }

        /// <summary>
        /// Same upsert pattern as the category method, keyed on TB_ItemsCategoriaEstudioId: a
        /// nonzero key goes to Update, a zero key to Insert, and the return is the key or 0.
        /// </summary>
        public int Mt_Update_TB_ItemsCategoriaEstudio(TB_ItemsCategoriaEstudio parameter)
        {
            int indentity = 0, resultado = 0, error = 0;
            if (m_conexion is null || parameter == null)
                return indentity;

            //ACA DEBO TENER LA LISTA DE TB_ItemsCategoriaEstudio
            try
            {
                if (parameter.TB_ItemsCategoriaEstudioId != 0)
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Update(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_ItemsCategoriaEstudioId;
                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_ItemsCategoriaEstudioId;
                }
            }

            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return indentity;
            else
                return 0;
        }

        /// <summary>
        /// Finds one item by its key. A missing key returns null, while a query exception returns a
        /// new item whose Ite_Name carries a no-data message, so callers need to handle both forms.
        /// </summary>
        public TB_ItemsCategoriaEstudio Obtener_TB_ItemsCategoriaEstudio_x_Id(Int32 itemsCategoriaEstudioId)
        {
            TB_ItemsCategoriaEstudio val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_ItemsCategoriaEstudio
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_ItemsCategoriaEstudio>().Where(p => p.TB_ItemsCategoriaEstudioId == itemsCategoriaEstudioId).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_ItemsCategoriaEstudio() { Ite_Name = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        /// <summary>
        /// Empties the category-items table; returns true unless there is no connection, and
        /// rethrows any delete failure.
        /// </summary>
        public bool LimpiarTB_ItemsCategoriaEstudio()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_ItemsCategoriaEstudio>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }

        #endregion "TB_ItemsEstudio"

        #region "Trends"
        /// <summary>
        /// Upsert keyed on TB_TrendId, with the same return rule as the other Mt_Update methods:
        /// the key on success, 0 when no row was affected or the input is missing.
        /// </summary>
        public int Mt_Update_TB_Trends(TB_Trend parameter)
        {
            int indentity = 0, resultado = 0, error = 0;
            if (m_conexion is null || parameter == null)
                return indentity;

            try
            {
                if (parameter.TB_TrendId != 0)
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Update(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_TrendId;
                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_TrendId;
                }
            }

            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return indentity;
            else
                return 0;
        }

        /// <summary>
        /// Returns the trend rows linked to one category item through TB_ItemCategoriasEstudioId,
        /// or an empty list when there are none.
        /// </summary>
        public List<TB_Trend> Obtener_TB_Trends_x_ItemCategoria(int _ItemCategoriaId)
        {
            List<TB_Trend> val = null;
            if (m_conexion is null)
                return val;

            lock (m_ControlBloqueo)
            {
                try
                {
                    val = new List<TB_Trend>(m_conexion.Table<TB_Trend>().Where(p => p.TB_ItemCategoriasEstudioId == _ItemCategoriaId));
                }


                catch (Exception er)
                {
                    throw;
                }
            }

            return val;

        }

        /// <summary>
        /// Empties TB_Trend; true unless there is no connection, failures rethrown.
        /// </summary>
        public bool LimpiarTB_Trend()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Trend>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }
        #endregion "Trends"

        #region "TB_Filtros_X_Pantalla"

        /// <summary>
        /// Empties the screen-filter definitions; true unless there is no connection. Selections
        /// stored in ValorSeleccionado are lost along with the rows.
        /// </summary>
        public bool LimpiarTB_Filtros_X_Pantalla()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Filtros_X_Pantalla>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns every screen filter that currently holds a selection, across all screens: the
        /// rows whose valorSeleccionado is neither NULL nor empty. Mt_Limpiar_Seleccionados writes
        /// '' into that column, so cleared rows drop out of this result.
        /// </summary>
        public List<TB_Filtros_X_Pantalla> ObtenerTB_Filtros_X_PantallaSeleccion()
        {
            List<TB_Filtros_X_Pantalla> val = null;

            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_Filtros_X_Pantalla
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format(@"select * from TB_Filtros_X_Pantalla where valorSeleccionado is not null and valorSeleccionado != ''");
                    val = m_conexion.Query<TB_Filtros_X_Pantalla>(query);
                }


                catch (Exception er)
                {

                    throw er; ;
                }


            }

            return val;


        }

        /// <summary>
        /// Upsert keyed on TB_Filtros_X_PantallaId, with the same return rule as the other
        /// Mt_Update methods: the key on success, 0 when no row was affected or the input or
        /// connection is null.
        /// </summary>
        public int Mt_Update_TB_Filtros_X_Pantalla(TB_Filtros_X_Pantalla parameter)
        {
            int indentity = 0, resultado = 0, error = 0;
            if (m_conexion is null || parameter == null)
                return indentity;

            try
            {
                if (parameter.TB_Filtros_X_PantallaId != 0)
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Update(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_Filtros_X_PantallaId;
                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.TB_Filtros_X_PantallaId;
                }
            }

            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return indentity;
            else
                return 0;
        }

        /// <summary>
        /// Returns all filter definitions of one screen in Cof_OrdenFiltroPantalla order, the same
        /// order in which CargarFiltrosDefault walks them. The screen name is passed as a bound
        /// parameter, and null is sent as an empty string, which matches only rows with an empty
        /// cof_pantalla.
        /// </summary>
        public List<TB_Filtros_X_Pantalla> Obtener_TB_Filtros_X_Pantalla(string _Pantalla)
        {
            List<TB_Filtros_X_Pantalla> val = null;

            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_Filtros_X_Pantalla
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = @"select * from TB_Filtros_X_Pantalla where cof_pantalla = ? order by Cof_OrdenFiltroPantalla";
                    val = m_conexion.Query<TB_Filtros_X_Pantalla>(query, _Pantalla ?? string.Empty);
                }


                catch (Exception er)
                {

                    throw er; ;
                }


            }

            return val;


        }


        /// <summary>
        /// Rebuilds a screen's last selection as TB_Filtro objects, with Type taken from ObjectType
        /// and Id from the selected value when DNUtils.IsNumeric accepts it. A row with ObjectType
        /// "7" and ValorSeleccionado "42" gives Type "7", Id 42, while a value of "abc" gives Id 0.
        /// When nothing is selected the method returns null, not an empty list.
        /// </summary>
        public List<TB_Filtro> ObtenerUltimoFiltros(string _Pantalla)
        {
            List<TB_Filtro> val = null;

            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_Filtros_X_Pantalla
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = @"select * from TB_Filtros_X_Pantalla where cof_pantalla = ? and valorSeleccionado is not null and valorSeleccionado != '' order by Cof_OrdenFiltroPantalla";
                    var ListaFiltros = m_conexion.Query<TB_Filtros_X_Pantalla>(query, _Pantalla ?? string.Empty);


                    // Returning from inside the lock still releases it, because lock expands to
                    // try/finally.
                    if (ListaFiltros?.Count > 0)
                    {
                        return ListaFiltros.Select(f => new TB_Filtro { Type = f.ObjectType, Id = DNUtils.IsNumeric(f.ValorSeleccionado) ? Convert.ToInt32(f.ValorSeleccionado) : 0 }).ToList();
                    }
                    else return null;

                }


                catch (Exception er)
                {

                    throw er; ;
                }


            }

            return val;


        }

        /// <summary>
        /// Returns true only when both TB_Filtros_X_Pantalla and TB_Filtro hold at least one row.
        /// Each probe reads at most one row because of LIMIT 1, so the check stays cheap on large
        /// tables.
        /// </summary>
        public bool FiltrosConsultados()
        {
            List<TB_Filtros_X_Pantalla> val = null;

            if (m_conexion is null)
                return false;

            //ACA DEBO TENER LA LISTA DE TB_Filtros_X_Pantalla
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format(@"select * from TB_Filtros_X_Pantalla Limit 1");
                    val = m_conexion.Query<TB_Filtros_X_Pantalla>(query);
                    if (val?.Count > 0)
                    {
                        query = string.Format(@"select * from TB_Filtro Limit 1");
                        var lstTb_Filtro = m_conexion.Query<TB_Filtro>(query);
                        if (lstTb_Filtro?.Count > 0)
                            return true;
                        else
                            return false;

                    }

                }


                catch (Exception er)
                {

                    throw er; ;
                }


            }


            // Reached only when the screen-filter probe found no rows, so val?.Count is 0 here and
            // the result is false.
            if (val?.Count > 0)
            {
                return true;
            }
            else return false;
        }


        /// <summary>
        /// Returns the filter definitions of one screen that meet the alcance condition in the SQL,
        /// in Cof_OrdenFiltroPantalla order. Returns null without a connection and rethrows query
        /// errors.
        /// </summary>
        public List<TB_Filtros_X_Pantalla> Obtener_TB_Filtros_X_PantallaDefault(string _Pantalla)
        {
            List<TB_Filtros_X_Pantalla> val = null;

            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_Filtros_X_Pantalla
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = @"select * from TB_Filtros_X_Pantalla where cof_pantalla = ? and ( alcance is not null || alcance <> ' ' ) order by Cof_OrdenFiltroPantalla";
                    val = m_conexion.Query<TB_Filtros_X_Pantalla>(query, _Pantalla ?? string.Empty);
                }


                catch (Exception er)
                {

                    throw er; ;
                }


            }

            return val;


        }

        /// <summary>
        /// Copies every screen-filter definition, for all screens, into a new list.
        /// </summary>
        public List<TB_Filtros_X_Pantalla> Obtener_GetTB_Filtros_X_Pantalla_All()
        {
            List<TB_Filtros_X_Pantalla> val = null;

            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_Filtros_X_Pantalla

            lock (m_ControlBloqueo)
            {
                try
                {
                    val = new List<TB_Filtros_X_Pantalla>(m_conexion.Table<TB_Filtros_X_Pantalla>());
                }


                catch (Exception er)
                {

                    throw; ;
                }


            }

            return val;


        }

        /// <summary>
        /// Clears the selection of every filter on one screen by writing '' rather than NULL. The
        /// selection queries above exclude both values, so the rows count as unselected afterwards.
        /// </summary>
        public void Mt_Limpiar_Seleccionados(string _Pantalla)
        {
            if (m_conexion is null)
                return;

            lock (m_ControlBloqueo)
            {
                try
                {

                    string sql = "Update TB_Filtros_X_Pantalla set ValorSeleccionado = '' where Cof_Pantalla = ? ";
                    m_conexion.Execute(sql, _Pantalla ?? string.Empty);

                }

                catch (Exception er)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Stores a selected value in every row of one screen and object type; when nivel is given,
        /// only rows with that Nivel are changed. Parameters are bound by position, so the list
        /// must follow the placeholder order: value, screen, type, then nivel.
        /// </summary>
        public void Mt_Setear_Seleccionados(string _Pantalla, string _TipoFiltro, string _Valor, string nivel = null)
        {
            if (m_conexion is null)
                return;

            lock (m_ControlBloqueo)
            {
                try
                {

                    string sql = "Update TB_Filtros_X_Pantalla set ValorSeleccionado = ? where Cof_Pantalla = ? and ObjectType = ? ";
                    List<object> parametros = new List<object> { _Valor ?? string.Empty, _Pantalla ?? string.Empty, _TipoFiltro ?? string.Empty };
                    if (!string.IsNullOrEmpty(nivel))
                    {
                        // With the Nivel clause, rows that share an object type on one screen can
                        // hold different values, one per level. CargarFiltrosDefault passes a
                        // level only for object types 25 and 24.
                        sql = string.Format("{0} and Nivel = ? ", sql);
                        parametros.Add(nivel);
                    }

                    m_conexion.Execute(sql, parametros.ToArray());

                }

                catch (Exception er)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// Fills ParentType on every screen filter from Tb_Dependencias_x_Filtro, taking the
        /// TipoPadre of the first dependency whose child type and screen match; a filter with no
        /// matching dependency gets NULL. CargarFiltrosDefault reads ParentType, so this update has
        /// to run after both tables are loaded.
        /// </summary>
        public void Mt_ActualizarParents()
        {
            if (m_conexion is null)
                return;

            lock (m_ControlBloqueo)
            {
                try
                {
                    string sSQL = string.Empty;

                    // For the demo study the dependency id must also equal the filter's ID, and
                    // dependencies with id 'filtros-region' are excluded, so a filter whose ID is
                    // 'filtros-region' ends with ParentType NULL.
                    if (App.DNSettings.P_EstudioId == (int)EstudioEnum.Demo)
                    {
                        sSQL = @"Update TB_Filtros_x_pantalla set ParentType = (select TipoPadre " +
                            @" from Tb_Dependencias_x_Filtro as dos " +
                            @" where dos.TipoHijo = TB_Filtros_x_pantalla.ObjectType " +
                            @" and dos.Pantalla = TB_Filtros_x_pantalla.Cof_Pantalla " +
                            @" and dos.id != 'filtros-region' and dos.id = TB_Filtros_x_pantalla.ID Limit 1)";
                    }
                    else
                    {
                        sSQL = @"Update TB_Filtros_x_pantalla set ParentType = (select TipoPadre from " +
                            @"Tb_Dependencias_x_Filtro as dos " +
                            @"where dos.TipoHijo = TB_Filtros_x_pantalla.ObjectType " +
                            @"and dos.Pantalla = TB_Filtros_x_pantalla.Cof_Pantalla  Limit 1)";
                    }

                    m_conexion.Execute(sSQL);
                }

                catch (Exception er)
                {

                    throw;
                }
            }
        }

        #endregion

        #region "DNSettings"

        /// <summary>
        /// Reads the first stored DNSettings row. Returns null when there is none, when there is no
        /// connection, or when the query throws, because the catch swallows the error.
        /// </summary>
        public DNSettings Mt_GetFirstDNSettings()
        {
            DNSettings item = null;
            if (m_conexion is null)
                return item;
            lock (m_ControlBloqueo)
            {
                try
                {
                    item = m_conexion.Table<DNSettings>().Select(t => { return t; }).FirstOrDefault();
                }
                catch (Exception er)
                {
                    return null;
                }
            }

            return item;

        }

        /// <summary>
        /// Upsert keyed on DNSettingsId: a nonzero key updates, a zero key inserts. Returns the key
        /// afterwards, or 0 when no row was affected or the argument or connection is null.
        /// </summary>
        public int Mt_Update_Settings(DNSettings parameter)
        {
            int indentity = 0, resultado = 0, error = 0;
            if (m_conexion is null || parameter == null)
                return indentity;

            //ACA DEBO TENER LA LISTA DE DnSettingsS
            try
            {
                if (parameter.DNSettingsId != 0)
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Update(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.DNSettingsId;
                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(parameter);
                    }
                    //Evaluo si hubo error
                    if (resultado == 0)
                        error++;
                    else
                        indentity = parameter.DNSettingsId;
                }
            }

            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return indentity;
            else
                return 0;
        }

        /// <summary>
        /// Deletes every settings row; true unless there is no connection, with failures rethrown.
        /// </summary>
        public bool LimpiarDNSettings()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<DNSettings>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }

            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Maps a screen position to a screen name: the Cof_Pantalla of the first filter row whose
        /// Cof_OrdenPantalla equals Orden. Returns null when no row has that position, because ?.
        /// short-circuits, or when there is no connection, and an empty string when the query
        /// throws. Callers such as MT_CrearBreadCrumbs_iniciales test with IsNullOrEmpty to cover
        /// both cases.
        /// </summary>
        public string MT_GetOrdenPantalla(int? Orden)
        {
            string strOrden;
            if (m_conexion is null)
                return null;

            lock (m_ControlBloqueo)
            {
                try
                {
                    strOrden = m_conexion.Table<TB_Filtros_X_Pantalla>().FirstOrDefault(p => p.Cof_OrdenPantalla == Orden)?.Cof_Pantalla.ToString();

                }


                catch
                {
                    strOrden = "";
                }


            }

            return strOrden;


        }

        #endregion

        #region "TB_Dependencias_x_Filtro"

        /// <summary>
        /// Plain insert. Returns the object when one row was added and null when none was, and
        /// returns the argument itself when it or the connection is null.
        /// </summary>
        public TB_Dependencias_x_Filtro Mt_Insert_TB_Dependencias_x_Filtro(TB_Dependencias_x_Filtro ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }

                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.Id;
            }
            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Finds the dependencies in which the given type is the child, on that screen and with
        /// that filter id. Returns null both when nothing matches and when the query fails, never
        /// an empty list.
        /// </summary>
        public List<TB_Dependencias_x_Filtro> Mt_GetFiltroPadre(string _Type, string nombrePantalla, string idFiltro)
        {
            List<TB_Dependencias_x_Filtro> lstFiltroPadre = null;
            if (m_conexion is null)
                return lstFiltroPadre;

            lock (m_ControlBloqueo)
            {
                try
                {
                    lstFiltroPadre = new List<TB_Dependencias_x_Filtro>(m_conexion.Table<TB_Dependencias_x_Filtro>().Where(p => p.TipoHijo == _Type && p.Id == idFiltro && p.Pantalla == nombrePantalla)).ToList();
                }
                catch (Exception er)
                {
                    return null;
                }
            }
            if (lstFiltroPadre.Count == 0)
                return null;

            return lstFiltroPadre;

        }

        /// <summary>
        /// Lists the dependencies whose parent is _Type on a screen, leaving out the row whose Id
        /// is tipoFiltro. With nivel at its default of -1, every level is returned; otherwise only
        /// levels deeper than nivel are returned. Query failures give null.
        /// </summary>
        public List<TB_Dependencias_x_Filtro> Mt_GetFiltrosHijos(string _Type, string _Pantalla, string tipoFiltro, int nivel = -1)
        {
            List<TB_Dependencias_x_Filtro> lstFiltroHijos = null;
            if (m_conexion is null)
                return lstFiltroHijos;

            lock (m_ControlBloqueo)
            {
                try
                {

                    if (nivel != -1)
                    {
                        lstFiltroHijos = new List<TB_Dependencias_x_Filtro>(m_conexion.Table<TB_Dependencias_x_Filtro>().Where(p => p.TipoPadre == _Type && p.Pantalla == _Pantalla && p.Nivel > nivel && p.Id != tipoFiltro)).ToList();
                        // With a level given and nothing deeper found, the result is null if the
                        // parent has any dependency on this screen at all, and an empty list if it
                        // has none. So a parent whose only row is at level 0, queried with nivel
                        // 1, gives null, while an unknown parent gives an empty list.
                        if (lstFiltroHijos?.Count == 0)
                        {
                            if (m_conexion.Table<TB_Dependencias_x_Filtro>().Count(f => f.TipoPadre == _Type && f.Pantalla == _Pantalla) >= 1)
                                lstFiltroHijos = null;
                        }
                    }
                    else
                        lstFiltroHijos = new List<TB_Dependencias_x_Filtro>(m_conexion.Table<TB_Dependencias_x_Filtro>().Where(p => p.TipoPadre == _Type && p.Pantalla == _Pantalla && p.Id != tipoFiltro)).ToList();

                }
                catch (Exception er)
                {
                    return null;
                }
            }

            return lstFiltroHijos;

        }

        /// <summary>
        /// Empties the dependency table; true unless there is no connection, with failures
        /// rethrown.
        /// </summary>
        public bool Limpiar_TB_Dependencias_x_Filtro()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Dependencias_x_Filtro>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }


        #endregion "TB_Dependencias_x_Filtro"

        #region "TB_Semaforos"
        /// <summary>
        /// Empties the traffic-light ranges; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_Semaforos()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Semaforos>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Plain insert of one range row. Returns the object when a row was added and null when
        /// none was, and returns the argument unchanged when it or the connection is null.
        /// </summary>
        public TB_Semaforos Mt_Insert_Semaforo(TB_Semaforos ObjInsertar)
        {
            int resultado = 0, error = 0;
            try
            {
                if (m_conexion is null || ObjInsertar == null)
                    return ObjInsertar;

                //Inserto
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.Id;
            }
            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }


        /// <summary>
        /// Picks the traffic-light ranges used to colour a tile. A category equal to the tile name,
        /// compared in upper case, wins outright. Otherwise the ranges follow the semaphore filter
        /// selected on the current screen, and with no such selection every range row is returned.
        /// Any exception along the way yields null.
        /// </summary>
        public List<TB_Semaforos> Obtener_RangosSemaforo(string NombreTileSeleccionado)
        {
            List<TB_Semaforos> tB_Semaforoslist = null;
            if (m_conexion is null)
                return tB_Semaforoslist;

            lock (m_ControlBloqueo)
            {
                try
                {
                    // The tile name must not be null: ToUpper on null throws, and the catch below
                    // then returns null.
                    NombreTileSeleccionado = NombreTileSeleccionado.ToUpper();

                    if (m_conexion.Table<TB_Semaforos>().Where(p => p.Categoria.ToUpper() == NombreTileSeleccionado).Any())
                    {
                        tB_Semaforoslist = m_conexion.Table<TB_Semaforos>().Where(p => p.Categoria.ToUpper() == NombreTileSeleccionado).ToList();
                        return tB_Semaforoslist;
                    }
                    else
                    {
                        // SemaforObjectType is the object type under which semaphore filters are
                        // stored. It is compared below against TB_Filtros_X_Pantalla.ObjectType
                        // and TB_Filtro.Type.
                        string CodSemaforo = App.DNSettings.SemaforObjectType.ToString();
                        List<TB_Filtros_X_Pantalla> lstFiltrosUsados = new List<TB_Filtros_X_Pantalla>();

                        //Busco el Id de la Pantalla
                        string nombrePantalla = string.IsNullOrEmpty(App.PaginaActual) ? App.DbUtiles.MT_GetOrdenPantalla(1) : App.PaginaActual;

                        //Para la pantalla de detalle cambiar el nombre del reporte
                        if (nombrePantalla == App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores) + "_Detalle")
                        {
                            // On the MyStores detail view, the filters of the screen at position 2
                            // are used. A semaphore filter saved under "FiltrosDetalleMyStores" in
                            // the application properties then replaces that list completely.
                            lstFiltrosUsados = App.DbUtiles.Obtener_TB_Filtros_X_Pantalla(App.DbUtiles.MT_GetOrdenPantalla(2));
                            if (Application.Current.Properties.ContainsKey("FiltrosDetalleMyStores"))
                            {
                                //Parche para el DetalleMyStores
                                var filtrosDetalle = Application.Current.Properties["FiltrosDetalleMyStores"] as List<TB_Filtro>;
                                //Buscar el filtrodeSemaforo
                                TB_Filtro filtroSemaforo = filtrosDetalle?.Find(p => p.Type == CodSemaforo && !string.IsNullOrEmpty(p.Id_Torlelin));
                                // When such a filter is found, the list shrinks to one synthetic
                                // row carrying only the semaphore type and the stored Id_Torlelin,
                                // which are the only fields the Find below inspects.
                                if (filtroSemaforo != null)
                                {
                                    lstFiltrosUsados.Clear();
                                    lstFiltrosUsados.Add(new TB_Filtros_X_Pantalla()
                                    {
                                        ObjectType = CodSemaforo,
                                        ValorSeleccionado = filtroSemaforo.Id_Torlelin
                                    });

                                }

                            }
                        }
                        else
                        {
                            lstFiltrosUsados = App.DbUtiles.Obtener_TB_Filtros_X_Pantalla(nombrePantalla);
                        }


                        // On the Detalle screen, a TB_Filtro stored under "CanalStoreCheckTitulo"
                        // overrides the list in the same way. This check runs after the MyStores
                        // branch, so it wins when both apply.
                        if (nombrePantalla == App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle) && Application.Current.Properties.ContainsKey("CanalStoreCheckTitulo"))
                        {
                            TB_Filtro filtroSelStoreCheck = Application.Current.Properties["CanalStoreCheckTitulo"] as TB_Filtro;
                            if (filtroSelStoreCheck != null)
                            {
                                lstFiltrosUsados.Clear();
                                lstFiltrosUsados.Add(new TB_Filtros_X_Pantalla()
                                {
                                    ObjectType = CodSemaforo,
                                    ValorSeleccionado = filtroSelStoreCheck.Id_Torlelin
                                });
                            }

                        }

                        Predicate<TB_Filtros_X_Pantalla> esFiltroSemaforo = (p) => { return p.ObjectType == CodSemaforo && !string.IsNullOrEmpty(p.ValorSeleccionado); };
                        TB_Filtros_X_Pantalla FiltroUsado = lstFiltrosUsados.Find(esFiltroSemaforo);

                        if (FiltroUsado != null)
                        {
                            // The selected value is matched against TB_Filtro.Id_Torlelin to get
                            // the filter's Name, and the ranges returned are those whose
                            // upper-cased Categoria equals that Name. If no TB_Filtro matches,
                            // ObjTB_Filtro is null, reading its Name throws, and the catch returns
                            // null. GetFiltrosAll re-enters the static lock on this same thread,
                            // which Monitor allows.
                            TB_Filtro ObjTB_Filtro = App.DbUtiles.GetFiltrosAll().Find(x => x.Type == CodSemaforo && x.Id_Torlelin == FiltroUsado.ValorSeleccionado);
                            tB_Semaforoslist = m_conexion.Table<TB_Semaforos>().Where(p => p.Categoria.ToUpper() == ObjTB_Filtro.Name).ToList();
                        }
                        else
                        {
                            // No semaphore selection on the screen, so every range row is
                            // returned, across all categories.
                            tB_Semaforoslist = m_conexion.Table<TB_Semaforos>().ToList();
                        }
                        return tB_Semaforoslist;
                    }
                }


                catch (Exception er)
                {
                    tB_Semaforoslist = null;
                }
            }

            return tB_Semaforoslist;
        }


        #endregion"TB_Semaforos"

        #region "TB_Filtro"

        /// <summary>
        /// Empties TB_Filtro; true unless there is no connection, with failures rethrown.
        /// </summary>
        public bool LimpiarTB_Filtro()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Filtro>();
                }
                catch (Exception er)
                {
                    throw er;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Returns all filters ordered by Name. On failure it returns a single placeholder named
        /// "No hay datos" instead of throwing.
        /// </summary>
        public List<TB_Filtro> GetFiltrosAll()
        {
            List<TB_Filtro> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_Filtro
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_Filtro>().OrderBy(p => p.Name).ToList();
                }
                catch (Exception er)
                {
                    lst = new List<TB_Filtro>() { new TB_Filtro { Name = "No hay datos" } };
                }
            }

            return lst;

        }

        /// <summary>
        /// Creates TB_Filtro when TableExists does not find it, for example after MT_EliminarTablas
        /// has dropped it. It uses the connection directly, so it needs an instance that has not
        /// been disposed.
        /// </summary>
        public void ValidarTablaFiltro()
        {
            bool isExists = TableExists("TB_Filtro", this.m_conexion);
            if (!isExists)
            {
                this.m_conexion.CreateTable<TB_Filtro>();
            }
        }
        /// <summary>
        /// Same check for TB_Notificacion: the table is created only when sqlite_master has no
        /// entry for it.
        /// </summary>
        public void ValidarTablaNotificacion()
        {
            bool isExists = TableExists("TB_Notificacion", this.m_conexion);
            if (!isExists)
            {
                this.m_conexion.CreateTable<TB_Notificacion>();
            }
        }


        /// <summary>
        /// Empties TB_Notificacion; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_Notificacion()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Notificacion>();
                }
                catch (Exception er)
                {
                    throw er;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// There is no try block here, so an Insert exception reaches the caller directly, which
        /// has the same effect as the catch-and-rethrow used elsewhere. Returns the object when one
        /// row was added and null otherwise.
        /// </summary>
        public TB_Notificacion Mt_Insert_Notificacion(TB_Notificacion ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            lock (m_ControlBloqueo)
            {
                resultado = m_conexion.Insert(ObjInsertar);
            }
            //Evaluo si hubo error
            if (resultado == 0)
                error++;

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Plain insert of one filter, with the same return rule and the same direct exception path
        /// as the notification insert.
        /// </summary>
        public TB_Filtro Mt_Insert_Filtro(TB_Filtro ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            lock (m_ControlBloqueo)
            {
                resultado = m_conexion.Insert(ObjInsertar);
            }
            //Evaluo si hubo error
            if (resultado == 0)
                error++;
            else
                _ = ObjInsertar.Id;

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Copies every notification. Failures give an empty list instead of a placeholder, so
        /// callers can iterate the result without a null check once a connection exists.
        /// </summary>
        public List<TB_Notificacion> ObtenerNotificaciones()
        {
            List<TB_Notificacion> val = null;

            if (m_conexion is null)
                return val;

            lock (m_ControlBloqueo)
            {
                try
                {
                    val = new List<TB_Notificacion>(m_conexion.Table<TB_Notificacion>());
                }
                catch (Exception er)
                {
                    return new List<TB_Notificacion>();
                }
            }

            return val;
        }

        /// <summary>
        /// Returns all filters of one type, sorted by Orden after they are read. Each returned Name
        /// gets a leading space, so "Norte" becomes " Norte"; the change lives only in the returned
        /// objects because nothing writes them back. A failed query returns a one-element
        /// placeholder list named "No hay datos", which callers see as a count of 1.
        /// </summary>
        public List<TB_Filtro> ObtenerFiltros_x_Tipo(string _Type)
        {
            List<TB_Filtro> lstFiltros = null;
            if (m_conexion is null)
                return lstFiltros;

            //ACA DEBO TENER LA LISTA DE TB_Filtro
            lock (m_ControlBloqueo)
            {
                try
                {
                    lstFiltros = new List<TB_Filtro>(m_conexion.Table<TB_Filtro>().Where(p => p.Type == _Type)).OrderBy(p => p.Orden).ToList();
                    lstFiltros.ForEach(f => f.Name = $" {f.Name}");
                }
                catch (Exception er)
                {
                    return new List<TB_Filtro>() { new TB_Filtro { Name = "No hay datos" } };
                }
            }

            return lstFiltros;

        }

        /// <summary>
        /// Same as the type lookup with an extra ParentId match: sorted by Orden, names prefixed
        /// with a space, and a one-element placeholder on failure.
        /// </summary>
        public List<TB_Filtro> ObtenerFiltros_x_ParentId(string _tipoFiltro, int _ParentId)
        {
            List<TB_Filtro> lstFiltros = null;
            if (m_conexion is null)
                return lstFiltros;

            //ACA DEBO TENER LA LISTA DE TB_Filtro
            lock (m_ControlBloqueo)
            {
                try
                {
                    lstFiltros = new List<TB_Filtro>(m_conexion.Table<TB_Filtro>().Where(p => p.Type == _tipoFiltro && p.ParentId == _ParentId)).OrderBy(p => p.Orden).ToList();
                    lstFiltros.ForEach(f => f.Name = $" {f.Name}");
                }
                catch (Exception er)
                {
                    return new List<TB_Filtro>() { new TB_Filtro { Name = "No hay datos" } };
                }
            }

            return lstFiltros;

        }

        /// <summary>
        /// Returns children of type _TipoHijo whose ParentId equals _IdPadre, kept only if that
        /// parent id also appears as an Id_Torlelin among filters of type _TipoParent; a parent id
        /// that exists only under another type therefore yields nothing. The bound parameters
        /// follow the placeholder order: child type, parent type, parent id.
        /// </summary>
        public List<TB_Filtro> ObtenerFiltros_x_Parent_Hijo(string _TipoParent, string _TipoHijo, string _IdPadre)
        {
            List<TB_Filtro> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_Filtro
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = "select * from TB_Filtro where Type = ? and Parentid in(select id_torlelin from TB_Filtro as FL where FL.TYpe = ? ) and Parentid = ? order by Orden";
                    lst = m_conexion.Query<TB_Filtro>(query, _TipoHijo ?? string.Empty, _TipoParent ?? string.Empty, _IdPadre ?? string.Empty);

                    lst.ForEach(f => f.Name = $" {f.Name}");

                }
                catch (Exception er)
                {
                    throw er;
                }
            }

            return lst;


        }
        // Feo pero efectivo
        public TB_Filtro GetFiltroById_Type(string _Id, string _Type)
        {
            // The placeholder survives only when there is no connection or the query throws; when
            // nothing matches, FirstOrDefault replaces it with null. Callers such as
            // MT_ActualizaBreadCrumb_Filtrado therefore test for both null and the "No hay datos"
            // name.
            TB_Filtro val = new TB_Filtro() { Name = "No hay datos con ese Id" };
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_Filtro
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_Filtro>().Where(t => t.Id_Torlelin == _Id && t.Type == _Type).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_Filtro() { Name = "No hay datos con ese Id" };
                }
            }

            return val;

        }


        #endregion

        #region "TB_MyDashBoard_Rutas"

        /// <summary>
        /// Empties the route table; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_MyDashboard_Rutas()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_MyDashboard_Rutas>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns the routes ordered by Nombre. Unlike most getters here, it returns an empty list
        /// rather than null when there is no connection, and also on failure.
        /// </summary>
        public List<TB_MyDashboard_Rutas> GetTB_MyDashboard_RutasAll()
        {
            List<TB_MyDashboard_Rutas> lst = new List<TB_MyDashboard_Rutas>();
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_MyDashBoard_Rutas
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_MyDashboard_Rutas>().OrderBy(p => p.Nombre).ToList();
                }
                catch (Exception er)
                {
                    return new List<TB_MyDashboard_Rutas>();
                }
            }

            return lst;

        }

        // Feo pero efectivo
        public string GetColorTB_MyDashboard_Rutas(string valor)
        {
            // Returns the Color of the first route whose Nota equals valor. When nothing matches,
            // FirstOrDefault gives null, reading Color throws, and the catch returns an empty
            // string, the same value returned without a connection.
            if (m_conexion is null)
                return "";

            lock (m_ControlBloqueo)
            {
                try
                {
                    var lst = m_conexion.Table<TB_MyDashboard_Rutas>().Where(r => r.Nota == valor);
                    if (lst != null)
                    {
                        return lst.FirstOrDefault().Color;
                    }
                    else return "";
                }
                catch (Exception er)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Plain insert of one route. Returns the object when a row was added and null otherwise;
        /// exceptions are rethrown.
        /// </summary>
        public TB_MyDashboard_Rutas Mt_Insert_TB_MyDashboard_Rutas(TB_MyDashboard_Rutas ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_MyDashboard_RutasId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Route lookup by its Ruta text. Null when nothing matches; a failing query gives a
        /// placeholder whose Nombre says no data.
        /// </summary>
        public TB_MyDashboard_Rutas GetTB_MyDashboard_RutasById(string _Id)
        {
            TB_MyDashboard_Rutas val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE Tb_MyDashboard_Rutas
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_MyDashboard_Rutas>().Where(t => t.Ruta == _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_MyDashboard_Rutas() { Nombre = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        /// <summary>
        /// Returns false as soon as any route row has a null Alertas, and true otherwise, an empty
        /// table included.
        /// </summary>
        public bool Mt_ManejaAlertas()
        {
            List<TB_MyDashboard_Rutas> TB_MyDashboard_IAlertas = new List<TB_MyDashboard_Rutas>();

            if (m_conexion.Table<TB_MyDashboard_Rutas>().Where(p => p.Alertas == null).ToList().Any())
            {
                return false;
            }

            return true;


        }

        /// <summary>
        /// Same rule applied to the audit rows: false if any TB_MyDashboard_Auditorias row has a
        /// null Alertas, true otherwise.
        /// </summary>
        public bool Mt_ManejaAlertasAuditorias()
        {
            List<TB_MyDashboard_Auditorias> TB_MyDashboard_IAlertas = new List<TB_MyDashboard_Auditorias>();

            if (m_conexion.Table<TB_MyDashboard_Auditorias>().Where(p => p.Alertas == null).ToList().Any())
            {
                return false;
            }

            return true;


        }
        /// <summary>
        /// Despite its name, this checks the route table exactly like Mt_ManejaAlertas and returns
        /// the same answer.
        /// </summary>
        public bool Mt_ManejaAlertasAuditoriaS()
        {
            List<TB_MyDashboard_Rutas> TB_MyDashboard_IAlertas = new List<TB_MyDashboard_Rutas>();

            if (m_conexion.Table<TB_MyDashboard_Rutas>().Where(p => p.Alertas == null).ToList().Any())
            {
                return false;
            }

            return true;


        }

        #endregion

        #region "TB_StoreCheck_Notas"

        /// <summary>
        /// Empties the store-check scores; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_StoreCheck_Notas()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_StoreCheck_Notas>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns the scores ordered by Order. On failure it returns one placeholder that carries
        /// the exception message in Value.
        /// </summary>
        public List<TB_StoreCheck_Notas> GetTB_StoreCheck_NotasAll()
        {
            List<TB_StoreCheck_Notas> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Notas
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_StoreCheck_Notas>().OrderBy(p => p.Order).ToList();
                }
                catch (Exception er)
                {
                    var lstError = new List<TB_StoreCheck_Notas>() { new TB_StoreCheck_Notas { Name = "No hay datos" } };
                    lstError[0].Value = er.Message;
                    return lstError;
                }
            }

            return lst;

        }

        /// <summary>
        /// Plain insert of one score row; the object on success, null when no row was added.
        /// </summary>
        public TB_StoreCheck_Notas Mt_Insert_TB_StoreCheck_Notas(TB_StoreCheck_Notas ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_StoreCheck_NotasId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Score lookup by key. Null when nothing matches, and a placeholder named for missing data
        /// when the query throws.
        /// </summary>
        public TB_StoreCheck_Notas GetTB_StoreCheck_NotasById(int _Id)
        {
            TB_StoreCheck_Notas val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Notas
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Notas>().Where(t => t.TB_StoreCheck_NotasId == _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_StoreCheck_Notas() { Name = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        #endregion

        #region "TB_Estudio"

        /// <summary>
        /// Lists the studies other than the one in App.DNSettings.P_EstudioId, ordered by Est_Name
        /// and deduplicated with EstudioEqualiterComparer. On failure the placeholder's Est_Name is
        /// overwritten with the exception message, so the error text shows up as a study name.
        /// </summary>
        public List<TB_Estudio> GetTB_EstudioAll()
        {
            List<TB_Estudio> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_Estudio
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_Estudio>().OrderBy(p => p.Est_Name).Where(e => e.Id != App.DNSettings.P_EstudioId).Distinct(new EstudioEqualiterComparer()).ToList();
                }
                catch (Exception er)
                {
                    var lstError = new List<TB_Estudio>() { new TB_Estudio { Est_Name = "No hay datos" } };
                    lstError[0].Est_Name = er.Message;
                    return lstError;
                }
            }

            return lst;

        }

        /// <summary>
        /// Plain insert of one study; the object on success, null when no row was added, and
        /// exceptions rethrown.
        /// </summary>
        public TB_Estudio Mt_Insert_TB_Estudio(TB_Estudio ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_EstudioId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        #endregion

        #region "TB_StoreCheck_Items"

        /// <summary>
        /// Empties the store-check items; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_StoreCheck_Items()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_StoreCheck_Items>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns the items ordered by Item. On failure it returns one placeholder item named "No
        /// hay datos".
        /// </summary>
        public List<TB_StoreCheck_Items> GetTB_StoreCheck_ItemsAll()
        {
            List<TB_StoreCheck_Items> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Items
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_StoreCheck_Items>().OrderBy(p => p.Item).ToList();
                }
                catch (Exception er)
                {
                    return new List<TB_StoreCheck_Items>() { new TB_StoreCheck_Items { Item = "No hay datos" } };
                }
            }

            return lst;

        }

        /// <summary>
        /// Casts Alertas to integer in SQL so that text values compare as numbers: true selects
        /// items with more than zero alerts, false those with exactly zero. The only interpolated
        /// part is the operator, chosen from the boolean. On failure the placeholder's Item text
        /// includes the exception message.
        /// </summary>
        public List<TB_StoreCheck_Items> GetTB_StoreCheck_ItemsAlertas(bool lConAlertas)
        {
            List<TB_StoreCheck_Items> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE GetTB_StoreCheck_ItemsAlertas
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format($"Select * From TB_StoreCheck_Items Where   CAST(Alertas as integer) {(lConAlertas ? ">" : "=")}0 ");

                    lst = m_conexion.Query<TB_StoreCheck_Items>(query);
                }
                catch (Exception er)
                {
                    lst = (new List<TB_StoreCheck_Items>() { new TB_StoreCheck_Items { Item = "No hay datos" + er.Message } });
                }
            }

            return lst;

        }


        /// <summary>
        /// Plain insert of one item; the object on success, null when no row was added.
        /// </summary>
        public TB_StoreCheck_Items Mt_Insert_TB_StoreCheck_Items(TB_StoreCheck_Items ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_StoreCheck_ItemsId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Item lookup by key. Null when nothing matches, and a no-data placeholder when the query
        /// throws.
        /// </summary>
        public TB_StoreCheck_Items GetTB_StoreCheck_ItemsById(int _Id)
        {
            TB_StoreCheck_Items val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Items
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Items>().Where(t => t.TB_StoreCheck_ItemsId == _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_StoreCheck_Items() { Item = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        /// <summary>
        /// Returns the items whose string ID equals the route number's text, so 15 matches "15" but
        /// not "015". Failure gives a one-element placeholder list.
        /// </summary>
        public List<TB_StoreCheck_Items> GetTB_StoreCheck_ItemsByRutaId(Int32 _RutaId)
        {
            List<TB_StoreCheck_Items> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Items
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Items>().Where(t => t.ID == _RutaId.ToString()).ToList();
                }
                catch (Exception er)
                {
                    val = new List<TB_StoreCheck_Items>() { new TB_StoreCheck_Items { Item = "No hay datos" } };
                }
            }

            return val;

        }

        #endregion

        #region"Filtros"
        /// <summary>
        /// Computes and stores the default selection for each filter of a screen, then returns the
        /// chosen values. For each screen filter, in display order, it loads the candidate values,
        /// derives idAlcance and, when that is nonzero, writes it with Mt_Setear_Seleccionados and
        /// records it in the result. Any exception is logged and yields an empty list, while the
        /// writes already made stay in place.
        /// </summary>
        public List<TB_Filtro> CargarFiltrosDefault(string nombrePantalla)
        {
            try
            {
                var filtrosXpantalla = App.DbUtiles.Obtener_TB_Filtros_X_Pantalla(nombrePantalla);
                List<TB_Filtro> LstFiltrosSeleccionados = new List<TB_Filtro>();
                List<TB_Filtro> LstFiltro;
                int idAlcance = 0;
                if (filtrosXpantalla?.Count > 0)
                {


                    foreach (var item in filtrosXpantalla)
                    {
                        idAlcance = 0;
                        // The Demo flag decides whether the lists for types 25 and 24 are
                        // narrowed. The arguments go in the order ID then ObjectType, which
                        // matches CargarListaFiltrosHomologada's tipoFiltro and idTipoFiltro.
                        LstFiltro = CargarListaFiltrosHomologada(item.ID, item.ObjectType, App.DNSettings.P_EstudioId == (int)EstudioEnum.Demo);
                        if (!string.IsNullOrEmpty(item.Alcance) && item.Alcance != "0" && LstFiltro?.Count > 0)
                        {
                            // A scope of MAX or MIN, in any case, picks the highest or lowest
                            // candidate Id: for Ids 3, 7 and 5, MAX gives 7 and MIN gives 3. Any
                            // other text is read as a literal Id, so "12" gives 12 and "abc" gives
                            // 0, which means no default.
                            switch (item.Alcance.ToUpper())
                            {
                                case "MAX":
                                    idAlcance = LstFiltro.OrderByDescending(z => z.Id).FirstOrDefault().Id;
                                    break;
                                case "MIN":
                                    idAlcance = LstFiltro.OrderBy(z => z.Id).FirstOrDefault().Id;
                                    break;
                                default:
                                    idAlcance = DNUtils.IsNumeric(item.Alcance) ? Convert.ToInt32(item.Alcance) : 0;
                                    break;
                            }

                        }
                        else
                        {
                            // Without an explicit scope, and outside the Talvatec study, a filter
                            // with exactly one candidate is preselected. With zero or several
                            // candidates nothing is chosen.
                            if (App.DNSettings.P_EstudioId != (int)EstudioEnum.Talvatec)
                            {
                                //Toma Unico Valor
                                if (LstFiltro?.Count == 1)
                                {
                                    // A filter that has a parent type is preselected only when
                                    // that parent, found among this screen's filters, also has
                                    // exactly one candidate. A lone child value under a parent
                                    // list of two therefore stays unselected, and so does one
                                    // whose parent type is not on the screen.
                                    if (string.IsNullOrEmpty(item.ParentType))
                                    {
                                        idAlcance = LstFiltro.FirstOrDefault().Id;
                                    }
                                    else
                                    {
                                        //Busco el Tipo padre
                                        var tipoPadre = filtrosXpantalla.FirstOrDefault(f => f.ObjectType == item.ParentType);
                                        if (tipoPadre != null)
                                        {
                                            var lstPadres = CargarListaFiltrosHomologada(tipoPadre.ID, tipoPadre.ObjectType, App.DNSettings.P_EstudioId == (int)EstudioEnum.Demo);
                                            if (lstPadres.Count == 1)
                                            {
                                                idAlcance = LstFiltro.FirstOrDefault().Id;
                                            }
                                            else
                                            {
                                                idAlcance = 0;
                                            }
                                        }
                                        else
                                        {
                                            idAlcance = 0;
                                        }


                                    }


                                }
                                else idAlcance = 0;

                            }
                            else
                            {
                                idAlcance = 0;
                            }


                        }

                        if (idAlcance != 0)
                        {
                            // For object types 25 and 24 the write also passes the row's Nivel, so
                            // only the row at that level receives the value; for every other type,
                            // all rows of that type on the screen are updated.
                            if (item.ObjectType != "25" && item.ObjectType != "24")
                            {
                                App.DbUtiles.Mt_Setear_Seleccionados(nombrePantalla, item.ObjectType, idAlcance.ToString());
                            }
                            else
                            {
                                App.DbUtiles.Mt_Setear_Seleccionados(nombrePantalla, item.ObjectType, idAlcance.ToString(), item.Nivel.ToString());
                            }

                            if (LstFiltro?.Count > 0)
                            {
                                // A non-numeric Nivel is recorded as 0 in the returned filter.
                                LstFiltrosSeleccionados.Add(new TB_Filtro() { Id = idAlcance, Nivel = DNUtils.IsNumeric(item.Nivel) ? Convert.ToInt32(item.Nivel) : 0, Type = item.ObjectType });
                            }
                        }
                    }


                }
                return LstFiltrosSeleccionados;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new List<TB_Filtro>();
            }

        }


        /// <summary>
        /// Loads the filters of type idTipoFiltro. For types 25 and 24, when filtrarTipo is set, it
        /// narrows them by the screen filter's ID through Filtrarubicaciones or FiltrarPersonas;
        /// every other type passes through unchanged. The leading-space names from
        /// ObtenerFiltros_x_Tipo carry through.
        /// </summary>
        public List<TB_Filtro> CargarListaFiltrosHomologada(string tipoFiltro, string idTipoFiltro, bool filtrarTipo = true)
        {
            List<TB_Filtro> LstFiltro;
            LstFiltro = App.DbUtiles.ObtenerFiltros_x_Tipo(idTipoFiltro);
            if (filtrarTipo)
            {
                if (idTipoFiltro == "25")
                {
                    LstFiltro = Filtrarubicaciones(LstFiltro, tipoFiltro);

                }

                if (idTipoFiltro == "24")
                {
                    LstFiltro = FiltrarPersonas(LstFiltro, tipoFiltro);
                }

            }
            return LstFiltro;
        }


        /// <summary>
        /// Selects people by level and optional parent: "filtros-jefe-ventas" keeps Nivel 0 and
        /// "filtros-vendedor" keeps Nivel 1, each further restricted to ParentId when parentId is
        /// not "-1". Any other tipoPersona filters on ParentId only, so with the default "-1" it
        /// keeps rows whose ParentId is -1. parentId is converted once per element, so non-numeric
        /// text throws FormatException only when the list is not empty.
        /// </summary>
        public List<TB_Filtro> FiltrarPersonas(List<TB_Filtro> lista, string tipoPersona, string parentId = "-1")
        {
            switch (tipoPersona)
            {
                //EJECUTIVA CUENTA
                case "filtros-jefe-ventas":
                    if (parentId == "-1")
                    {
                        return lista.Where(l => l.Nivel == 0).ToList();
                    }
                    else
                    {
                        return lista.Where(l => l.Nivel == 0 && l.ParentId == Convert.ToInt32(parentId)).ToList();
                    }
                //VENDEDOR
                case "filtros-vendedor":
                    if (parentId == "-1")
                    {
                        return lista.Where(l => l.Nivel == 1).ToList();

                    }
                    else
                    {
                        return lista.Where(l => l.Nivel == 1 && l.ParentId == Convert.ToInt32(parentId)).ToList();
                    }
                default:
                    return lista.Where(l => l.ParentId == Convert.ToInt32(parentId)).ToList();
            }

        }


        /// <summary>
        /// Same scheme for locations: "filtros-pais" keeps Nivel 0 (with ParentId 0 when no parent
        /// is given), "filtros-ciudad" keeps Nivel 2 with an optional parent, and any other name
        /// filters on ParentId only.
        /// </summary>
        public List<TB_Filtro> Filtrarubicaciones(List<TB_Filtro> lista, string tipoUbicacion, string parentId = "-1")
        {
            switch (tipoUbicacion)
            {
                case "filtros-pais":

                    if (parentId == "-1")
                    {
                        return lista.Where(l => l.Nivel == 0 && l.ParentId == 0).ToList();

                    }
                    else
                    {
                        return lista.Where(l => l.Nivel == 0 && l.ParentId == Convert.ToInt32(parentId)).ToList();
                    }


                case "filtros-region":
                    // Regions ignore parentId and always take the Nivel 1 rows whose ParentId is
                    // 1.
                    return lista.Where(l => l.Nivel == 1 && l.ParentId == 1).ToList();


                case "filtros-ciudad":
                    if (parentId == "-1")
                    {
                        return lista.Where(l => l.Nivel == 2).ToList();

                    }
                    else
                    {
                        return lista.Where(l => l.Nivel == 2 && l.ParentId == Convert.ToInt32(parentId)).ToList();
                    }

                default:
                    return lista.Where(l => l.ParentId == Convert.ToInt32(parentId)).ToList();

            }


        }
        /// <summary>
        /// Looks the table name up in sqlite_master as a bound parameter. The TableMapping only
        /// lets the untyped Query run, and only the row count is used: zero rows gives false, one
        /// gives true, and more raises an exception.
        /// </summary>
        public static bool TableExists(string tableName, SQLiteConnection connection)
        {
            TableMapping map = new TableMapping(typeof(SqlDbType));
            object[] objArray = new object[] { tableName ?? string.Empty };
            string query = "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?";

            int count = (connection.Query(map, query, objArray)).Count;
            if (count == 0)
            {
                return false;
            }
            if (count == 1)
            {
                return true;
            }
            throw new Exception(string.Format("Existe mas de una Objeto tabla con el nombre {0} en la base de datos", tableName));
        }


        /// <summary>
        /// Returns the type "13" filter with the largest Id_Torlelin. Casting to INTEGER sorts
        /// numerically, so "10" comes before "9", whereas text ordering would put "9" first. With
        /// no such row, no connection or an error, the "No hay datos" placeholder is returned,
        /// never null.
        /// </summary>
        public TB_Filtro Obtener_Ultima_Ola()
        {
            TB_Filtro val = new TB_Filtro() { Name = "No hay datos" };
            if (m_conexion is null)
                return val;

            lock (m_ControlBloqueo)
            {
                try
                {
                    string sqlquery = "select* from TB_Filtro where Type = '13' order by CAST(Id_Torlelin as INTEGER) desc limit 1";
                    val = m_conexion.Query<TB_Filtro>(sqlquery).FirstOrDefault() ?? val;

                }
                catch (Exception)
                {
                    return val;
                }


            }

            return val;


        }

        #endregion

        #region "Creacion / Eliminacion / Seteos DB"
        /// <summary>
        /// Drops every table this class creates and clears the persisted application properties.
        /// Because it is async void it cannot be awaited: the drops finish before the call returns,
        /// and any exception, even one from a drop, is raised on the synchronization context rather
        /// than to the caller. After it runs, every table-backed method fails until MT_CrearTablas
        /// is called again.
        /// </summary>
        public async void MT_EliminarTablas() //BORRAR TODO
        {
            try
            {
                if (m_conexion != null)
                {

                    // SQLite table names are case-insensitive, so "Tb_Filtro" and the later
                    // "TB_Filtro" name the same table. The second drop finds nothing, and IF
                    // EXISTS keeps it from failing.
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"Tb_Filtro"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Usuario"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"DNSettings"}");

                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Filtros_X_Pantalla"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Dependencias_x_Filtro"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Breadcrumbs"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Filtro"}");

                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_MyDashboard_Notas"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_MyDashboard_Auditorias"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_MyDashboard_Rutas"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_CategoriasEstudio"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_ItemsCategoriaEstudio"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_StoreCheck_Alertas"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_StoreCheck_Galerias"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_StoreCheck_Items"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_StoreCheck_Notas"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_StoreCheck_PDVInfo"}");

                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Trend"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Estudio"}");
                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Notificacion"}");

                    m_conexion.Execute($"DROP TABLE IF EXISTS {"TB_Semaforos"}");

                    // Clearing Application.Current.Properties removes values such as
                    // "FiltrosDetalleMyStores" and "CanalStoreCheckTitulo", which
                    // Obtener_RangosSemaforo reads, so they do not survive the reset.
                    if (Xamarin.Forms.Application.Current?.Properties?.Count > 0)
                    {
                        Application.Current.Properties.Clear();

                        await Application.Current.SavePropertiesAsync();
                    }


                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Empties the study-dependent tables but keeps their schema. TB_Usuario, DNSettings and
        /// TB_Estudio are left with their rows, so the user and settings survive a change of study.
        /// WHERE EXISTS is true for any non-empty table, so each statement removes every row, and
        /// on an empty table nothing. Like the drop method, it is async void and also clears the
        /// application properties.
        /// </summary>
        public async void Mt_BorrarTablasCambioEstudio()
        {
            try
            {
                if (m_conexion != null)
                {

                    m_conexion.Execute($"DELETE FROM {"TB_Filtro"} WHERE EXISTS (SELECT * from {"TB_Filtro"})");

                    m_conexion.Execute($"DELETE FROM {"TB_Filtros_X_Pantalla"} WHERE EXISTS (SELECT * from {"TB_Filtros_X_Pantalla"})");
                    m_conexion.Execute($"DELETE FROM {"TB_Dependencias_x_Filtro"} WHERE EXISTS (SELECT * from {"TB_Dependencias_x_Filtro"})");
                    m_conexion.Execute($"DELETE FROM {"TB_Breadcrumbs"} WHERE EXISTS (SELECT * from {"TB_Breadcrumbs"})");
                    m_conexion.Execute($"DELETE FROM {"TB_Filtro"} WHERE EXISTS (SELECT * from {"TB_Filtro"})");

                    m_conexion.Execute($"DELETE FROM {"TB_MyDashboard_Notas"} WHERE EXISTS (SELECT * from {"TB_MyDashboard_Notas"})");
                    m_conexion.Execute($"DELETE FROM {"TB_MyDashboard_Auditorias"} WHERE EXISTS (SELECT * from {"TB_MyDashboard_Auditorias"})");
                    m_conexion.Execute($"DELETE FROM {"TB_MyDashboard_Rutas"} WHERE EXISTS (SELECT * from {"TB_MyDashboard_Rutas"})");
                    m_conexion.Execute($"DELETE FROM {"TB_CategoriasEstudio"} WHERE EXISTS (SELECT * from {"TB_CategoriasEstudio"})");
                    m_conexion.Execute($"DELETE FROM {"TB_ItemsCategoriaEstudio"} WHERE EXISTS (SELECT * from {"TB_ItemsCategoriaEstudio"})");
                    m_conexion.Execute($"DELETE FROM {"TB_StoreCheck_Alertas"} WHERE EXISTS (SELECT * from {"TB_StoreCheck_Alertas"})");
                    m_conexion.Execute($"DELETE FROM {"TB_StoreCheck_Galerias"} WHERE EXISTS (SELECT * from {"TB_StoreCheck_Galerias"})");
                    m_conexion.Execute($"DELETE FROM {"TB_StoreCheck_Items"} WHERE EXISTS (SELECT * from {"TB_StoreCheck_Items"})");
                    m_conexion.Execute($"DELETE FROM {"TB_StoreCheck_Notas"} WHERE EXISTS (SELECT * from {"TB_StoreCheck_Notas"})");
                    m_conexion.Execute($"DELETE FROM {"TB_StoreCheck_PDVInfo"} WHERE EXISTS (SELECT * from {"TB_StoreCheck_PDVInfo"})");

                    m_conexion.Execute($"DELETE FROM {"TB_Trend"} WHERE EXISTS (SELECT * from {"TB_Trend"})");

                    m_conexion.Execute($"DELETE FROM {"TB_Notificacion"} WHERE EXISTS (SELECT * from {"TB_Notificacion"})");

                    m_conexion.Execute($"DELETE FROM {"TB_Semaforos"} WHERE EXISTS (SELECT * from {"TB_Semaforos"})");

                    if (Xamarin.Forms.Application.Current?.Properties?.Count > 0)
                    {
                        Application.Current.Properties.Clear();
                        await Application.Current.SavePropertiesAsync();

                    }

                }
            }
            catch (Exception)
            {
                throw;
            }

        }


        /// <summary>
        /// sqlite-net's CreateTable creates a missing table and adds columns that are new in the
        /// model to an existing one, so calling this on a populated database keeps its rows.
        /// TB_CategoriasEstudio appears twice, and the second call finds the table already in
        /// place.
        /// </summary>
        public void MT_CrearTablas()
        {
            try
            {
                m_conexion.CreateTable<TB_Usuario>();
                m_conexion.CreateTable<TB_CategoriasEstudio>();
                m_conexion.CreateTable<TB_ItemsCategoriaEstudio>();
                m_conexion.CreateTable<TB_Trend>();
                m_conexion.CreateTable<TB_Filtros_X_Pantalla>();
                m_conexion.CreateTable<DNSettings>();
                m_conexion.CreateTable<TB_Dependencias_x_Filtro>();
                m_conexion.CreateTable<TB_Filtro>();
                m_conexion.CreateTable<TB_MyDashboard_Rutas>();
                m_conexion.CreateTable<TB_StoreCheck_Notas>();
                m_conexion.CreateTable<TB_StoreCheck_Items>();

                m_conexion.CreateTable<TB_Breadcrumbs>();

                m_conexion.CreateTable<TB_MyDashboard_Notas>();
                m_conexion.CreateTable<TB_MyDashboard_Auditorias>();
                m_conexion.CreateTable<TB_CategoriasEstudio>();
                m_conexion.CreateTable<TB_StoreCheck_Alertas>();
                m_conexion.CreateTable<TB_StoreCheck_Galerias>();
                m_conexion.CreateTable<TB_StoreCheck_PDVInfo>();
                m_conexion.CreateTable<TB_Estudio>();
                m_conexion.CreateTable<TB_Notificacion>();

                m_conexion.CreateTable<TB_Semaforos>();

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Runs its body once per instance thanks to disposedValue. With disposing true, the
        /// connection is released and set to null, after which every method that checks m_conexion
        /// takes its early return.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing && m_conexion != null)
                {
                    m_conexion.Dispose();

                    m_conexion.Close();

                    m_conexion = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // No cambie este código. Coloque el código de limpieza en el método 'Dispose(bool disposing)'
            Dispose(disposing: true);
        }
        #endregion

        #region "Tb_Breadcrumbs"

        //Inserta o insertaActualiza segun corresponda     
        public void Mt_Update_TB_Breadcrumbs(TB_Breadcrumbs ObjActualizar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjActualizar == null)
                return;

            //Actualiza
            try
            {
                ObjActualizar.Fecha_Actualizacion = DateTime.Now;

                // Breadcrumbs are keyed by screen name, not by TB_BreadcrumbsId. If a row for
                // Nombre_Pantalla exists, its BreadCrumb and CantPDVs are copied from the argument
                // and saved with a fresh date; otherwise the argument itself is inserted. An
                // affected-row count of 0 is tallied but not reported, so only exceptions reach
                // the caller.
                TB_Breadcrumbs objBreadcrumb = m_conexion.Table<TB_Breadcrumbs>().Where(p => p.Nombre_Pantalla == ObjActualizar.Nombre_Pantalla).FirstOrDefault();

                if (objBreadcrumb != null)
                {
                    lock (m_ControlBloqueo)
                    {
                        objBreadcrumb.BreadCrumb = ObjActualizar.BreadCrumb;
                        objBreadcrumb.CantPDVs = ObjActualizar.CantPDVs;
                        objBreadcrumb.Fecha_Actualizacion = DateTime.Now;

                        resultado = m_conexion.Update(objBreadcrumb);
                    }

                }
                else
                {
                    lock (m_ControlBloqueo)
                    {
                        resultado = m_conexion.Insert(ObjActualizar);
                    }
                }

                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjActualizar.TB_BreadcrumbsId;
            }
            catch (Exception er)
            {
                throw er;
            }


        }

        /// <summary>
        /// Returns the breadcrumb of a screen, creating and storing one when it is missing. The new
        /// text is the name of the latest type "13" filter from Obtener_Ultima_Ola, or "No hay
        /// datos" when there is none. The nested calls go through App.DbUtiles while this lock is
        /// held, which works because the lock object is static and Monitor is re-entrant on the
        /// same thread.
        /// </summary>
        public TB_Breadcrumbs GetTB_Breadcrumbs_x_Pantalla(String Nombrepantalla)
        {
            TB_Breadcrumbs val = null;
            if (m_conexion is null)
                return val;
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_Breadcrumbs>().Where(p => p.Nombre_Pantalla == Nombrepantalla).FirstOrDefault();
                    if (val == null)
                    {
                        var filtro = App.DbUtiles.Obtener_Ultima_Ola();
                        val = new TB_Breadcrumbs()
                        {

                            Nombre_Pantalla = Nombrepantalla,
                            BreadCrumb = filtro.Name,
                            Fecha_Actualizacion = DateTime.Now,
                            CantPDVs = 0
                        };

                        App.DbUtiles.Mt_Update_TB_Breadcrumbs(val);
                    }
                }
                catch (Exception er)
                {
                    // Any failure while reading or creating the breadcrumb gives an unsaved
                    // placeholder whose Nombre_Pantalla carries the error text.
                    return new TB_Breadcrumbs() { Nombre_Pantalla = "Error en la Creacion del BreadCrumb" };
                }
            }

            return val;

        }

        /// <summary>
        /// Rebuilds a screen's breadcrumb text from the filters of a query request and returns "OK"
        /// or the exception message. The screen is the Detalle screen when isDetalle is set;
        /// otherwise it is the ReportName meta value of the first filter that carries one. With no
        /// screen name, or a null request, nothing is written.
        /// </summary>
        public async System.Threading.Tasks.Task<string> MT_ActualizaBreadCrumb_Filtrado(QueryRequest ObjQueryRequest, bool isDetalle = false)
        {
            string strRespuesta = "OK";
            // Task.Run moves the database work to a thread-pool thread. The caller awaits it and
            // then receives strRespuesta, which the lambda may have replaced with an error
            // message.
            await Task.Run(() =>
           {
               StringBuilder sb = new StringBuilder();
               string nombrePantalla = "";
               try
               {

                   if (ObjQueryRequest != null)
                   {
                       if (isDetalle)
                       {
                           nombrePantalla = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle);
                       }
                       else
                       {
                           // Only filters whose Meta dictionary has a ReportName key are
                           // considered, and the first of them names the screen.
                           Predicate<EntityDto> tieneReportName = p => { return p.Meta.ContainsKey("ReportName"); };

                           var filtroReporte = ObjQueryRequest.Filters.Find(tieneReportName);

                           if (filtroReporte != null)
                           {
                               nombrePantalla = filtroReporte.Meta["ReportName"].ToString();
                           }
                       }



                       if (!string.IsNullOrEmpty(nombrePantalla))
                       {
                           //Agupo por tipo de filtro y consulto
                           var filtrosactulazados = ObjQueryRequest.Filters.GroupBy(p => new { p.Type, p.Id });

                           // Filters are grouped by Type and Id so that repeated entries add one
                           // segment, and only positive Type and Id are looked up. Each matched
                           // name is appended with a trailing slash, except type "13", whose name
                           // goes in front: filters A (type 5), B (type 13) and C (type 7), in
                           // that order, produce "B/A/C/".
                           foreach (var grupofiltro in filtrosactulazados)
                           {
                               var filtroGrupo = grupofiltro.FirstOrDefault();
                               if (filtroGrupo.Id > 0 && filtroGrupo.Type > 0)
                               {
                                   var filter = App.DbUtiles.GetFiltroById_Type(grupofiltro.FirstOrDefault().Id.ToString(), grupofiltro.FirstOrDefault().Type.ToString());
                                   if (filter != null && !filter.Name.Contains("No hay datos"))
                                   {
                                       if (filter.Type == "13")
                                       {

                                           var oldQuery = sb.ToString();
                                           sb.Clear();
                                           sb.Append(filter.Name + "/");
                                           sb.Append(oldQuery);
                                       }
                                       else
                                       {
                                           sb.Append(filter.Name + "/");

                                       }
                                   }

                               }

                           }

                           // Reading the breadcrumb first creates it when the screen has none, so
                           // the update below always has a row to overwrite.
                           var breadcrumb = App.DbUtiles.GetTB_Breadcrumbs_x_Pantalla(nombrePantalla);
                           breadcrumb.BreadCrumb = sb.ToString();
                           breadcrumb.Fecha_Actualizacion = DateTime.Now;
                           App.DbUtiles.Mt_Update_TB_Breadcrumbs(breadcrumb);
                       }
                   }

               }
               catch (Exception ex)
               {
                   // Errors are reported through the returned string and the console instead of an
                   // exception, so the awaiting caller has to inspect the text.
                   strRespuesta = ex.Message.ToString();
                   Console.Write(ex.Message);
               }

           });

            return strRespuesta;
        }

        /// <summary>
        /// Resets the breadcrumb table to one row for each screen position from 1 to 4, named with
        /// MT_GetOrdenPantalla or with a fixed fallback title when that lookup gives null or empty.
        /// Limpiar_TB_Breadcrumbs runs first, so calling this again does not duplicate rows. The
        /// BreadCrumb text is left unset, and GetTB_Breadcrumbs_x_Pantalla returns these rows as
        /// they are.
        /// </summary>
        public void MT_CrearBreadCrumbs_iniciales()
        {
            if (m_conexion is null)
                return;

            try
            {
                Limpiar_TB_Breadcrumbs();

                string nombrepantalla = App.DbUtiles.MT_GetOrdenPantalla(1);
                string nombrepantalla2 = App.DbUtiles.MT_GetOrdenPantalla(2);
                string nombrepantalla3 = App.DbUtiles.MT_GetOrdenPantalla(3);
                string nombrepantalla4 = App.DbUtiles.MT_GetOrdenPantalla(4);
                var objBreadcrumb = new TB_Breadcrumbs()
                {
                    Fecha_Actualizacion = DateTime.Now,
                    Nombre_Pantalla = !string.IsNullOrEmpty(nombrepantalla) ? nombrepantalla : "Reporte General",
                    CantPDVs = 0
                };
                var objBreadcrumb2 = new TB_Breadcrumbs()
                {
                    Fecha_Actualizacion = DateTime.Now,
                    Nombre_Pantalla = !string.IsNullOrEmpty(nombrepantalla2) ? nombrepantalla2 : "Tablero de Ejecución",
                    CantPDVs = 0
                };
                var objBreadcrumb3 = new TB_Breadcrumbs()
                {
                    Fecha_Actualizacion = DateTime.Now,
                    Nombre_Pantalla = !string.IsNullOrEmpty(nombrepantalla3) ? nombrepantalla3 : "Tiendas Evaluadas",

                    CantPDVs = 0
                };
                var objBreadcrumb4 = new TB_Breadcrumbs()
                {
                    Fecha_Actualizacion = DateTime.Now,
                    Nombre_Pantalla = !string.IsNullOrEmpty(nombrepantalla4) ? nombrepantalla4 : "Detalle de la Auditoria",
                    CantPDVs = 0
                };

                lock (m_ControlBloqueo)
                {
                    m_conexion.Insert(objBreadcrumb);
                    m_conexion.Insert(objBreadcrumb2);
                    m_conexion.Insert(objBreadcrumb3);
                    m_conexion.Insert(objBreadcrumb4);

                }
            }
            catch (Exception er)
            {
                throw er;
            }


        }

        /// <summary>
        /// Deletes every breadcrumb; true unless there is no connection, with failures rethrown.
        /// </summary>
        public bool Limpiar_TB_Breadcrumbs()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_Breadcrumbs>();
                }
                catch (Exception er)
                {
                    throw;
                }
            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }
        #endregion

        #region "TB_MyDashboard_Auditorias"
        /// <summary>
        /// Deletes only the audits of one screen type, because the enum's integer value is
        /// formatted into the SQL; the audits of other screens stay. Returns true after a
        /// successful delete and rethrows failures.
        /// </summary>
        public bool LimpiarTB_MyDashboard_Auditorias(TipoPantallaEnum tipoPantalla)
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format($"Delete FROM TB_MyDashboard_Auditorias WHERE TipoPantalla={(int)tipoPantalla}");
                    m_conexion.Execute(query);
                }
                catch (Exception er)
                {
                    resultado = 1;
                    throw er;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Counts the stored score rows for the screen type and counts audit rows only when there
        /// are none. A nonzero result means data for that screen is already loaded.
        /// </summary>
        public int YaConsultada_TB_MyDashboard_Auditorias(TipoPantallaEnum tipoPantalla)
        {
            int count = 0;
            if (m_conexion is null)
                return count;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Notas
            lock (m_ControlBloqueo)
            {
                try
                {

                    count = m_conexion.Table<TB_MyDashboard_Notas>().Count(p => p.TipoPantalla == tipoPantalla);
                    if (count == 0)
                    {
                        count = m_conexion.Table<TB_MyDashboard_Auditorias>().Count(p => p.TipoPantalla == tipoPantalla);
                    }

                }
                catch (Exception er)
                {
                    throw er;
                }
            }

            return count;
        }

        /// <summary>
        /// With neither a sort column nor a direction, the rows of the screen type come back newest
        /// FechaAuditoria first through a LINQ query. Otherwise raw SQL is built from the requested
        /// column and direction.
        /// </summary>
        public List<TB_MyDashboard_Auditorias> GetTB_MyDashboard_AuditoriasAll(string ordenseleccionado, string sentidoseleccionado,TipoPantallaEnum tipoPantalla)
        {
            List<TB_MyDashboard_Auditorias> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Auditorias
            lock (m_ControlBloqueo)
            {
                try
                {

                     if (string.IsNullOrEmpty(ordenseleccionado) && string.IsNullOrEmpty(sentidoseleccionado))
                    {
                        lst = m_conexion.Table<TB_MyDashboard_Auditorias>().Where(p=>p.TipoPantalla==tipoPantalla).OrderByDescending(p => p.FechaAuditoria).ToList();
                    }
                    else
                    {
                        string col = string.Empty;
                        string sentido = string.Empty;
                        // Display labels map to column names, so "Nombre PDV" becomes Nombre. An
                        // unknown label is taken as a column name and then checked against the
                        // identifier pattern below, and "Fecha Visita", which contains a space,
                        // fails it and falls back to FechaAuditoria.
                        switch (ordenseleccionado)
                        {
                            case "Cercania":
                                col = "Distancia";
                                break;
                            case "Tipo Negocio":
                                col = "TipoTienda";
                                break;
                            case "Valor":
                                col = "Nota";
                                break;
                            case "Cantidad Alertas":
                                col = "Alertas";
                                break;
                            case "Fecha Auditoria":
                                col = "FechaAuditoria";
                                break;
                            case "Nombre PDV":
                                col = "Nombre";
                                break;
                            default:
                                col = ordenseleccionado;
                                break;
                        }

                        if (string.IsNullOrEmpty(col) || !System.Text.RegularExpressions.Regex.IsMatch(col, "^[A-Za-z_][A-Za-z0-9_]*$"))
                        {
                            col = "FechaAuditoria";
                        }

                        // Only the exact text "Descendente" sorts descending; anything else, null
                        // included, sorts ascending.
                        if (sentidoseleccionado == "Descendente")
                        {
                            sentido = " DESC ";
                        }
                        else
                        {
                            sentido = " ASC ";
                        }

                        // For an int-based enum, GetHashCode returns the underlying value, so this
                        // embeds the same number that the delete methods get with an (int) cast.
                        string query = string.Format($"Select * From TB_MyDashboard_Auditorias  where  TipoPantalla = {tipoPantalla.GetHashCode()}  order by {col}{sentido} ");
                        lst = m_conexion.Query<TB_MyDashboard_Auditorias>(query);
                    }


                }
                catch (Exception er)
                {
                    Console.Write(er.Message);
                     
                }
            }

            // An empty result becomes a fresh list. When the query threw, lst is still null, so
            // null is returned.
            if (lst?.Count == 0)
                lst = new List<TB_MyDashboard_Auditorias>();

            return lst;

        }


        /// <summary>
        /// Returns the audits of a screen type that have both coordinates, ordered by Nombre. When
        /// none qualify or the query fails, the caller gets a one-element list holding the shared
        /// placeholder, whose coordinates are "0".
        /// </summary>
        public List<TB_MyDashboard_Auditorias> GetTB_MyDashboard_Auditorias_Mapa(TipoPantallaEnum tipoPantalla)
        {
            List<TB_MyDashboard_Auditorias> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE GetTB_MyDashboard_Auditorias_Mapa
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_MyDashboard_Auditorias>().OrderBy(p => p.Nombre).Where(p => p.Latitud != "" && p.Longitud != "" && p.TipoPantalla==tipoPantalla).ToList();
                }
                catch (Exception er)
                {
                    Console.Write(er.Message);
                }
            }

            if (lst == null || lst.Count == 0)
                lst = new List<TB_MyDashboard_Auditorias>() { dummyTBMyDashboardAuditorias };

            return lst;

        }

        /// <summary>
        /// Plain insert of one audit; the object on success, null when no row was added, and the
        /// argument unchanged when it or the connection is null.
        /// </summary>
        public TB_MyDashboard_Auditorias Mt_Insert_TB_MyDashboard_Auditorias(TB_MyDashboard_Auditorias ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_MyDashboard_AuditoriasId;
            }
            catch (Exception er)
            {
                throw;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Converts each received audit into a TB_MyDashboard_Auditorias row for the given screen
        /// type and inserts it, all under one lock. Rows go in one at a time without a transaction,
        /// so if one insert throws, the rows before it stay stored and the exception is rethrown.
        /// Returns "OK" also when the list or connection is null.
        /// </summary>
        public string Mt_Insert_TB_MyDashboard_Auditorias_List(Auditorias ListaInsertar,TipoPantallaEnum tipoPantalla)
        {
            string resultado = "OK";
            if (m_conexion is null || ListaInsertar == null)
                return resultado;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    foreach (var item in ListaInsertar.List)
                    {

                        TB_MyDashboard_Auditorias objAuditoria = new TB_MyDashboard_Auditorias
                        {
                            Id = item.Id.ToString()
                        };
                        // Missing values get defaults: "Thumbnail.png" for the thumbnail, a fixed
                        // colour code for the colour, and empty strings for the coordinates. Empty
                        // coordinates later keep the row out of the map query.
                        objAuditoria.Thumbnail = item.Thumbnail == null ? "Thumbnail.png" : item.Thumbnail.ToString().Trim();
                        objAuditoria.Nota = item.Nota;
                        objAuditoria.Color = string.IsNullOrEmpty(item.Color) ? "#d4071" : item.Color.Trim().ToUpper();
                        objAuditoria.Fecha = item.Fecha.ToString();
                        objAuditoria.FechaAuditoria = item.Fecha;

                        //Cambio pala a pala en mayuscula
                        objAuditoria.Nombre = DNUtils.FirstCharToUpper(item.Nombre);
                        objAuditoria.Vendedor = DNUtils.FirstCharToUpper(item.Vendedor);

                        objAuditoria.Canal = item.Canal.Trim();

                        // The store type is prefixed with a rank digit, so sorting on TipoTienda
                        // gives the order ORO, PLATA, BRONCE.
                        objAuditoria.TipoTienda = HomologarTipotienda(item.TipoTienda);

                        objAuditoria.Alertas = item.Alertas?.ToString();
                        objAuditoria.Latitud = item.Latitude == null ? "" : item.Latitude.ToString().Trim();
                        objAuditoria.Longitud = item.Longitude == null ? "" : item.Longitude.ToString().Trim();
                        objAuditoria.Fecha_Comparar = item.Fecha;
                        objAuditoria.EsNuevo = true;
                        objAuditoria.interviewId = item.InterviewId.ToString().Trim();
                        objAuditoria.TipoPantalla = tipoPantalla;
                        //ACA Convierte la distancia de Metros a KM.
                        objAuditoria.Distancia = ConvertirDistancia(item.Distance, objAuditoria);

                        // ConvertirDistancia has already written TipoDistancia into objAuditoria,
                        // so the unit is stored together with the value.
                        m_conexion.Insert(objAuditoria);
                    }

                }
            }
            catch (Exception er)
            {
                resultado = er.Message;
                throw er;
            }

            return resultado;
        }

        /// <summary>
        /// Parses a distance in metres and chooses its unit. Both "." and "," are replaced with the
        /// culture's currency decimal separator before Convert.ToDecimal reads the text with the
        /// current culture. Values above 1000 are divided by 1000 and tagged "Km.": "1500" gives
        /// 1.5 Km., "1000" stays 1000 Mts., and null or empty gives 0 Mts.
        /// </summary>
        private decimal ConvertirDistancia(string distance, TB_MyDashboard_Auditorias auditoria)
        {
            //ACA Convierte la distancia de Metros a KM.
            var distanciaAux = string.IsNullOrEmpty(distance) ? 0 : Convert.ToDecimal(distance.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
            auditoria.TipoDistancia = "Mts.";
            if (distanciaAux > 1000)
            {
                distanciaAux = distanciaAux / 1000;
                auditoria.TipoDistancia = "Km.";
            }

            return distanciaAux;
        }

        /// <summary>
        /// With ordenamiento true, ORO, PLATA and BRONCE, in any case and with surrounding spaces,
        /// become "1ORO", "2PLATA" and "3BRONCE"; any other value is returned as given. With
        /// ordenamiento false the first character is dropped, turning "2PLATA" back into "PLATA".
        /// Null or empty input is returned unchanged.
        /// </summary>
        private string HomologarTipotienda(string tipoTienda, bool ordenamiento = true)
        {
            if (!string.IsNullOrEmpty(tipoTienda))
            {
                if (ordenamiento)
                {
                    switch (tipoTienda.ToUpper().Trim())
                    {
                        case "ORO":
                            return "1ORO";
                        case "PLATA":
                            return "2PLATA";
                        case "BRONCE":
                            return "3BRONCE";
                        default:
                            return tipoTienda;

                    }
                }
                else
                {
                    // Substring(1) removes the rank digit, so a one-character input gives an empty
                    // string.
                    return tipoTienda.Substring(1);
                }
            }
            else
            {
                return tipoTienda;
            }

        }

        /// <summary>
        /// Never returns null: a missing row gives the shared placeholder, just as a failed query
        /// does.
        /// </summary>
        public TB_MyDashboard_Auditorias GetTB_MyDashboard_AuditoriasById(Int32 _Id)
        {
            TB_MyDashboard_Auditorias val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Auditorias
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_MyDashboard_Auditorias>().Where(t => t.TB_MyDashboard_AuditoriasId == _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = dummyTBMyDashboardAuditorias;
                }
            }
            if (val == null)
                val = dummyTBMyDashboardAuditorias;
            return val;

        }

        /// <summary>
        /// Matches the audits whose string Id equals the route number's text. An empty match or a
        /// failure returns a one-element list with the shared placeholder.
        /// </summary>
        public List<TB_MyDashboard_Auditorias> GetTB_MyDashboard_AuditoriasByRutaId(Int32 _RutaId)
        {
            List<TB_MyDashboard_Auditorias> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Auditorias
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_MyDashboard_Auditorias>().Where(t => t.Id == _RutaId.ToString()).ToList();
                }
                catch (Exception er)
                {
                    val = new List<TB_MyDashboard_Auditorias>() { dummyTBMyDashboardAuditorias };
                }
            }
            if (val.Count == 0)
                val = new List<TB_MyDashboard_Auditorias>() { dummyTBMyDashboardAuditorias };
            return val;

        }

        /// <summary>
        /// Unlike the lookup by key, a missing interview id returns null here; only a failing query
        /// returns the placeholder.
        /// </summary>
        public TB_MyDashboard_Auditorias GetTB_MyDashboard_AuditoriasByInterviewId(string interviewId)
        {
            TB_MyDashboard_Auditorias val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Auditorias
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_MyDashboard_Auditorias>().Where(t => t.interviewId == interviewId).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = dummyTBMyDashboardAuditorias;
                }
            }
            return val;

        }
        #endregion

        #region "TB_MyDashboard_Notas"
        /// <summary>
        /// Deletes only the scores of one screen type, using the enum's integer value in the SQL;
        /// true on success, failures rethrown.
        /// </summary>
        public bool LimpiarTB_MyDashboard_Notas(TipoPantallaEnum tipoPantalla)
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format($"Delete FROM TB_MyDashboard_Notas WHERE TipoPantalla={(int)tipoPantalla}");
                    m_conexion.Execute(query);
                }
                catch (Exception er)
                {
                    resultado = 1;
                    throw er;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the scores of one screen type ordered by Order, leaving out the ICE row. The
        /// test EsICE != true keeps rows whose EsICE is false or null. Both branches run the same
        /// query, so SeguimientoVisitas is filtered exactly like the other screens.
        /// </summary>
        public List<TB_MyDashboard_Notas> GetTB_MyDashboard_NotasAll(TipoPantallaEnum tipoPantalla)
        {
            List<TB_MyDashboard_Notas> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Notas
            lock (m_ControlBloqueo)
            {
                try
                {
                    if (tipoPantalla == TipoPantallaEnum.SeguimientoVisitas)
                    {
                        lst = m_conexion.Table<TB_MyDashboard_Notas>().Where(p => p.EsICE != true && p.TipoPantalla==tipoPantalla).OrderBy(p => p.Order).ToList();
                    }
                    else
                        lst = m_conexion.Table<TB_MyDashboard_Notas>().Where(p => p.EsICE != true && p.TipoPantalla == tipoPantalla).OrderBy(p => p.Order).ToList();
                }
                catch (Exception er)
                {
                    return new List<TB_MyDashboard_Notas>() { new TB_MyDashboard_Notas { Name = "No hay datos" } };
                }
            }

            return lst;

        }

        /// <summary>
        /// Plain insert of one score row; the object on success, null when no row was added.
        /// </summary>
        public TB_MyDashboard_Notas Mt_Insert_TB_MyDashboard_Notas(TB_MyDashboard_Notas ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_Notas_MyDashboardId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// The numeric id is compared as text with Id. Null when nothing matches; a failing query
        /// gives a white no-data placeholder.
        /// </summary>
        public TB_MyDashboard_Notas GetTB_MyDashboard_NotasById(int _Id)
        {
            TB_MyDashboard_Notas val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Notas
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_MyDashboard_Notas>().Where(t => t.Id == _Id.ToString().Trim()).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_MyDashboard_Notas() { Name = "No hay datos con ese Id", Color = "#ffffff" };
                }
            }

            return val;

        }

        /// <summary>
        /// Returns the score row flagged esICE for screen type 1, written as a literal in the SQL.
        /// SQLite treats a nonzero esICE as true, and the result is null when no such row exists.
        /// </summary>
        public TB_MyDashboard_Notas GetTB_MyDashboard_ICE()
        {
            TB_MyDashboard_Notas val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_MyDashboard_Notas
            lock (m_ControlBloqueo)
            {
                try
                {
                    string sql = "Select * FROM TB_MyDashboard_Notas WHERE TipoPantalla=1 and esICE";
                    val = m_conexion.Query<TB_MyDashboard_Notas>(sql).FirstOrDefault();

                }
                catch (Exception er)
                {
                    val = new TB_MyDashboard_Notas() { Name = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        #endregion

        #region "TB_StoreCheck_Alertas"

        /// <summary>
        /// Empties the alert table; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_StoreCheck_Alertas()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_StoreCheck_Alertas>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns every alert row. On failure it returns a one-element placeholder list.
        /// </summary>
        public List<TB_StoreCheck_Alertas> GetTB_StoreCheck_AlertasAll()
        {
            List<TB_StoreCheck_Alertas> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Alertas

            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format($"SELECT * FROM TB_StoreCheck_Alertas;");
                    lst = m_conexion.Query<TB_StoreCheck_Alertas>(query);
                }
                catch (Exception er)
                {
                    return new List<TB_StoreCheck_Alertas>() { new TB_StoreCheck_Alertas { Item = "No hay datos" } };
                }
            }

            return lst;

        }

        /// <summary>
        /// Replaces the whole alert table with the given list, with every row tagged with one
        /// interviewId: existing rows of all interviews are deleted first, inside the same lock.
        /// There is no transaction, so if an insert fails partway, the rows inserted so far stay
        /// and the rest are missing.
        /// </summary>
        public void Mt_Insert_TB_StoreCheck_Alertas(Models.Request_STORECHECK_ALERTAS.List[] list, string interviewid)
        {
            try
            {
                lock (m_ControlBloqueo)
                {
                    m_conexion.DeleteAll<TB_StoreCheck_Alertas>();
                    foreach (var item in list)
                    {
                        TB_StoreCheck_Alertas objAlerta = new TB_StoreCheck_Alertas
                        {
                            interviewId = interviewid,
                            Item = item.Item.ToString(),
                            OrdenId = item.OrdenId.ToString()

                        };

                        m_conexion.Insert(objAlerta);
                    }

                }
            }
            catch (Exception er)
            {

                throw er;
            }
        }

        /// <summary>
        /// Alert lookup by key. Null when nothing matches, and a no-data placeholder when the query
        /// throws.
        /// </summary>
        public TB_StoreCheck_Alertas GetTB_StoreCheck_AlertasById(int _Id)
        {
            TB_StoreCheck_Alertas val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Alertas
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Alertas>().Where(t => t.TB_StoreCheck_AlertasId == _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_StoreCheck_Alertas() { Item = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        /// <summary>
        /// Returns the alerts whose interviewId text equals the number, so 9001 matches "9001".
        /// Failure gives a one-element placeholder list.
        /// </summary>
        public List<TB_StoreCheck_Alertas> GetTB_StoreCheck_AlertasByInterviewId(Int32 _Id)
        {
            List<TB_StoreCheck_Alertas> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Alertas
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Alertas>().Where(t => t.interviewId == _Id.ToString()).ToList();
                }
                catch (Exception er)
                {
                    val = new List<TB_StoreCheck_Alertas>() { new TB_StoreCheck_Alertas { Item = "No hay datos" } };
                }
            }

            return val;

        }

        #endregion

        #region "TB_StoreCheck_Galerias"

        /// <summary>
        /// Empties the gallery table; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_StoreCheck_Galerias()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_StoreCheck_Galerias>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns every gallery row, or a one-element placeholder whose photo text says no data.
        /// </summary>
        public List<TB_StoreCheck_Galerias> GetTB_StoreCheck_GaleriasAll()
        {
            List<TB_StoreCheck_Galerias> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Galerias
            lock (m_ControlBloqueo)
            {
                try
                {
                    string query = string.Format($"SELECT * FROM TB_StoreCheck_Galerias;");
                    lst = m_conexion.Query<TB_StoreCheck_Galerias>(query);
                }
                catch (Exception er)
                {
                    return new List<TB_StoreCheck_Galerias>() { new TB_StoreCheck_Galerias { photo = "No hay datos" } };
                }
            }

            return lst;

        }

        /// <summary>
        /// Plain insert of one gallery row; the object on success, null when no row was added.
        /// </summary>
        public TB_StoreCheck_Galerias Mt_Insert_TB_StoreCheck_Galerias(TB_StoreCheck_Galerias ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_StoreCheck_GaleriasId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Gallery lookup by key. Null when nothing matches, and a placeholder on failure.
        /// </summary>
        public TB_StoreCheck_Galerias GetTB_StoreCheck_GaleriasById(int _Id)
        {
            TB_StoreCheck_Galerias val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Galerias
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Galerias>().Where(t => t.TB_StoreCheck_GaleriasId == _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_StoreCheck_Galerias() { photo = "No hay datos con ese Id" };
                }
            }

            return val;

        }

        /// <summary>
        /// Galleries are matched on attributeId, compared as text with the number's decimal form.
        /// </summary>
        public List<TB_StoreCheck_Galerias> GetTB_StoreCheck_GaleriasByRutaId(Int32 _Id)
        {
            List<TB_StoreCheck_Galerias> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_Galerias
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_Galerias>().Where(t => t.attributeId == _Id.ToString()).ToList();
                }
                catch (Exception er)
                {
                    val = new List<TB_StoreCheck_Galerias>() { new TB_StoreCheck_Galerias() { photo = "No hay datos" } };
                }
            }

            return val;

        }

        #endregion

        #region "TB_StoreCheck_PDVInfo"
        /// <summary>
        /// Empties the point-of-sale info table; true unless there is no connection.
        /// </summary>
        public bool LimpiarTB_StoreCheck_PDVInfo()
        {
            int resultado = 0;
            if (m_conexion is null)
                return false;

            lock (m_ControlBloqueo)
            {
                try
                {
                    m_conexion.DeleteAll<TB_StoreCheck_PDVInfo>();
                }
                catch (Exception er)
                {
                    throw;
                }

            }
            //Retorno resultado
            if (resultado == 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// Returns the info rows ordered by Nombre, or one no-data placeholder on failure.
        /// </summary>
        public List<TB_StoreCheck_PDVInfo> GetTB_StoreCheck_PDVInfoAll()
        {
            List<TB_StoreCheck_PDVInfo> lst = null;
            if (m_conexion is null)
                return lst;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_PDVInfo
            lock (m_ControlBloqueo)
            {
                try
                {
                    lst = m_conexion.Table<TB_StoreCheck_PDVInfo>().OrderBy(p => p.Nombre).ToList();
                }
                catch (Exception er)
                {
                    return new List<TB_StoreCheck_PDVInfo>() { new TB_StoreCheck_PDVInfo { Nombre = "No hay datos" } };
                }
            }

            return lst;

        }

        /// <summary>
        /// Plain insert of one info row; the object on success, null when no row was added.
        /// </summary>
        public TB_StoreCheck_PDVInfo Mt_Insert_TB_StoreCheck_PDVInfo(TB_StoreCheck_PDVInfo ObjInsertar)
        {
            int resultado = 0, error = 0;
            if (m_conexion is null || ObjInsertar == null)
                return ObjInsertar;

            //Inserto
            try
            {
                lock (m_ControlBloqueo)
                {
                    resultado = m_conexion.Insert(ObjInsertar);
                }
                //Evaluo si hubo error
                if (resultado == 0)
                    error++;
                else
                    _ = ObjInsertar.TB_StoreCheck_PDVInfoId;
            }
            catch (Exception er)
            {
                throw er;
            }

            //Retorno resultado
            if (error == 0)
                return ObjInsertar;
            else
                return null;
        }

        /// <summary>
        /// Returns the first row that meets the key condition, null when none does, and a
        /// placeholder whose Nombre says no data when the query throws.
        /// </summary>
        public TB_StoreCheck_PDVInfo GetTB_StoreCheck_PDVInfoById(int _Id)
        {
            TB_StoreCheck_PDVInfo val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_PDVInfo
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_PDVInfo>().Where(t => t.TB_StoreCheck_PDVInfoId >= _Id).FirstOrDefault();
                }
                catch (Exception er)
                {
                    val = new TB_StoreCheck_PDVInfo() { Nombre = "No hay datos con ese Id" };
                }
            }

            return val;

        }


        /// <summary>
        /// Returns all info rows for one point of sale. A failure gives a one-element placeholder
        /// list rather than null.
        /// </summary>
        public List<TB_StoreCheck_PDVInfo> GetTB_StoreCheck_PDVInfoByPdvId(Int32 _PDVId)
        {
            List<TB_StoreCheck_PDVInfo> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_PDVInfo
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_PDVInfo>().Where(t => t.PdvId == _PDVId).ToList();
                }
                catch (Exception er)
                {
                    val = new List<TB_StoreCheck_PDVInfo>() { new TB_StoreCheck_PDVInfo { Nombre = "No hay datos" } };
                }
            }

            return val;

        }


        /// <summary>
        /// Returns all info rows whose InterviewId equals the argument. A failure gives a
        /// one-element placeholder list.
        /// </summary>
        public List<TB_StoreCheck_PDVInfo> GetTB_StoreCheck_PDVInfoByInterviewId(Int64 interviewId)
        {
            List<TB_StoreCheck_PDVInfo> val = null;
            if (m_conexion is null)
                return val;

            //ACA DEBO TENER LA LISTA DE TB_StoreCheck_PDVInfo
            lock (m_ControlBloqueo)
            {
                try
                {
                    val = m_conexion.Table<TB_StoreCheck_PDVInfo>().Where(t => t.InterviewId == interviewId).ToList();
                }
                catch (Exception er)
                {
                    val = new List<TB_StoreCheck_PDVInfo>() { new TB_StoreCheck_PDVInfo { Nombre = "No hay datos" } };
                }
            }

            return val;

        }
        #endregion
    }
}
