/*
 * Icons a progress indicator can show, mostly named after tools or actions; values follow
 * declaration order, starting at zero.
 */
namespace Pelberia.Common.Highlighting
{
    public enum ProgressIndicatorIcon
    {
        Eye,
        Hammer,
        Screwdriver,
        Wrench,
        Liquid,
        Pen,
        Clean,
        Hold,
        ImageDocumentation,
        Inspect,
        Location,
        Press,
        SendMail,
        VerbalCommunication,
        WaitTimer,
        WritingDocument,
        Measurement,
        Key,
        Check
    }
}
