using StoreExecution.Models;
using StoreExecution.Servicios;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System.ComponentModel;

namespace StoreExecution.ViewModels
{
    public class MapsPageViewModel : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Filter passed to every App.DbUtiles query in this class. It is set once by the
        /// constructor.
        /// </summary>
        public TipoPantallaEnum TipoPantalla { get; set; }

        public MapsPageViewModel(TipoPantallaEnum tipoPantalla)
        {            
            TipoPantalla = tipoPantalla;
        }

        public List<TB_MyDashboard_Auditorias> Tbmydashboardauditorias()
        {
            return App.DbUtiles.GetTB_MyDashboard_AuditoriasAll(null, null, TipoPantalla);
        }

        public List<CustomPin> Pines()
        {
            List<TB_MyDashboard_Auditorias> _listaAuditorias = App.DbUtiles.GetTB_MyDashboard_Auditorias_Mapa(TipoPantalla);

            List<CustomPin> _pines = new List<CustomPin>();
            _listaAuditorias.ForEach(tma =>
            {
                // Missing coordinates are written back onto the row as "0", which the check below
                // treats as "no position".
                if (string.IsNullOrEmpty(tma.Latitud))
                    tma.Latitud = "0";
                if (string.IsNullOrEmpty(tma.Longitud))
                    tma.Longitud = "0";

                // Only the exact string "0" counts as missing, and both coordinates must be
                // present for a pin.
                if (tma.Latitud != "0" && tma.Longitud != "0")
                {
                    // Under a culture that uses ',', "19.43" becomes "19,43" and parses as 19.43.
                    // The leading 1, 2 or 3 is dropped from TipoTienda, so "2Super" becomes
                    // "Super", and an empty value gives "".
                    _pines.Add(new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(Convert.ToDouble(tma.Latitud.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)), Convert.ToDouble(tma.Longitud.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator))),
                        Label = tma.Nombre,
                        Address = tma.Color,
                        Id = tma.Id,
                        Url = tma.Thumbnail,
                        Color = tma.Color,
                        Canal = tma.Canal,
                        Nota = tma.Nota.ToString(),
                        TipoTienda = string.IsNullOrEmpty(tma.TipoTienda) ? "" : (tma.TipoTienda.StartsWith("1") || tma.TipoTienda.StartsWith("2") || tma.TipoTienda.StartsWith("3")) ? tma.TipoTienda.Substring(1) : tma.TipoTienda,
                        Vendedor = tma.Vendedor
                    });
                }
            });

            return _pines;

        }

        public List<CustomPin> PinesPDV(string interviewId)
        {
            // Convert.ToInt64 throws if interviewId is not numeric.
            List<TB_StoreCheck_PDVInfo> _listaPDV = App.DbUtiles.GetTB_StoreCheck_PDVInfoByInterviewId(Convert.ToInt64(interviewId));

            List<CustomPin> _pines = new List<CustomPin>();
            var TbMyDashBoardAuditorias = App.DbUtiles.GetTB_MyDashboard_AuditoriasByInterviewId(interviewId);

            // With no dashboard record, an empty one stands in, so its coordinates start as "0"
            // and the point-of-sale values take over.
            if (TbMyDashBoardAuditorias == null)
                TbMyDashBoardAuditorias = new TB_MyDashboard_Auditorias();

            // The same dashboard object is shared by every row. The first row that supplies
            // coordinates, or a score, fixes them for all later pins.
            _listaPDV.ForEach(tsp =>
            {
                if (string.IsNullOrEmpty(TbMyDashBoardAuditorias.Latitud))
                    TbMyDashBoardAuditorias.Latitud = "0";
                if (string.IsNullOrEmpty(TbMyDashBoardAuditorias.Longitud))
                    TbMyDashBoardAuditorias.Longitud = "0";

                // A pin is considered if either the dashboard record or this point of sale has
                // both coordinates.
                if ((TbMyDashBoardAuditorias.Latitud != "0" && TbMyDashBoardAuditorias.Longitud != "0") || (tsp.Latitude != "0" && tsp.Longitude != "0"))
                {
                    if (TbMyDashBoardAuditorias.Latitud == "0" && !string.IsNullOrEmpty(tsp.Latitude) && tsp.Latitude != "0")
                    {
                        TbMyDashBoardAuditorias.Latitud = tsp.Latitude;
                    }
                    if (TbMyDashBoardAuditorias.Longitud == "0" && !string.IsNullOrEmpty(tsp.Longitude) && tsp.Longitude != "0")
                    {
                        TbMyDashBoardAuditorias.Longitud = tsp.Longitude;
                    }

                    // A zero score is replaced by the first entry of the stored scores table, and
                    // its colour, but only when that value is numeric.
                    if (TbMyDashBoardAuditorias.Nota == 0)
                    {
                        var lst = App.DbUtiles.GetTB_StoreCheck_NotasAll();
                        if (lst != null && lst.Count > 0 && DNUtils.IsNumeric(lst.FirstOrDefault().Value))
                        {
                            TbMyDashBoardAuditorias.Nota = Convert.ToDouble(lst.FirstOrDefault().Value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
                            TbMyDashBoardAuditorias.Color = lst.FirstOrDefault().Color;
                        }
                    }

                    // Checked again because the point of sale may have supplied only one
                    // coordinate.
                    if (TbMyDashBoardAuditorias.Latitud != "0" && TbMyDashBoardAuditorias.Longitud != "0")
                    {
                        _pines.Add(new CustomPin
                        {
                            Type = PinType.Place,
                            Position = new Position(Convert.ToDouble(TbMyDashBoardAuditorias.Latitud.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)), Convert.ToDouble(TbMyDashBoardAuditorias.Longitud.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator))),
                            Label = tsp.Nombre,
                            Address = TbMyDashBoardAuditorias.Color,
                            Id = tsp.PdvId,
                            Url = tsp.Thumbnail,
                            Color = TbMyDashBoardAuditorias.Color,
                            Canal = tsp.Canal,
                            Nota = TbMyDashBoardAuditorias.Nota.ToString(),
                            TipoTienda = string.IsNullOrEmpty(tsp.Gec) ? tsp.Ciudad : tsp.Gec,
                            Vendedor = tsp.Vendedor
                        });
                    }
                }
            });

            // The list is empty when the interview has no point-of-sale rows or none of them
            // yields coordinates.
            return _pines;
        }
    }
}
