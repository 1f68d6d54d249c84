/*
 * Fetches the global notes from the configured service and rebuilds three local tables from them.
 * PostNotasGlobalesInfo posts the query, parses the reply and passes its Result to
 * Mt_PersisteNotasGlobales. That method clears trends, items and categories, then inserts each
 * non-null note list as a category, its entries as items and each item's trends. Every row is
 * linked to the id returned for its parent. Failed replies set App.MensajeGlobal and still return
 * "OK"; only an exception returns its message instead.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.NG;

namespace StoreExecution.Servicios
{
    /// <summary>
    /// Notas globales del Reporte General: categorías (noteList1..8), sus items y la tendencia por ola de cada item.
    /// </summary>
    public class ConsultaNotasGlobalesAPI : BaseAPI
    {
        #region Variables
        private string _tokenId;
        private string _Result;
        private string UrlServicio;
        #endregion

        #region Constructor
        /// <summary>
        /// The token and URL are read once here, so App.CurrentUser and App.DNSettings must be set
        /// before construction, or this throws NullReferenceException.
        /// </summary>
        public ConsultaNotasGlobalesAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_Urlnotasglobales;
        }
        #endregion

        #region Methods
        public async Task<string> PostNotasGlobalesInfo(QueryRequest _objRequest)
        {
            try
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                // Any non-empty reply other than ErrorServidor is treated as data, and nothing is
                // persisted when the parsed Result is null.
                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    RequestNotasGlobales _objCOnsulta = RequestNotasGlobales.FromJson(_Result);
                    if (_objCOnsulta?.Result != null)
                    {
                        Mt_PersisteNotasGlobales(_objCOnsulta.Result);
                    }
                }
                else
                {
                    // An empty success body maps to the no-data message. ErrorServidor contains
                    // "Error", so it maps to the connection message even when the cause was a
                    // server status rather than the network.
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
                // Callers tell success from failure by comparing the returned string to "OK".
                return ex.Message.ToString();
            }
            return "OK";
        }

        void Mt_PersisteNotasGlobales(Result _ObjResultado)
        {
            // Trends, then items, then categories are cleared, children before parents, before any
            // insert. If a later step throws, the tables keep only the rows inserted up to that
            // point.
            App.DbUtiles.LimpiarTB_Trend();
            App.DbUtiles.LimpiarTB_ItemsCategoriaEstudio();
            App.DbUtiles.LimpiarTB_CategoriasEstudio();

            long _EstudioId = App.DNSettings.P_EstudioId;
            // The eight slots are walked in order, so noteList1 is stored first; a null slot is
            // skipped and leaves no row.
            NoteList[] ListasNotas = { _ObjResultado.NoteList1, _ObjResultado.NoteList2, _ObjResultado.NoteList3, _ObjResultado.NoteList4,
                                       _ObjResultado.NoteList5, _ObjResultado.NoteList6, _ObjResultado.NoteList7, _ObjResultado.NoteList8 };

            foreach (NoteList ObjNoteList in ListasNotas)
            {
                if (ObjNoteList == null)
                    continue;

                // The returned id becomes the parent key for this category's items. A category
                // whose List is null is still stored, with no items.
                int CategoriaId = App.DbUtiles.Mt_Update_TB_CategoriasEstudio(new TB_CategoriasEstudio
                {
                    TB_EstudioId = _EstudioId,
                    Cat_Name = ObjNoteList.Name ?? ""
                });

                if (ObjNoteList.List == null)
                    continue;

                foreach (List Item in ObjNoteList.List)
                {
                    // FullName falls back to Name, then to an empty string. Both ranges go through
                    // Mt_ConvierteEntero, so a blank or non-numeric range is stored as 0.
                    int ItemId = App.DbUtiles.Mt_Update_TB_ItemsCategoriaEstudio(new TB_ItemsCategoriaEstudio
                    {
                        TB_CategoriasEstudioId = CategoriaId,
                        Ite_Name = Item.Name ?? "",
                        Ite_FullName = Item.fullName ?? Item.Name ?? "",
                        Ite_Valor = Convert.ToDecimal(Item.Value),
                        Ite_Color = Item.Color?.Trim(),
                        Rango_ini = Mt_ConvierteEntero(Item.Rango_ini),
                        Rango_fin = Mt_ConvierteEntero(Item.Rango_fin),
                        Ancho = Item.Ancho,
                        Alto = Item.Alto,
                        SizeValue = Item.SizeValue,
                        SizeName = Item.SizeName
                    });

                    if (Item.Trend == null)
                        continue;

                    foreach (Trend ObjTrend in Item.Trend)
                    {
                        App.DbUtiles.Mt_Update_TB_Trends(new TB_Trend
                        {
                            TB_ItemCategoriasEstudioId = ItemId,
                            Tre_Name = ObjTrend.OlaName,
                            Tre_Value = ObjTrend.Value.ToString(),
                            Tre_Color = ObjTrend.Color?.Trim()
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Parses with the invariant culture: "12.6" becomes 13 through Convert.ToInt32, while
        /// "12.5" becomes 12 because ties round to even. NumberStyles.Number accepts thousands
        /// separators, so "1,200" gives 1200. Null, blank or other text gives 0, and a value beyond
        /// the Int32 range makes Convert.ToInt32 throw.
        /// </summary>
        static int Mt_ConvierteEntero(string valor)
        {
            if (decimal.TryParse(valor?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal numero))
                return Convert.ToInt32(numero);
            return 0;
        }
        #endregion
    }
}
