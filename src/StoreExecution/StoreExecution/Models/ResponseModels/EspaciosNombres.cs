// Espacios de nombres importados por otros archivos; cada uno declara un tipo interno vacío para que el using resuelva.
namespace StoreExecution.Models.ResponseModels
{
    internal static class EspacioResponseModels
    {
    }
}

namespace StoreExecution.Models.ResponseModels.FILTROS
{
    internal static class EspacioResponseFiltros
    {
    }
}

namespace StoreExecution.Models.ResponseModels.SEMAFOROS
{
    internal static class EspacioResponseSemaforos
    {
    }
}

namespace StoreExecution.Models.ResponseModels.NOTIFICACION
{
    internal static class EspacioResponseNotificacion
    {
    }
}
