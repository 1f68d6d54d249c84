/*
 * Holds one point of a trend series: a name under the olaName key, a double value and a color
 * string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.NG
{
    public partial class Trend
    {
        [JsonProperty("olaName")]
        public string OlaName { get; set; }

        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

    }
}
