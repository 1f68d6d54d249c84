// Espacios de nombres importados por otros archivos; cada uno declara un tipo interno vacío para que el using resuelva.
namespace StoreExecution.Models.RequestModels.TABLEROGESTIONDATOS
{
    internal static class EspacioTableroGestionDatos
    {
    }
}

namespace StoreExecution.Models.RequestModels.LOGOUT
{
    internal static class EspacioLogout
    {
    }
}
