// Espacios de nombres importados por otros archivos; cada uno declara un tipo interno vacío para que el using resuelva.
namespace StoreExecution.Servicios.Logica_Negocio
{
    internal static class EspacioLogicaNegocio
    {
    }
}

namespace StoreExecution.Servicios.Geolocalizacion
{
    internal static class EspacioGeolocalizacion
    {
    }
}

namespace StoreExecution.Servicios.Conexiones
{
    internal static class EspacioConexiones
    {
    }
}

namespace StoreExecution.Servicios.TempAppRefreshKraken
{
    internal static class EspacioTempAppRefreshKraken
    {
    }
}

namespace StoreExecution.Servicios.LogicaNOTAS
{
    internal static class EspacioLogicaNotas
    {
    }
}

namespace StoreExecution.Servicios.PCL
{
    internal static class EspacioPCL
    {
    }
}
