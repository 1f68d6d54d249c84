using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace StoreExecution.Models.RequestModels.MY_DASHBORD_NOTAS
{
    public partial class Counters
    {
    }
}
