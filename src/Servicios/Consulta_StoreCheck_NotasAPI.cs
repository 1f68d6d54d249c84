/*
 * Fetches the notes of a store check and replaces the local store-check notes table with them.
 * PostInfo posts the query, skips empty or "Error de servidor" replies with a user message, and
 * parses the rest. Only the first note list is used: Mt_PersisteTB_StoreCheck_Notas clears the
 * table and inserts a row for each note. The returned string is "OK" or the message of an
 * exception raised along the way.
 */
using System;
using System.Collections.Generic;
using StoreExecution.Models;
using StoreExecution.Models.Request_STORECHECK_NOTAS;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace StoreExecution.Servicios
{
    public class Consulta_StoreCheck_NotasAPI : BaseAPI
    {
        string _tokenId;
        string _Result;
        string UrlServicio;

        public Consulta_StoreCheck_NotasAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlDetalle_Notas;
        }
        public async Task<string> PostInfo(QueryRequest _objRequest)
        {
            try
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    Request_StoreCkeck_Notas _objCOnsulta = Request_StoreCkeck_Notas.FromJson(_Result.ToString());
                    // A response without NoteList1 leaves the table uncleared, so the notes from
                    // the earlier call stay visible.
                    if (_objCOnsulta?.Result?.NoteList1?.List != null)
                    {
                        Mt_PersisteTB_StoreCheck_Notas(_objCOnsulta.Result.NoteList1.List);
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
        /// Clears, then maps each note; Color is trimmed and upper-cased, so " ab12cd " is stored
        /// as "AB12CD". A null Color throws partway through, the rethrow carries the exception to
        /// PostInfo, and the notes inserted before it remain.
        /// </summary>
        string Mt_PersisteTB_StoreCheck_Notas(List[] _ObjConsulta)
        {
            try
            {
                if (_ObjConsulta != null)
                {

                    App.DbUtiles.LimpiarTB_StoreCheck_Notas();
                    foreach (List Nota in _ObjConsulta)
                    {
                        App.DbUtiles.Mt_Insert_TB_StoreCheck_Notas(new TB_StoreCheck_Notas
                        {
                            Id = Nota.Id.ToString(),
                            Name = Nota.Name,
                            FullName = Nota.FullName,
                            Color = Nota.Color.Trim().ToUpper(),
                            Order = Nota.Order,
                            Value = Nota.Value.ToString()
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
