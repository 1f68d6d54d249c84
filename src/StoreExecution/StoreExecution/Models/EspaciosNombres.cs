// Espacios de nombres importados por otros archivos; cada uno declara un tipo interno vacío para que el using resuelva.
namespace StoreExecution.Models.NG
{
    internal static class EspacioNG
    {
    }
}

namespace StoreExecution.Models.Filtros
{
    internal static class EspacioFiltros
    {
    }
}
