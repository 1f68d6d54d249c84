/*
 * Fetches notifications for the current user and study, mirrors them into the local
 * TB_Notificacion table, and tells the server when an interview's notification has been reviewed.
 * Each instance builds its token, both URLs and the study request at construction from
 * App.CurrentUser and App.DNSettings, which must already be set.
 */
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.NOTIFICACION;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;


namespace StoreExecution.Servicios
{
    public class NotificacionesAPI :BaseAPI
    {
        #region Constructor
        public NotificacionesAPI()
        {
            #region Carga
            _objRequest = Mt_CreaQR();
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlNotificaciones;
            UrlServicioRevision = App.DNSettings.P_UrlNoticacionRevisada;
            #endregion
        }
        #endregion

        #region Variables
        private string _tokenId;
        private QueryRequest _objRequest;
        private string _Result;
        private string UrlServicio;
        private string UrlServicioRevision;
        #endregion

        #region Methods

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its errors. The interview id
        /// is appended as a path segment, e.g. id 42 posts to the review URL followed by /42.
        /// Nothing is sent when no review URL is configured.
        /// </summary>
        public async void InterviewNotificada(Int64 interViewId)
        {
            if (!string.IsNullOrEmpty(UrlServicioRevision))
            {

                _Result = await Post($"{UrlServicioRevision}/{interViewId}", _tokenId, _objRequest);
            }
        }
        /// <summary>
        /// Returns the notifications it stored, or an empty list when the URL is missing or the
        /// response is null. If parsing or storing throws part way, it returns whatever was added
        /// before the error, after writing the message to the console.
        /// </summary>
        public async Task<List<TB_Notificacion>> ConsultarNotificacionesUsuario()
        {

            List<TB_Notificacion> _Notificacion = new List<TB_Notificacion>();
            if (!string.IsNullOrEmpty(UrlServicio))
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);
            }
            else
            {
                return _Notificacion;
            }

            if (_Result != null)
            {
                try
                {
                    var ResultadoNotificaciones = RequestNotificacion.FromJson(_Result.ToString());
                    // Cleared before the result is checked, so an empty result also empties the
                    // local table.
                    App.DbUtiles.LimpiarTB_Notificacion();
                    if (ResultadoNotificaciones != null)
                    {
                        if (ResultadoNotificaciones.Result?.Length > 0)
                        {
                            // Called only when there is at least one notification to insert.
                            App.DbUtiles.ValidarTablaNotificacion();
                            foreach (var item in ResultadoNotificaciones.Result)
                            {

                                var ObjNotificacion = new TB_Notificacion
                                {
                                    InterviewId = item.IdInterViewId,
                                    Nombre = item.Nombre,
                                    Total = item.Total
                                };
                                App.DbUtiles.Mt_Insert_Notificacion(ObjNotificacion);
                                _Notificacion.Add(ObjNotificacion);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);

                   return _Notificacion;


                }

            }

            return _Notificacion;
        }


        /// <summary>
        /// Crear modelo
        /// </summary>
        /// <returns></returns>
        private static QueryRequest Mt_CreaQR()
        {
            return new QueryRequest
            {
                Filters = new List<EntityDto> { },
                EstudioId = App.DNSettings.P_EstudioId
            };



        }
        #endregion
    }
}
