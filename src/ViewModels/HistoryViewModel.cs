/*
 * Builds a trend chart and the matching study item for a detail page, keyed by an item id passed
 * as text. CreateChart turns every stored trend row for the item into a chart entry, using the
 * row's value, name and colour. It returns bar, point, line, donut, radial gauge and radar charts
 * built on the same entries. The constructor shows only the first, the bar chart, and loads the
 * item record only after that succeeds.
 */
using Microcharts;
using StoreExecution.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using SkiaSharp;
using StoreExecution.Servicios;

namespace StoreExecution.ViewModels
{
    public class HistoryViewModel : ContentPage
    {
        private Chart chartHistory;
        private TB_ItemsCategoriaEstudio itemCategoriaEstudio;

        public Chart ChartHistory
        {
            get => chartHistory;
            set
            {
                chartHistory = value;
                OnPropertyChanged("ChartHistory");
            }
        }

        /// <summary>
        /// Capitalises the item's name in place on the object that was assigned, before notifying
        /// bindings.
        /// </summary>
        public TB_ItemsCategoriaEstudio ItemCategoriaEstudio
        {
            get => itemCategoriaEstudio;
            set
            {
                itemCategoriaEstudio = value;
                if (value != null)
                {
                    itemCategoriaEstudio.Ite_FullName = DNUtils.FirstCharToUpper(value.Ite_FullName);
                }
                OnPropertyChanged("ItemCategoriaEstudio");
            }
        }

        public HistoryViewModel(string id)
        {
            // A non-numeric id leaves both the chart and the item null, so the page renders empty.
            if (DNUtils.IsNumeric(id))
            {
                var ItemId = System.Convert.ToInt32(id);
                var _chart = CreateChart(ItemId);
                // CreateChart always returns six charts, even with no trend rows, so this holds
                // whenever the id is numeric.
                if (_chart != null && _chart.Length > 0)
                {
                    ChartHistory = _chart[0];
                    ItemCategoriaEstudio = App.DbUtiles.Obtener_TB_ItemsCategoriaEstudio_x_Id(ItemId);
                }
            }
        }

        /// <summary>
        /// The list is shared by reference across all six charts, so changing one chart's entries
        /// changes them all.
        /// </summary>
        private static Chart[] CreateChart(int tb_itemCategoriasEstudioId)
        {
            var entries = new List<Microcharts.Entry>();
            App.DbUtiles.Obtener_TB_Trends_x_ItemCategoria(tb_itemCategoriasEstudioId).ForEach(tb_trend => {

                // Tre_Value is parsed with the current culture's number format, and the raw text
                // is reused unchanged as the value label.
                entries.Add(new Microcharts.Entry(float.Parse(tb_trend.Tre_Value))
                {
                    Label = $"{tb_trend.Tre_Name}",
                    ValueLabel = $"{tb_trend.Tre_Value}",
                    Color = SKColor.Parse(tb_trend.Tre_Color),
                    TextColor = SKColor.Parse("#336699")
                });
            });

            var charts = new Chart[6];
            charts[0] = new BarChart
            {
                Entries = entries,
                LabelOrientation = Orientation.Horizontal,
                ValueLabelOrientation = Orientation.Vertical,
                LabelTextSize = 30,
                LabelColor = SKColor.Parse("#336699"),
                IsAnimated =true
            };

            charts[1] = new PointChart
            {
                Entries = entries,
            };

            charts[2] = new LineChart
            {
                Entries = entries,
                LineMode = LineMode.Straight,
                LineSize = 8,
                PointMode = PointMode.Square,
                PointSize = 18,
                LabelOrientation = Orientation.Vertical,
                ValueLabelOrientation = Orientation.Vertical,
                LabelTextSize = 35,
                LabelColor = SKColor.Parse("#336699"),
                IsAnimated = true
            };
            charts[3] = new DonutChart
            {
                Entries = entries,
            };

            charts[4] = new RadialGaugeChart
            {
                Entries = entries,
            };

            charts[5] = new RadarChart
            {
                Entries = entries
            };

            return charts;
        }
    }
}
