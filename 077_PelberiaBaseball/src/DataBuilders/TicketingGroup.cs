/*
 * Holds one fixed group identifier string as a compile-time constant for other code to reference.
 */
namespace Pelberia.Baseball.DataBuilders
{
    public static class TicketingGroup
    {
        public const string LoggersGroupId = "59afe9484df7711188a20c79";
    }
}
