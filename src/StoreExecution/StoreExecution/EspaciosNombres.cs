// Espacios de nombres importados por otros archivos; cada uno declara un tipo interno vacío para que el using resuelva.
namespace StoreExecution.Helper
{
    internal static class EspacioHelper
    {
    }
}

namespace StoreExecution.Localization
{
    internal static class EspacioLocalization
    {
    }
}

namespace StoreExecution.Compatibility
{
    internal static class EspacioCompatibility
    {
    }
}

namespace StoreExecution.ServiceUtilities.Compatibility
{
    internal static class EspacioServiceUtilitiesCompatibility
    {
    }
}

namespace StoreExecution.Controls.Loading
{
    internal static class EspacioControlsLoading
    {
    }
}

namespace StoreExecution.Code.Mensajes
{
    internal static class EspacioMensajes
    {
    }
}
