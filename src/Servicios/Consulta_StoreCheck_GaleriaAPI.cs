/*
 * Retrieves the photo gallery for a store check and replaces the local gallery table with it.
 * PostInfo posts the query and filters out empty or "Error de servidor" responses, which set a
 * user message instead. A parsed response with a gallery list goes to
 * Mt_PersisteTB_StoreCheck_Galerias, which clears the table and inserts one row per photo.
 * Exceptions come back as the returned string; otherwise the result is "OK".
 */
using System;
using System.Collections.Generic;
using StoreExecution.Models;
using StoreExecution.Models.Request_STORECHECK_GALERIA;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace StoreExecution.Servicios
{
    public class Consulta_StoreCheck_GaleriaAPI : BaseAPI
    {
        string _tokenId;
        string _Result;
        string UrlServicio;
      
        public Consulta_StoreCheck_GaleriaAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlDetalle_Galerias;
        }

        public async Task<string> PostInfo(QueryRequest _objRequest)
        {
            try
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    Request_StoreCkeck_Galeria _objCOnsulta = Request_StoreCkeck_Galeria.FromJson(_Result.ToString());
                    // The table is cleared only inside the persist method, so a response without a
                    // gallery list leaves the previous photos in place.
                    if (_objCOnsulta?.Result?.Galeria?.List != null)
                    {
                        Mt_PersisteTB_StoreCheck_Galerias(_objCOnsulta.Result.Galeria.List);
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
        /// Clears the table and inserts each entry, turning the interview, attribute, description
        /// and photo values into strings with ToString, while thumbnail is copied as it comes. The
        /// clear happens before any insert, so an exception partway leaves a partly filled table.
        /// The rethrow sends that exception to PostInfo's catch, where it becomes the returned
        /// message.
        /// </summary>
        string Mt_PersisteTB_StoreCheck_Galerias(List[] _ObjConsulta)
        {
            try
            {
                if (_ObjConsulta != null)
                {

                    // Clearing before the loop makes the table hold only this response's photos.
                    App.DbUtiles.LimpiarTB_StoreCheck_Galerias();

                    foreach (List Galerias in _ObjConsulta)
                    {
                        App.DbUtiles.Mt_Insert_TB_StoreCheck_Galerias(new TB_StoreCheck_Galerias
                        {
                            InterviewID = Galerias.InterviewId.ToString(),
                            attributeId = Galerias.AttributeId.ToString(),
                            description = Galerias.Description.ToString(),
                            thumbnail = Galerias.Thumbnail,
                            photo = Galerias.Photo.ToString()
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
