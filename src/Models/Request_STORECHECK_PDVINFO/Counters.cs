/*
 * Empty type for the counters value; JSON fields under counters have no member to land in.
 */
namespace StoreExecution.Models.Request_STORECHECK_PDVINFO
{
    public class Counters
    {
    }
}
