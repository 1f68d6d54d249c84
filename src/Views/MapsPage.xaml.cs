/*
 * Shows store pins on a custom map, either for a single interview or for a whole screen's list of
 * points, using MapsPageViewModel as both data source and binding context. Both constructors give
 * the pin list to customMap.CustomPins and then add a matching CustomPin for each entry to
 * customMap.Pins. Those additions are posted back to the SynchronizationContext captured in the
 * constructor, so the map is only changed on the UI thread. When there are no pins, the page pops
 * itself off the navigation stack and shows a notice. CalculateDistance turns the pins' bounding
 * box into a zoom radius.
 */
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Maps.Map;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapsPage : ContentPage
    {
        MapsPageViewModel vm;
        /// <summary>
        /// Single-interview view: loads that interview's pins, adds each one to the map and zooms
        /// to 100 metres around it.
        /// </summary>
        public MapsPage(string interviewid)
        {
            try
            {
                vm = new MapsPageViewModel(TipoPantallaEnum.Detalle);
                this.BindingContext = vm;

                InitializeComponent();

                var pines = vm.PinesPDV(interviewid);
                // Null and empty lists both fail this test, so both fall through to the
                // pop-and-notify branch.
                if (pines?.Count > 0)
                {
                    customMap.CustomPins = pines;
                    // Captured on the constructor's thread; the Task.Run body only posts the work
                    // back here, so the pins are added and the map is moved on that context.
                    var syncContext = SynchronizationContext.Current;
                    Task.Run(() =>
                    {
                        syncContext.Post(delegate (object state)
                        {
                            pines.ForEach(cp =>
                            {
                                customMap.Pins.Add(new CustomPin
                                {
                                    Type = PinType.Place,
                                    Position = cp.Position,
                                    Label = cp.Label,
                                    Address = cp.Color,
                                    Id = cp.Id,
                                    Url = cp.Url,
                                    Color = cp.Color,
                                    Canal = cp.Canal.Trim(),
                                    Nota = cp.Nota,
                                    TipoTienda = cp.TipoTienda,
                                    Vendedor = cp.Vendedor
                                });
                                // This runs once per pin, so with several pins the map ends up
                                // centred on the last one in the list.
                                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(cp.Position, Distance.FromMeters(100)));
                            });
                        }, null);
                    });
                }
                else
                {
                    Navigation.PopAsync();
                    DNUtils.Notificar("No se tiene ubicación para el punto", 5);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the page is written to the console and shown to the
                // user rather than thrown.
                Console.WriteLine(ex.Message);
                DNUtils.Mensaje(ex.Message);
            }
        }

        /// <summary>
        /// Multi-point view for the given screen type: frames every pin by centring on the middle
        /// of their bounding box.
        /// </summary>
        public MapsPage(TipoPantallaEnum tipoPantalla)
        {
            vm = new MapsPageViewModel(tipoPantalla);
            this.BindingContext = vm;

            InitializeComponent();

            var pins = vm.Pines();

            if (pins.Count() > 0)
            {
                // FUNCIONALIDAD PARA QUE FOQUEE LOS PUNTOS 
                double LongitudMenor = pins.Min(d => d.Position.Longitude);
                double LatitudMenor = pins.Min(d => d.Position.Latitude);
                double LongitudMayor = pins.Max(d => d.Position.Longitude);
                double LatitudMayor = pins.Max(d => d.Position.Latitude);
                // The centre is the midpoint of the extreme values, e.g. latitudes -12.10 and
                // -12.00 give -12.05.
                var centro = new Position((LatitudMenor + LatitudMayor) / 2, (LongitudMenor + LongitudMayor) / 2);

                // The radius is the great-circle length of the box diagonal, from the south-west
                // corner to the north-east corner, in kilometres.
                var requiredRadius = CalculateDistance(LatitudMenor, LongitudMenor, LatitudMayor, LongitudMayor, 'K');
                // Acos returns NaN when rounding pushes its argument just past 1, which can happen
                // when all pins share one position; the radius then becomes 0.
                if (requiredRadius.ToString().Contains("NaN"))
                {
                    requiredRadius = 0;
                }

                customMap.CustomPins = pins;

                var syncContext = SynchronizationContext.Current;
                PintarPines(pins, syncContext);
                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(centro, Distance.FromKilometers(requiredRadius)));
            }
            else
            {
                Navigation.PopAsync();
                DNUtils.Notificar("No se tiene ubicaciones de los puntos.", 5);
            }
        }

        /// <summary>
        /// Adds the pins to the map in one callback posted to the given UI context; the returned
        /// task finishes once the callback has been queued, not once it has run.
        /// </summary>
        private async void PintarPines(List<CustomPin> pines, SynchronizationContext syncContext)
        {
            var task1 = Task.Run(() =>
            {
                syncContext.Post(delegate (object state)
                {
                    var countPines = 0;
                    pines.ForEach(cp =>
                    {
                        countPines = countPines + 1;
                        // The counter is incremented before this test, so only the first 5799 pins
                        // are added to the map; all of them still stay in CustomPins.
                        if (countPines < 5800)
                        {
                            customMap.Pins.Add(new CustomPin
                            {
                                Type = PinType.Place,
                                Position = cp.Position,
                                Label = cp.Label,
                                Address = cp.Color,
                                Id = cp.Id,
                                Url = cp.Url,
                                Color = cp.Color,
                                Canal = cp.Canal.Trim(),
                                Nota = cp.Nota,
                                TipoTienda = cp.TipoTienda,
                                Vendedor = cp.Vendedor
                            });

                        }
                    });
                }, null);
            });
            await Task.WhenAll(task1);
        }

        /// <summary>
        /// Spherical law of cosines on a sphere of radius 6378.137 km, with degrees converted to
        /// radians first.
        /// </summary>
        private static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double rad = Math.PI / 180;
            lat1 = lat1 * rad;
            lon1 = lon1 * rad;
            lat2 = lat2 * rad;
            lon2 = lon2 * rad;
            double radioTierra = 6378.137;
            double dLon = lon2 - lon1;
            // Example: (0,0) to (0,1) gives dLon = 0.017453 rad, and Acos(Cos(0.017453)) ×
            // 6378.137 ≈ 111.32 km.
            double dist = Math.Acos(Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(dLon)) * radioTierra;
            switch (unit)
            {
                case 'K': //Kilometers -> default
                    return dist;
                case 'M': //Miles
                    return dist * 0.621371192;
                case 'N': //Nautical Miles 
                    return dist * 0.539956803;
                // Any unit other than 'K', 'M' or 'N' yields a distance of 0.
                default:
                    return 0;
            }
        }
    }
}
