/*
 * Asks the PDV count service how many rows match the current query and stores that number on the
 * breadcrumb of the named screen. PostPDVCantInfo posts the request and passes Counters.RowCount
 * to Mt_PersisteCantPDVs, or 0 when Counters or RowCount is missing. Failed replies only set
 * App.MensajeGlobal and still return "OK".
 */
using System;
using System.Threading.Tasks;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.PDVCant;

namespace StoreExecution.Servicios
{
    /// <summary>
    /// Cantidad de PDVs del filtro actual: se guarda en TB_Breadcrumbs.CantPDVs de la pantalla.
    /// </summary>
    public class ConsultaPDVCantAPI : BaseAPI
    {
        #region Variables
        private string _tokenId;
        private string _Result;
        private string UrlServicio;
        #endregion

        #region Constructor
        public ConsultaPDVCantAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_Urlpdvcant;
        }
        #endregion

        #region Methods
        public async Task<string> PostPDVCantInfo(QueryRequest _objRequest, string _NombrePantalla)
        {
            try
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    RequestPDVCant _objCOnsulta = RequestPDVCant.FromJson(_Result);
                    // A missing Counters or RowCount stores 0, which overwrites any earlier count
                    // for that screen.
                    Mt_PersisteCantPDVs(_NombrePantalla, Convert.ToInt32(_objCOnsulta?.Counters?.RowCount ?? 0));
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
                // An exception here, including one from the database update, returns its message
                // instead of "OK".
                return ex.Message.ToString();
            }
            return "OK";
        }

        void Mt_PersisteCantPDVs(string _NombrePantalla, int _CantPDVs)
        {
            TB_Breadcrumbs ObjBreadcrumb = App.DbUtiles.GetTB_Breadcrumbs_x_Pantalla(_NombrePantalla);
            // Only an existing breadcrumb whose name matches exactly is updated. When the screen
            // has no breadcrumb, the count is dropped and no row is created.
            if (ObjBreadcrumb != null && ObjBreadcrumb.Nombre_Pantalla == _NombrePantalla)
            {
                ObjBreadcrumb.CantPDVs = _CantPDVs;
                App.DbUtiles.Mt_Update_TB_Breadcrumbs(ObjBreadcrumb);
            }
        }
        #endregion
    }
}
