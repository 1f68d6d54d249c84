/*
 * Loads the routes dashboard into the local routes table, one row per route. A request for page 1
 * clears the table before the post, and other pages add their rows to it. Any non-null response is
 * parsed, and a non-null Result is passed to Mt_PersisteMy_Dashboard_Rutas for insertion.
 * Exceptions from the post, the parse or the inserts come back as the returned string; otherwise
 * the result is "OK".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.MY_DASHBORD_NOTAS;
using StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS;

namespace StoreExecution.Servicios
{
    public class Consulta_MyDashboard_RutasAPI : BaseAPI
    {
        string _tokenId;
        string _Result;
        string UrlServicio;

        public Consulta_MyDashboard_RutasAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlMy_DashBoard_Rutas;
        }

        public async Task<string> PostMy_Dashboard_RutasInfo(QueryRequest _objRequest)
        {
            try
            {

                // The null-conditional means a null request compares false here, so the table is
                // cleared only when Page is exactly 1.
                if(_objRequest?.Page == 1){
                    App.DbUtiles.LimpiarTB_MyDashboard_Rutas();
                }
                    
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                // Only null is filtered out here, so any other text, whatever it contains, is
                // handed to FromJson.
                if (_Result != null)
                {
                    Request_My_Dashboard_Rutas _objCOnsulta = Request_My_Dashboard_Rutas.FromJson(_Result.ToString());
                    if (_objCOnsulta?.Result != null)
                    {
                        Mt_PersisteMy_Dashboard_Rutas(_objCOnsulta.Result);
                    }
                }

            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }
            return "OK";
        }

        /// <summary>
        /// Inserts each route with its numbers converted to strings. An empty Color is replaced by
        /// a fixed default, and a missing Alertas value is stored as null rather than as text. A
        /// null Rutas section throws, and the rethrow sends the exception to the caller's catch.
        /// </summary>
        string Mt_PersisteMy_Dashboard_Rutas(StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS.Result _ObjConsulta)
        {
            try
            {
                if (_ObjConsulta != null)
                {
                    foreach (StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS.List ruta in _ObjConsulta.Rutas.List)
                    {
                        App.DbUtiles.Mt_Insert_TB_MyDashboard_Rutas(new TB_MyDashboard_Rutas
                        {
                            Color = string.IsNullOrEmpty(ruta.Color) ? "#d4071" : ruta.Color.Trim().ToUpper(),
                            Nombre = ruta.Nombre,
                            Nota = ruta.Nota.ToString(),
                            Ruta = ruta.Ruta.ToString(),
                            Alertas = ruta.Alertas.HasValue? ruta.Alertas.ToString() : null,
                            PDV = ruta.Pdv.ToString()
                        });
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return "OK";
        }
    }
}
