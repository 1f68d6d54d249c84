/*
 * Fetches the measured items of a store check and replaces the local items table with them.
 * PostInfo posts the query and skips responses that are empty or equal to "Error de servidor",
 * setting a user message for those instead. When the parsed response has a detail list,
 * Mt_PersisteTB_StoreCheck_Items clears the table and inserts one row per item. Exceptions from
 * any step come back as the returned string.
 */
using System;
using System.Collections.Generic;
using StoreExecution.Models;
using StoreExecution.Models.Request_STORECHECK_ITEMS;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace StoreExecution.Servicios
{
    public class Consulta_StoreCheck_ItemsAPI : BaseAPI
    {
        string _tokenId;
        string _Result;
        string UrlServicio;

        public Consulta_StoreCheck_ItemsAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlDetalle_Items;
        }

        public async Task<string> PostInfo(QueryRequest _objRequest)
        {
            try
            {

                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    Request_StoreCkeck_Items _objCOnsulta = Request_StoreCkeck_Items.FromJson(_Result.ToString());
                    // The clear lives in the persist method, so a response without a detail list
                    // keeps the items stored by the previous call.
                    if (_objCOnsulta?.Result?.Detalle?.List != null)
                    {
                        Mt_PersisteTB_StoreCheck_Items(_objCOnsulta.Result.Detalle.List);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_Result))
                    {
                        App.MensajeGlobal = "No hay datos para consultar.";
                    }
                    else
                    {
                        if (_Result.Contains("Error"))
                        {
                            App.MensajeGlobal = "No hay conexión a internet. Verifique su red de datos";
                        }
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
        /// Needs a non-null array, which the caller's null check ensures. Each row keeps the
        /// original item and measurement values, with the variable name trimmed and the ids
        /// converted to strings.
        /// </summary>
        string Mt_PersisteTB_StoreCheck_Items(List[] list)
        {
            try
            {
                App.DbUtiles.LimpiarTB_StoreCheck_Items();
                foreach (List item in list)
                {
                    App.DbUtiles.Mt_Insert_TB_StoreCheck_Items(new TB_StoreCheck_Items
                    {
                        ID = item.Id.ToString(),
                        Variable = item.Variable.ToString().Trim(),
                        Variableid = item.Variableid.ToString(),
                        Item = item.Item,
                        Medicion = item.Medicion,
                        Alertas = "0"
                    });
                }

            }
            catch (Exception ex)
            {
                // The rethrow sends a failed insert to PostInfo's catch, and rows inserted before
                // it stay in the table.
                throw;
            }
            return "OK";
        }
    }
}
