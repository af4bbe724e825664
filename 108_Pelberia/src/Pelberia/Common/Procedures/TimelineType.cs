/*
 * Timeline kinds: none, the main timeline, or an event's timeline.
 */
namespace Pelberia.Common.Procedures
{
    public enum TimelineType { None, Main, Event }
}
