using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.SEMAFOROS
{ 
    public partial class Counters
    {
    }
}
