/*
 * Builds the service URLs from the host held in Ambiente. The host is read on every property
 * access, so reassigning Ambiente redirects later calls.
 */
namespace StoreExecution.Code
{
    public static class RutasEstaticas
    {
        public static string Ambiente = "core.fieldaudit.example";

        public static string Remplazar
        {
            get
            {
                // Returns the other known host. Any Ambiente other than the qa host yields the qa
                // host.
                if (Ambiente == "qa.fieldaudit.example")
                    return "core.fieldaudit.example";
                else
                    return "qa.fieldaudit.example";
            }
        }

        public static string RutaLogin
        {
            get { return "https://" + Ambiente + "/PeltaTecApi/api/v1/mobile/user/info"; }
        }

        public static string RutaLog
        {
            get { return "https://" + Ambiente + "/Kraken/api/audit/logvisit"; }
        }
    }
}
