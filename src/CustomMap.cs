/*
 * A map control that keeps a separate list of CustomPin entries beside the base Map's pins.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace StoreExecution
{
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }
    }
}
